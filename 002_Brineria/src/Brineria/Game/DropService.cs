/*
 * Static helpers for item drops from player buildings. GetDropItems rolls weighted chances over
 * the drop entries of one event, honoring an intent item and an intent-only setting. Notify reacts
 * to building events; only Finish acts, starting a contract offer flow when the building needs a
 * flow item. DropContent and DropContents pass finished drop lists to the building's UI drop
 * control.
 */
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.Game.UI;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
    public class DropService
    {
        public DropService()
        {
        }

        /// <summary>
        /// Returns true for every event type. Only Finish does work, and only when the building has
        /// a flow-required item.
        /// </summary>
        public static bool Notify(PlayerBuilding entity, DropEvent eventType, bool always = false, int maxCount = 8)
        {
            switch (eventType)
            {
                case DropEvent.Build:
                    break;

                case DropEvent.Collect:
                    break;

                case DropEvent.Finish:
                    if (BuildingOpeningFlowService.HasFlowRequiredItem(entity.GetBuilding()))
                    {
                        var item = BuildingOpeningFlowService.FlowRequiredItem(entity.GetBuilding());

                        var buildingControl = UIBuildingControl.ByEntity(entity);

                        var building = buildingControl.BuildingObject;

                        var focusObject = building.FlowFocusObject;

                        var flow = new FlowItemContractOffer(entity);
                        flow.itemCount = item;
                        flow.AssignToBuilding(false);

                        // The offer's visuals start stopped when the building icon is not focused.
                        flow.VisualsStopped = !building.BuildingIconManager.Focuser.IsFocused;

                        focusObject.TryStop();
                    }
                    break;

                case DropEvent.Upgrade:
                    break;

                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Weighted roll over the entries that match eventType. Example: A has chance 30, B has 20,
        /// so the total is 50, raised to 100 when always is false. A then covers rolls 1–30 and B
        /// covers 31–50. Entries with chance 100 or more always hit, and they do not move the
        /// tracker. An entry whose ItemID matches the intent item also always hits. The result is
        /// null when nothing hits.
        /// </summary>
        public static List<DropContent> GetDropItems(IList<DropEntity> entities, DropEvent eventType, bool always = false, int maxCount = 8)
        {
            var chanceTotal = 0;
            for (var iterator = (entities).GetEnumerator(); iterator.MoveNext();)
            {
                var entity = iterator.Current;
                if (entity.Event != eventType)
                {
                    continue;
                }

                chanceTotal += entity.Chance;
            }

            // No entries for this event, or only zero chances, gives null before any roll.
            if (chanceTotal <= 0)
            {
                return null;
            }

            var chanceTracker = 0;
            List<DropContent> contents = null;

            var isByIntent = GameData.Settings.ItemsDropOnlyByIntent;
            var item = IntentService.Collection.Item;

            // When always is true, the total stays the plain sum, so the entries cover nearly the
            // whole roll range instead of part of 100.
            if (!always)
            {
                if (chanceTotal < 100)
                {
                    chanceTotal = 100;
                }
            }

            var chanceRandom = BRARIMEX.BRARIMEXMath.Random.Next(0, chanceTotal);
            for (var i = 0; i < entities.Count; ++i)
            {
                var entity = entities[i];
                if (entity.Event != eventType)
                {
                    continue;
                }

                var startValue = chanceTracker;
                {
                    if (entity.Chance < 100)
                    {
                        chanceTracker += entity.Chance;
                    }
                }

                var isIntent = (item != null && item.ItemID == entity.ItemID);
                // An entry hits when the roll lies after the previous tracker value and at or
                // below the new one. A roll of 0 therefore never hits a weighted entry.
                var hit = (entity.Chance >= 100) || isIntent || (startValue < chanceRandom) && chanceTracker >= chanceRandom;
                if (!hit)
                {
                    continue;
                }

                // When ItemsDropOnlyByIntent is set, every hit except the intent item is skipped.
                if (isByIntent && !isIntent)
                {
                    continue;
                }

                var content = new DropContent
                {
                    ItemID = entity.ItemID,
                    Count = 1,
                    Type = DropType.Item
                };

                if (isIntent)
                {
                    // An intent hit ends the scan at once and returns a list built around that
                    // item.
                    return (contents != null) ? (contents.TryClear().TryAdd(content) as List<DropContent>) : new List<DropContent>(1) { content };
                }

                if (contents == null)
                {
                    contents = new List<DropContent>(maxCount);
                }
                contents.Add(content);

                // At most maxCount items are returned; later hits are not examined.
                if (contents.Count >= maxCount)
                {
                    return contents;
                }
            }

            return contents;
        }

        public static bool DropContent(PlayerBuilding entity, DropContent content)
        {
            return DropContents(entity, new List<DropContent>(1) { content });
        }

        /// <summary>
        /// Returns false for a null list or when the entity has no UI building control; otherwise
        /// hands the list to its drop control.
        /// </summary>
        public static bool DropContents(PlayerBuilding entity, List<DropContent> contents)
        {
            if (contents == null)
            {
                return false;
            }

            var buildingControl = UIBuildingControl.ByEntity(entity);
            if (buildingControl == null)
            {
                return false;
            }

            buildingControl.dropControl.Drop(contents);
            return true;
        }
    }
}
