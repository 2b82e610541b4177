/*
 * Turns SfxEvent instances into Fabric EventManager posts. The static constructor registers a
 * factory for the command, and Execute maps the event's action through a fixed table, then posts
 * the event's name, parameter and source with the mapped action.
 */
using System.Diagnostics;
using System.Collections.Generic;

using Brineria.MVCS;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.IO;
using Fabric;
using BRARIMEX.Collections;

namespace Brineria
{
    public class SfxFabricCommand : EventCommand<SfxEvent>
    {
        /// <summary>
        /// Only these four actions are forwarded; Execute silently drops any other SfxEventAction.
        /// </summary>
        private static readonly Dictionary<int, EventAction> actionDictionary = new Dictionary<int, EventAction>(Int32Comparer.Default)
        {
            {(int)SfxEventAction.Play,       EventAction.PlaySound},
            {(int)SfxEventAction.Stop,       EventAction.StopSound},
            {(int)SfxEventAction.Mute,       EventAction.Mute},
            {(int)SfxEventAction.UnMute,     EventAction.UnMute},
        };

        static SfxFabricCommand()
        {
            Factory.Initialize(typeof(SfxFabricCommand), () => new SfxFabricCommand());
        }

        public override void Execute(IEvent evt, SfxEvent sfx)
        {
            EventManager manager = EventManager.Instance;
            // With no Fabric manager the event is dropped.
            if (manager == null)
            {
                return;
            }

            EventAction action;
            if (!actionDictionary.TryGetValue((int)sfx.action, out action))
            {
                return;
            }

            manager.PostEvent(sfx.name, action, sfx.param, sfx.source);
        }

        /// <summary>
        /// Calls to this method are compiled only when DEBUG_SFX_EVENTS is defined.
        /// </summary>
        [Conditional("DEBUG_SFX_EVENTS")]
        private static void LogSfxEvent(SfxEvent e)
        {
            using (MemoryWriter writer = MemoryWriter.Get())
            {
                writer.Write("SFX action: ");
                writer.Write(e.action.ToString());
                writer.Write(" name: ");
                writer.Write(e.name);

                if (e.source)
                {
                    writer.Write(" source: ");
                    writer.Write(e.source);
                }
            }
        }
    }
}
