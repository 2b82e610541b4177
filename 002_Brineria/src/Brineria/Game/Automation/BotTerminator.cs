/*
 * Ends an automated run by deactivating the actor and quitting the app once a stop condition
 * holds. The conditions are: too long without a change in the active player's coins or money,
 * total run time exceeded, or a level-up at or past the target level. Update checks the two timers
 * on each tick. Process sets a pending-quit flag from LEVEL_UP events, and the next Update acts on
 * it. Each reason is reported as a BOT_TERMINATOR_DONE event before quitting.
 */
using System;
using Brineria.Analytics;
using Brineria.Automation;
using Brineria.Game.Analytics;
using BRARIMEX;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Brineria.Game.Automation
{
    /// <summary>
    /// The BotTerminator requires an active automation. It will cause the automation to call Application.Quit() when:
    /// 1) The automation has gone sufficiently long without doing anyecpected changes
    /// 2) The app has passed sufficient time
    /// 3) The player levels-up to a specified level
    /// </summary>
    public class BotTerminator : DefaultAnalyticProcessor, IDisposable, IActorUpdateComponent
    {
        private BRARIMEX.NativeStopwatch stopwatch;

        private float stopAfterSeconds;
        private float maxInactivityTimeInSeconds;
        private int stopAfterLevel;
        
        /// <summary>
        /// Once set it is never cleared, so every later Update calls StopAndQuit.
        /// </summary>
        private bool needQuit;
        
        //for check inactivity
        private int coins = -1;
        /// <summary>
        /// Both start at -1, so the first check with an active player counts as a change and
        /// restarts the inactivity timer.
        /// </summary>
        private int money = -1;
        
        private DateTime lastTimeChangePlayerStats;

        public BotTerminator(float stopAfterSeconds, int stopAfterLevel, float maxInactivityTimeInSeconds)
        {
            this.stopAfterSeconds = stopAfterSeconds;
            this.maxInactivityTimeInSeconds = maxInactivityTimeInSeconds;
            this.stopAfterLevel = stopAfterLevel;
            lastTimeChangePlayerStats = DateTime.Now;
            // Registered with a null event list; Process itself ignores every event but LEVEL_UP.
            AnalyticSystem.AddProcessor(this, null);
            AnalyticSystem.Event(GameAnalyticEvent.BOT_TERMINATOR_INIT, $"Init: total timeout {stopAfterSeconds}s, inactivity timeout {maxInactivityTimeInSeconds}s, stop after level {stopAfterLevel}");
        }

        public static BotTerminator CreateDefault()
        {
            // Two hours, level 30 and three minutes of inactivity; the other factories follow the
            // same pattern, e.g. 10m5l3m is 600 s, level 5, 180 s.
            return new BotTerminator(7200f, 30, 180f);
        }
        
        public static BotTerminator Create10m5l3m()
        {
            return new BotTerminator(600f, 5, 180f);
        }
        
        public static BotTerminator Create5m5l3m()
        {
            return new BotTerminator(300f, 5, 180f);
        }
        
        public static BotTerminator Create20m5l3m()
        {
            return new BotTerminator(1200f, 5, 180f);
        }
        
        public static BotTerminator Create20m10l3m()
        {
            return new BotTerminator(1200f, 10, 180f);
        }

        public static BotTerminator CreateFixedTime(long seconds)
        {
            // float.MaxValue * 1000 overflows to infinity, so the inactivity test can never pass,
            // and level int.MaxValue is practically unreachable; only the time limit applies.
            return new BotTerminator(seconds, int.MaxValue, float.MaxValue);
        }

        public void Update(IAutomationActor actor)
        {
            // Inactivity is tested first and the time limit only in the else branch, so if both
            // hold on one tick the failure message is the one reported. A value of 0 or less
            // disables either check.
            if (maxInactivityTimeInSeconds > 0 && CheckInactivityTooLong(maxInactivityTimeInSeconds))
            {
                AnalyticSystem.Event(GameAnalyticEvent.BOT_TERMINATOR_DONE, $"Fail: {maxInactivityTimeInSeconds} seconds have passed with no active actions");
                needQuit = true;
            }
            else if (stopAfterSeconds > 0 && IsWorkTimeOver(stopAfterSeconds))
            {
                AnalyticSystem.Event(GameAnalyticEvent.BOT_TERMINATOR_DONE, $"Success: work {stopAfterSeconds} seconds and nominally finished");
                needQuit = true;
            }

            if(needQuit)
                StopAndQuit(actor);
        }
        
        public override void Process(AnalyticEvent analyticEvent, object parameters) {
            if (analyticEvent.EqualsByName(GameAnalyticEvent.LEVEL_UP))
            {
                // LEVEL_UP must carry the new level as a boxed int; anything else throws on this
                // cast.
                var lvl = (int) parameters;
                if (lvl >= stopAfterLevel)
                {
                    AnalyticSystem.Event(GameAnalyticEvent.BOT_TERMINATOR_DONE, $"Success: rich {lvl} level and nominally finished");
                    needQuit = true;
                }
            }
        }

        protected void StopAndQuit(IAutomationActor actor)
        {
            // The actor is deactivated, when present and active, before quitting; OnUpdate passes
            // null, which skips this step.
            if(actor != null && actor.IsActive())
                actor.SetActive(false);
            Application.Quit();
        }

        public bool IsWorkTimeOver(float seconds)
        {
            stopwatch.Continue();
            return stopwatch.CompareBySeconds(seconds) >= 0;
        }

        public bool CheckInactivityTooLong(float seconds)
        {
            if (AnySignificantGameStatsChanged())
            {
                lastTimeChangePlayerStats = DateTime.Now;
            }

            // With 180 s the limit is 180000 ms; with no active player the timer is never reset
            // and counts from construction.
            return ((DateTime.Now - lastTimeChangePlayerStats).TotalMilliseconds > seconds * 1000);
        }

        public bool AnySignificantGameStatsChanged()
        {
            if (GameService.ActivePlayer == null)
                return false;

            if (coins != GameService.ActivePlayer.Coins || money != GameService.ActivePlayer.Money){
                coins = GameService.ActivePlayer.Coins;
                money = GameService.ActivePlayer.Money;
                return true;
            }

            return false;
        }

        public void OnUpdate()
        {
            Update(null);
        }
    }
}
