/*
 * Whether cutscene state is reverted or finalized when playback ends.
 */
namespace CinemaDirector
{
    public enum RevertMode
    {
        Revert,
        Finalize
    }
}
