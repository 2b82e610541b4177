/*
 * Collects the runtime triggers produced from game trigger entities and funnels each of their
 * firings into one outward signal. Subscribe asks an entity to subscribe against the game service,
 * keeps the runtime trigger it returns, and points that trigger's callback at Triggered. Triggered
 * records the trigger and emits the watcher itself. Dispose releases each held runtime trigger,
 * then clears the list, context and signal.
 */
namespace Brineria.Game
{
    using System;
    using System.Collections.Generic;
    using Brineria.MVCS;
    using BRARIMEX.Collections;

    public class RuntimeTriggersWatcher : IDisposable
    {
        public object context;
        public Signal<RuntimeTriggersWatcher> trigger = new Signal<RuntimeTriggersWatcher>();

        /// <summary>
        /// Created lazily by either Subscribe overload, so it stays null until the first
        /// subscription.
        /// </summary>
        protected DynamicArray<RuntimeTrigger> runtimeTriggers;

        public RuntimeTriggersWatcher(object context = null)
        {
            this.context = context;
        }

        /// <summary>
        /// Set just before the signal fires, so listeners can read which trigger caused the
        /// emission.
        /// </summary>
        public RuntimeTrigger LastTriggered { get; protected set; }

        public void Subscribe(IList<GameTriggerEntity> triggers, GameService service, bool? lookIntoThePast = null)
        {
            if (runtimeTriggers == null)
            {
                runtimeTriggers = new DynamicArray<RuntimeTrigger>();
            }

            for (var i = 0; i < triggers.Count; i++)
            {
                this.Subscribe(triggers[i], service, lookIntoThePast);
            }
        }

        public void Subscribe(GameTriggerEntity gameTrigger, GameService service, bool? lookIntoThePast = null)
        {
            if (runtimeTriggers == null)
            {
                runtimeTriggers = new DynamicArray<RuntimeTrigger>();
            }

            var runtimeTrigger = gameTrigger.Subscribe(service);
            // An entity that returns null adds nothing and receives no callback.
            if (runtimeTrigger != null)
            {
                this.runtimeTriggers.Add(runtimeTrigger);
                // Plain assignment replaces any callback the runtime trigger already had.
                runtimeTrigger.trigger = this.Triggered;

                // An immediate check runs if either the entity or the caller asks for one; a null
                // or false argument leaves the decision to the entity's own flag.
                if (gameTrigger.LookIntoThePast || (lookIntoThePast.HasValue && lookIntoThePast.Value))
                {
                    runtimeTrigger.UpdateTrigger();
                }
            }
        }

        private void Triggered(RuntimeTrigger t)
        {
            this.LastTriggered = t;
            this.trigger.Emit(this);
        }

        public void Dispose()
        {
            if (runtimeTriggers != null)
            {
                for (var i = 0; i < runtimeTriggers.size; i++)
                {
                    var runtimeTrigger = runtimeTriggers.array[i];
                    runtimeTrigger.Dispose();
                }
                runtimeTriggers.Clear();
            }

            runtimeTriggers = null;
            context = null;
            // Nulling the signal drops every listener along with the watcher.
            trigger = null;
        }
    }
}
