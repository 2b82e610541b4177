/*
 * Turns an advance report into one analytics event. Construction, city, creature and inventory
 * reports each send an event named after their action in the EVENTS_ADVANCE group, with the entity
 * text as payload. Any other report type falls back to a generic gameflow event. The integer
 * result tells the caller which path was taken.
 */
using System;
using Brineria.Analytics;
using Brineria.Game;
using Brineria.Game.Analytics;

namespace Brineria.Game
{
    public static class AnalyticsReporter
    {
        public static readonly int EVENTS_ADVANCE = 3000;

        private static AnalyticEvent AdvanceEvent(Enum eventType)
        {
            return new AnalyticEvent(eventType.ToString(), EVENTS_ADVANCE);
        }

        private static object FormatGameEntity(GameEntity entity)
        {
            return entity.ToString();
        }

        /// <summary>
        /// Returns 0 after a typed event and 1 after the fallback. Returns -1 for null input or for
        /// a creature report with an Undefined action, and -2 for a creature report whose entity ID
        /// is 0. No event is sent on a negative result.
        /// </summary>
        public static int Report(IAdvanceData data)
        {
            if (data == null)
            {
                return -1;
            }
            var constructionAdvanceData = data as ConstructionAdvanceData;
            if (constructionAdvanceData != null)
            {
                AnalyticSystem.Event(
                    AdvanceEvent(constructionAdvanceData.Action),
                    FormatGameEntity(constructionAdvanceData.Entity));
                return 0;
            }

            var cityAction = data as CityAdvanceData;
            if (cityAction != null)
            {
                AnalyticSystem.Event(
                    AdvanceEvent(cityAction.Action),
                    FormatGameEntity(cityAction.Entity));
                return 0;
            }

            var exploreAdvance = data as CreatureAdvanceData;
            if (exploreAdvance != null)
            {
                if (exploreAdvance.Action == Brineria.Game.CreatureAction.Undefined)
                {
                    return -1;
                }
                if (exploreAdvance.Entity.ID == 0)
                {
                    return -2;
                }
                AnalyticSystem.Event(
                    AdvanceEvent(exploreAdvance.Action),
                    FormatGameEntity(exploreAdvance.Entity));
                return 0;
            }

            var inventoryAdvanceData = data as InventoryAdvanceData;
            if (inventoryAdvanceData != null)
            {
                AnalyticSystem.Event(
                    AdvanceEvent(inventoryAdvanceData.Action),
                    FormatGameEntity(inventoryAdvanceData.Entity));
                return 0;
            }

            // Reports of any type not checked above land here and are logged by their ToString
            // text.
            AnalyticSystem.Event(GameAnalyticEvent.GAMEFLOW_ADVANCE, data.ToString());

            return 1;
        }
    }
}
