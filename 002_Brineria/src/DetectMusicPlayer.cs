/*
 * Reports that no music player is detected; resuming does nothing.
 */
using UnityEngine;

public class DetectMusicPlayer
{
    public static bool Detect()
    {
        return false;
    }

    public static void ResumePlayer()
    {

    }
}
