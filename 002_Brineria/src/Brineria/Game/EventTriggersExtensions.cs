/*
 * Defines an event trigger record and lookups over an owner's trigger array, matching on trigger
 * type. Both lookups scan only the first size slots of the backing array and do nothing when the
 * owner or its list is null.
 */
namespace Brineria.Game
{
    public class EventTrigger : IHaveID
    {
        public TriggerType type;
        public EventTriggerAction action;
        public int refID;
        public int ID
        {
            get; set;
        }
    }

    public static class EventTriggersExtensions
    {
        /// <summary>
        /// Returns the first trigger whose type matches, in array order, or null when none does.
        /// </summary>
        public static EventTrigger GetEventTrigger(this IHaveEventTriggers withEventTriggers, TriggerType type)
        {
            if (withEventTriggers == null || withEventTriggers.EventTriggers == null)
            {
                return null;
            }

            for (int i = 0; i < withEventTriggers.EventTriggers.size; i++)
            {
                var et = withEventTriggers.EventTriggers.array[i];
                if (et.type == type)
                {
                    return et;
                }
            }

            return null;
		}

        /// <summary>
        /// Appends every matching trigger to buffer without clearing it first, so callers that
        /// reuse a buffer must clear it themselves.
        /// </summary>
        public static void GetEventTriggers(this IHaveEventTriggers withEventTriggers, TriggerType type, BRARIMEX.Collections.DynamicArray<EventTrigger> buffer)
        {
            if (withEventTriggers == null || withEventTriggers.EventTriggers == null)
            {
                return;
            }

            for (int i = 0; i < withEventTriggers.EventTriggers.size; i++)
            {
                var et = withEventTriggers.EventTriggers.array[i];
                if (et.type == type)
                {
                    buffer.Add(et);
                }
            }
        }
    }
}
