using System.Collections.Generic;
using Cytera.ELVOFENAnalytics.Framework;
using UnityEngine;

namespace Cytera.ELVOFENAnalytics
{
    /// <summary>
    /// Shared analytics client: events are queued with their name and attributes, and a flush
    /// hands them to the network request when one is set. No request is set here, so a flush
    /// drops the queue and nothing leaves the machine.
    /// </summary>
    public class ELVOFENAnalytics
    {
        private static ELVOFENAnalytics sharedAnalytics;

        public static ELVOFENAnalytics SharedAnalytics
        {
            get { return sharedAnalytics ?? (sharedAnalytics = new ELVOFENAnalytics()); }
        }

        private readonly List<Dictionary<string, object>> queue = new List<Dictionary<string, object>>();
        private string analyticsKey;
        private string analyticsSecret;

        public IDMONetworkRequest Request { get; set; }

        public bool IsInitialized
        {
            get { return analyticsKey != null && analyticsSecret != null; }
        }

        public void initWithAnalyticsKeySerect(MonoBehaviour gameObj, string key, string secret)
        {
            analyticsKey = key;
            analyticsSecret = secret;
            if (Request != null)
                Request.GameObj = gameObj;
        }

        public void LogAppStart()
        {
            LogEvent("app_start");
        }

        public void LogAppBackground()
        {
            LogEvent("app_background");
        }

        public void LogAppForeground()
        {
            LogEvent("app_foreground");
        }

        public void LogAppEnd()
        {
            LogEvent("app_end");
            FlushAnalyticsQueue();
        }

        public void LogEvent(string eventName)
        {
            LogAnalyticsEventWithContext(eventName, null);
        }

        public void LogGameAction(Dictionary<string, object> attributes)
        {
            LogAnalyticsEventWithContext("game_action", attributes);
        }

        /// <summary>
        /// The attributes are copied, so the caller may clear and reuse its dictionary.
        /// </summary>
        public void LogAnalyticsEventWithContext(string eventName, Dictionary<string, object> attributes)
        {
            if (!IsInitialized)
                return;

            var data = attributes != null ? new Dictionary<string, object>(attributes) : new Dictionary<string, object>();
            data["event"] = eventName;
            queue.Add(data);
        }

        public void FlushAnalyticsQueue()
        {
            if (Request != null)
            {
                foreach (var data in queue)
                    Request.StartCoroutine(data);
                Request.FlushQueue();
            }
            queue.Clear();
        }
    }
}
