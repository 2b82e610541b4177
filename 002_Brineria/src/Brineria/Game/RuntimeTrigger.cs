/*
 * Base for a live trigger. Subclasses subscribe to game events, test their condition in
 * UpdateTrigger and call Dispatch, which hands the trigger to the trigger callback if one is set.
 * Dispose releases the subscription.
 */
using System;

namespace Brineria.Game
{
    public abstract class RuntimeTrigger : IDisposable
    {
        // Data
        public Action<RuntimeTrigger> trigger;
        /// <summary>
        /// Set by GameTriggerEntity.Subscribe to the settings that created this trigger.
        /// </summary>
        public GameTriggerEntity entity;

        public abstract void Dispose();
        public abstract void UpdateTrigger();

        internal void Dispatch()
        {
            if(this.trigger != null) this.trigger(this);
        }
    }
}
