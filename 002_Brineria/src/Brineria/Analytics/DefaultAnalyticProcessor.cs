/*
 * Base class for analytics processors. Subclasses implement Process, and EventFormat builds a
 * pipe-separated log line from the current time, the seconds of a stopwatch started in the
 * constructor, the event name and the parameters' ToString.
 */
using System;
using System.Text;
using Brineria.Analytics.Infrastructure;
using UnityEngine;

namespace Brineria.Analytics
{
    public abstract class DefaultAnalyticProcessor : RuntimeComponent, IAnalyticProcessor
    {
        //-------------------------------------------------------------------
        /// <summary>
        /// We need clear separation between IO and analytic logic
        /// to decouple business logic from the silly random native changes
        /// </summary>
        /// <param name="analyticEvent">Analytic event.</param>
        /// <param name="parameters">Parameters.</param>
        public abstract void Process(AnalyticEvent analyticEvent, object parameters);

        private StringBuilder stringBuilder = new StringBuilder();
        private BRARIMEX.NativeStopwatch timerwatch;

        public DefaultAnalyticProcessor()
        {
            Runtime.Aux.SubmitComponent(this);
            timerwatch.Start();
        }
        public string EventFormat(AnalyticEvent analyticEvent, object parameters)
        {
            // The builder is reused across calls, so it must be cleared first, and EventFormat is
            // not reentrant.
            stringBuilder.Length = 0;
            stringBuilder.Append(DateTime.Now).Append("|")
                         .AppendFormat("{0:00000}",timerwatch.Seconds).Append("|");
            // The name is right-aligned to 20 characters: "level_start" (11 chars) gets 9 leading
            // spaces, and longer names are not cut.
            stringBuilder.AppendFormat("{0, 20}", analyticEvent.name)
                         .Append('|');

            if (parameters != null)
            {
                stringBuilder.Append(parameters.ToString());                
            }
            return stringBuilder.ToString();
        }
    }
}
