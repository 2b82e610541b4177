/*
 * Three IMotionPlayback carriers of PlaybackOptions plus an easing. MotionPlayback has settable
 * fields. MotionPlaybackProxy forwards both reads to another IMotionPlayback. UnityMotionPlayback
 * holds Unity-serialized settings with non-null defaults. MaybeProxy follows a chain of proxies
 * down to the first instance that is not a proxy.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    /// <summary>
    /// Basic motion playback options.
    /// </summary>
    public class MotionPlayback : ICloneable, IMotionPlayback, ICloneable<MotionPlayback>
    {
        protected IEasing ease;
        protected PlaybackOptions options;

        public MotionPlayback()
        {

        }

        public MotionPlayback(PlaybackOptions options, IEasing ease)
        {
            this.options = options;
            this.ease = ease;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public PlaybackOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        public IEasing Ease
        {
            get { return ease; }
            set { ease = value; }
        }

        public MotionPlayback Clone()
        {
            // The copy gets its own cloned options but no easing, and options must be non-null
            // here.
            return new MotionPlayback(options.Clone(), null);
        }
    }

    /// <summary>
    /// Virtual motion playback option of proxying other values.
    /// </summary>
    public class MotionPlaybackProxy : IMotionPlayback
    {
        protected IMotionPlayback proxy;

        public MotionPlaybackProxy(IMotionPlayback proxy)
        {
            this.proxy = proxy;
        }

        protected static readonly IMotionPlayback Empty = new MotionPlayback();

        public IMotionPlayback Proxy
        {
            get { return proxy; }
            set
            {
                // Only direct self-reference is rejected; a longer loop is caught later by the
                // counter in MaybeProxy.
                if (value == this)
                {
                    throw new Exception("Circular reference!");
                }
                // A null target falls back to the shared Empty playback, whose Options and Ease
                // are both null.
                proxy = value ?? Empty;
            }
        }

        public PlaybackOptions Options
        {
            get { return proxy.Options; }
        }

        public IEasing Ease
        {
            get { return proxy.Ease; }
        }
    }

    /// <summary>
    /// Can be used as parameter of ITweenBuilder.
    /// </summary>
    [Serializable]
    public class UnityMotionPlayback : IMotionPlayback
    {
        [SerializeField]
        protected PlaybackOptions options;
        [SerializeField]
        protected UniversalEase ease;

        public UnityMotionPlayback()
        {
            // Defaults: duration 1, Default style, forward, cycles 0.
            options = new PlaybackOptions(1f, PlayStyle.Default, true, 0);
            ease = new UniversalEase();
        }
        
        public UnityMotionPlayback(PlaybackOptions options, UniversalEase ease)
        {
            this.options = options ?? new PlaybackOptions(1f, PlayStyle.Default, true, 0);
            this.ease = ease ?? new UniversalEase();
        }

        IEasing IMotionPlayback.Ease
        {
            get { return ease; }
        }

        public PlaybackOptions Options
        {
            get { return options; }
        }

        public UniversalEase Ease
        {
            get { return ease; }
        }
    }

    public static class MotionPlaybackExtensions
    {
        public static IMotionPlayback MaybeProxy(this IMotionPlayback instance)
        {
            byte counter = 0;
            // Each pass replaces instance with the proxy's target until the result is not a proxy.
            for (MotionPlaybackProxy proxy = instance as MotionPlaybackProxy; proxy != null; proxy = (instance as MotionPlaybackProxy))
            {
                instance = proxy.Proxy;
                // Throws on the 255th unwrap. A chain of up to 254 proxies resolves, while a cycle
                // such as A to B to A fails instead of looping forever.
                if ((counter += 1) == byte.MaxValue)
                {
                    throw new Exception("Proxy stack overflow!");
                }
            }
            return instance;
        }
    }
}
