/*
 * Builds a time trigger that fires once the game's Unix time reaches a configured number of
 * seconds. The runtime trigger re-checks the time on every game-minute event and whenever
 * UpdateTrigger is called. After it fires, it stops listening to the minute event.
 */
using System;
using Brineria.Game;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game
{
    public sealed class GameTimeTriggerEntity : GameTriggerEntity
    {
        // Data
        public GameTimeTriggerType type = GameTimeTriggerType.UnixTime;
        /// <summary>
        /// Seconds, converted with GameTime.FromSeconds; a time already in the past fires at the
        /// first check.
        /// </summary>
        public int value = 0;

        protected override RuntimeTrigger GetRuntimeTrigger(GameService service)
        {
            switch(type)
            {
                case GameTimeTriggerType.UnixTime:
                    return new UnixTimeTrigger(service, value);
                default:
                    // Only UnixTime is handled; any other value throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region // Runtime triggers

        internal sealed class UnixTimeTrigger : RuntimeTrigger
        {
            private EventActionRef actionRef;
            TimeSpan time;

            public UnixTimeTrigger(GameService service, int value)
            {
                time = GameTime.FromSeconds(value);
                // Checks arrive on the minute event, so unless UpdateTrigger is also called,
                // firing can lag the target by up to one event interval.
                actionRef = Context.Game.Tie(GameTimeEvent.EVERY_MINUTE, this.UpdateTrigger);
            }

            public override void UpdateTrigger()
            {
                if(GameTime.UnixTime() < time)
                    return;

                // The tie is released before Dispatch, so the minute event no longer re-runs the
                // check.
                actionRef.Dispose();
                Dispatch();
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
            }
        }

        #endregion

        // Enums

        #region // Enums

        public enum GameTimeTriggerType
        {
            UnixTime = 0
        }

        #endregion
    }
}
