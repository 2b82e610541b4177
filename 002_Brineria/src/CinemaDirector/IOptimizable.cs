/*
 * Contract for items that report and toggle optimizability and can optimize.
 */
namespace CinemaDirector
{
    internal interface IOptimizable
    {
        bool CanOptimize { get; set; }
        void Optimize();
    }
}
