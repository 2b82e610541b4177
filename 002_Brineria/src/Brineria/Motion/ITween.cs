/*
 * A tween advanced by delta time that reports its time, progress and completion and can be
 * restarted.
 */
namespace Brineria.Motion
{       
    public interface ITween
    {   
        bool Active { get; set; }
        bool AutoDisable { get; set; }

        bool IsComplete { get; }

        float Time { get; }
        float Progress { get; }

        bool Advance (float deltaTime);
        void Restart ();
    }
}
