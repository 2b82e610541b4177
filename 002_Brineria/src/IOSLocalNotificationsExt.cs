/*
 * Cancels nothing and always returns false.
 */
using UnityEngine;
 
public class IOSLocalNotificationsExt
{
    public static bool CancelAllLocalNotifications()
    {
        return false;
    }
}
