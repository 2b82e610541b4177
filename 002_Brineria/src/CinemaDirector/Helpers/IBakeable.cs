/*
 * Contract for cutscene helpers that can bake their data on request.
 */
namespace CinemaDirector.Helpers
{
    internal interface IBakeable
    {
        void Bake();
    }
}
