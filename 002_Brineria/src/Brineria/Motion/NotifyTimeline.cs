/*
 * Adds PLAY and COMPLETE callbacks on top of Timeline, keyed by event name in a lazily created
 * EventDictionary. PLAY fires from Play only when the timeline was not already playing. COMPLETE
 * is recorded when an Advance call turns IsComplete from false to true. It is delivered at the
 * start of the following Advance call.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    /// <summary>
    /// Movement controller with state change notifications.
    /// </summary>
    public class NotifyTimeline : Timeline
    {
        public static readonly string PLAY_EVENT = "PLAY";
        public static readonly string COMPLETE_EVENT = "COMPLETE";

        protected BRARIMEX.Collections.EventDictionary<string, Action<NotifyTimeline>> eventDictionary;
        protected bool requireNotifyComplete;

        public NotifyTimeline()
        {

        }

        public BRARIMEX.Collections.EventDictionary<string, Action<NotifyTimeline>> Events
        {
            get { return eventDictionary ?? (eventDictionary = new BRARIMEX.Collections.EventDictionary<string, Action<NotifyTimeline>>()); }
        }

        public override void Play(bool forward)
        {
            // Captured before base.Play, which sets the playing flag.
            bool needNotify = !IsPlaying;
            base.Play(forward);
            if (needNotify)
            {
                Notify(NotifyTimeline.PLAY_EVENT);
            }
        }

        public override bool Advance(float deltaTime)
        {
            // Listeners hear COMPLETE one Advance call after the step that finished, and only if
            // Advance is called again.
            if (requireNotifyComplete)
            {
                Notify(NotifyTimeline.COMPLETE_EVENT);
                requireNotifyComplete = false;
            }
            var wasComplete = IsComplete;
            var result = base.Advance(deltaTime);
            requireNotifyComplete |= (wasComplete != IsComplete && IsComplete);
            return result;
        }

        protected void Notify(string eventType)
        {
            // Until Events has been read there are no listeners, so nothing is dispatched.
            if (eventDictionary != null)
            {
                BRARIMEX.EventSystemExtensions.Execute<string, NotifyTimeline>(eventDictionary, eventType, this);
            }
        }
    }
}
