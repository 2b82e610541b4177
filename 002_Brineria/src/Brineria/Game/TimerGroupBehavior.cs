/*
 * Group behavior that fires its event on a fixed timer, and can build settings for each NPC
 * through a supplied factory.
 */
using System;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
    public class TimerGroupBehavior : GroupBehavior
    {
        public Func<RuntimeNpc, object> settingFactory;

        public TimerGroupBehavior(DynamicArray<RuntimeNpc> actors, string actionID) : base(actors, actionID)
        {
        }

        public TimerGroupBehavior(DynamicArray<RuntimeNpc> actors, string actionID, Func<RuntimeNpc, object> settingFactory) : base(actors, actionID)
        {
            this.settingFactory = settingFactory;
        }

        /// <summary>
        /// The base tick runs first. When timeLeft has reached zero, the event fires and the timer
        /// resets; otherwise deltaTime is subtracted. Example: from 10 with deltaTime 0.5, timeLeft
        /// reaches 0 after 20 ticks and the event fires on the 21st.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (timeLeft <= 0)
            {
                ProcessEvent();
                timeLeft = GetNextTimeLeft();
            }
            else
            {
                timeLeft -= deltaTime;
            }
        }

        protected override object GetSettings(RuntimeNpc runtimeNpc)
        {
            if (settingFactory != null)
                return settingFactory(runtimeNpc);
            else
                return null;
        }

        protected virtual float GetNextTimeLeft()
        {
            return 10;
        }
    }
}
