/*
 * Signature for handlers notified when a cutscene shot ends.
 */
namespace CinemaDirector
{
    public delegate void ShotEndsEventHandler(object sender, ShotEventArgs e);
}
