/*
 * Forwards sound events from the game's event dispatcher to the Fabric EventManager, translating
 * the game's action codes to Fabric actions. While Defer is above zero, or while no Fabric
 * EventManager instance exists, events are held in a dictionary keyed by event name and source
 * object. A newer event for the same pair replaces the older one. Setting Defer to zero or below
 * flushes the held events; if Fabric is still missing then, they stay held until a later flush.
 */
using System.Collections.Generic;
using Fabric;
using Brineria.Game;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria
{
    public class SfxFabricController : IEventInjection, IService
    {
        #region Fields
        /// <summary>
        /// Key for held events; two keys are equal when both the name and the source match.
        /// </summary>
        protected struct SfxKey
        {
            public class Equality : IEqualityComparer<SfxKey>
            {
                public static readonly Equality Default = new Equality();

                public bool Equals(SfxKey x, SfxKey y)
                {
                    return x.eventName == y.eventName && x.source == y.source;
                }

                public int GetHashCode(SfxKey x)
                {
                    return x.hash;
                }
            }

            public readonly string eventName;
            public readonly GameObject source;
            public readonly int hash;

            public SfxKey(string eventName, GameObject source)
            {
                this.eventName = eventName;
                this.source = source;

                // Hash example: with both values set the result is (31 * nameHash) ^ sourceHash;
                // with only a name it is the name hash, with only a source it is the source hash,
                // and with neither it is 0.
                hash = 0;
                if (eventName != null)
                    hash = 31*hash ^ eventName.GetHashCode();
            
                if (source != null)
                    hash = 31*hash ^ source.GetHashCode();
            }
        }

        protected int defer;
        protected readonly Dictionary<SfxKey, SfxEvent> deferred = new Dictionary<SfxKey, SfxEvent>(SfxKey.Equality.Default);
        /// <summary>
        /// Codes 1 to 4 of the game's sfx action map to Fabric actions; any other code is dropped
        /// in Emit.
        /// </summary>
        protected readonly Dictionary<int, EventAction> sfxToFabricAction = new Dictionary<int, EventAction>(Int32Comparer.Default)
        {
            { 1, EventAction.PostEvent  },
            { 2, EventAction.StopEvent  },
            { 3, EventAction.StopAllEvents },
            { 4, EventAction.StopAllMusic }
        };
        #endregion
        #region Properties
        public int Defer
        {
            get
            {
                return defer;
            }
            set
            {
                defer = value;
                // Every assignment of a value at or below zero flushes, even when Defer was
                // already zero.
                if (defer <= 0)
                {
                    Flush();
                }
            }
        }
        #endregion
        #region Methods
        public void InjectEvents(IEventDispatcher dispatcher)
        {
            dispatcher.Tie(SfxEvent.ANY, OnSfxEvent);
        }

        private void Flush()
        {
            EventManager fabric = EventManager.Instance;
            if (fabric == null)
                return;

            using (var e = deferred.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    Emit(fabric, e.Current.Value);
                }
            }
            // The dictionary is cleared only after all held events were emitted; the early return
            // for missing Fabric keeps them.
            deferred.Clear();
        }

        private void OnSfxEvent(SfxEvent sfx)
        {
            EventManager fabric = EventManager.Instance;
            if (fabric == null || defer > 0)
            {
                Enqueue(sfx);
                return;
            }
            Emit(fabric, sfx);
        }

        private void Enqueue(SfxEvent sfx)
        {
            var key = new SfxKey(sfx.name, sfx.source);
            deferred[key] = sfx;
        }

        private void Emit(EventManager fabric, SfxEvent sfx)
        {
            EventAction action;
            if (!sfxToFabricAction.TryGetValue((int)sfx.action, out action))
                return;
            fabric.PostEvent(sfx.name, action, sfx.param, sfx.source);
            LogSfxEvent(sfx);
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define DEBUG_SFX_EVENTS.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("DEBUG_SFX_EVENTS")]
        static void LogSfxEvent(SfxEvent e)
        {
            using (MemoryWriter mem = MemoryWriter.Get())
            {
                mem.Write("SFX action: ");
                mem.Write(e.action.ToString());
                mem.Write(" name: ");
                mem.Write(e.name);
                if (e.source)
                {
                    mem.Write(" source: ");
                    mem.Write(e.source);
                }
            }
        }

        #endregion
    }
}
