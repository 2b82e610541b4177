/*
 * A process with Warmup, a bool-returning Step, and Exit.
 */
namespace Brineria.ResourceSystem
{
    public interface IStepwiseProcess
    {
        void Warmup();
        bool Step();
        void Exit();
    }
}
