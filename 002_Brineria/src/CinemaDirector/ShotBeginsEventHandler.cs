/*
 * Signature for handlers notified when a cutscene shot begins.
 */
namespace CinemaDirector
{
    public delegate void ShotBeginsEventHandler(object sender, ShotEventArgs e);
}
