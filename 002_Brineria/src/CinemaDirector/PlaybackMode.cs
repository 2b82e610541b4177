/*
 * Cutscene playback is disabled, runtime only, edit mode only, or both.
 */
namespace CinemaDirector
{
    public enum PlaybackMode
    {
        Disabled,
        Runtime,
        EditMode,
        RuntimeAndEdit
    }
}
