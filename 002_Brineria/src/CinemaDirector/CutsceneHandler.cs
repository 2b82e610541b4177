/*
 * Signature for handlers that receive cutscene events with their event arguments.
 */
namespace CinemaDirector
{
    using CinemaDirector.Helpers;

    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);
}
