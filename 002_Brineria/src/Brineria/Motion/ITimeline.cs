/*
 * A playback timeline with settable time, cycle, direction and playing flag; Play and Continue
 * take a direction, while Pause and Stop take none.
 */
namespace Brineria.Motion
{       
    public interface ITimeline
    {
        PlaybackOptions Playback { get; set; }

        bool IsPlaying { get; set; }
        bool IsForward { get; set; }
        bool IsComplete { get; }

        float Time { get; set; }
        int Cycle { get; set; }

        void Play(bool forward);
        void Continue(bool forward);

        void Pause ();
        void Stop ();
    }
}
