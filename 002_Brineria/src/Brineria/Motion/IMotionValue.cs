/*
 * Motion playback pairs options with an easing, and a motion value evaluates between From and To
 * at time t.
 */
using UnityEngine;

namespace Brineria.Motion
{       
    public interface IMotionPlayback
    {
        PlaybackOptions Options { get;}

        IEasing           Ease  {get;}
    }

    public interface IMotionValue
    {
        object From {get;}
        object To {get;}

        object Evaluate(float t);
    }

    /// <summary>
    /// The generic form hides the object-typed members with typed ones and adds AdvanceTo.
    /// </summary>
    public interface IMotionValue<T> : IMotionValue
    {
        new T From {get;}
        new T To {get;}

        new T Evaluate(float t);
        T AdvanceTo (T now, float t);
    }
}
