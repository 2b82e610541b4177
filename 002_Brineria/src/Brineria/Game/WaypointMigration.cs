/*
 * Static helpers that export waypoint data as XML strings and map names to game-data IDs.
 * ExportWaypoints returns only an empty Waypoints root. ExportInteractions writes each
 * GameData.InteractionWaypoints entry as an Entry element through WaypointGroupEntityXml, with its
 * points named Point. The nested comparer treats two interaction entities as equal when their
 * profession, animation, suit textures, item lists and bone lists match. The name lookups return 0
 * when nothing matches.
 */
using Brineria.Game.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
    public static class WaypointMigration
    {
        public static string ExportWaypoints()
        {
            var root = new XElement("Waypoints");

            // Nothing is added to the root, so the result is a single empty Waypoints element.
            return root.ToString();
        }
        public static string ExportInteractions()
        {
            var root = new XElement("InteractionWaypoints");
            var converter = new WaypointGroupEntityXml("Entry");
            // Renames the point child elements, so each entry's points are written as Point
            // elements.
            converter.modulePointConverter.XName = "Point";

            foreach (var entity in GameData.InteractionWaypoints)
            {
                var el = converter.ToXml(entity);

                root.Add(el);
            }

            return root.ToString();
        }

        /// <summary>
        /// Equality ignores list order, and the hash uses only professionalID. Entities that
        /// compare equal share that ID, so they also share a hash, which keeps Distinct and
        /// dictionary lookups consistent.
        /// </summary>
        public class WaypointInteractionEqualityComparer : IEqualityComparer<InteractionEntity>
        {
            public bool Equals(InteractionEntity x, InteractionEntity y)
            {
                if (x.professionalID != y.professionalID)
                    return false;

                if (x.animation != y.animation)
                    return false;

                if (x.femaleSuitTextureID != y.femaleSuitTextureID)
                    return false;

                if (x.maleSuitTextureID != y.maleSuitTextureID)
                    return false;

                if (!ListsEqual(x.items, y.items))
                    return false;

                if (!ListsEqual(x.attachBones, y.attachBones))
                    return false;

                return true;
            }

            /// <summary>
            /// A null list and an empty list count as equal. Otherwise the counts must match and
            /// each element must appear in the other list, so order is ignored: [1,2] equals [2,1].
            /// Repeats are not counted, so [1,1,2] also equals [1,2,2].
            /// </summary>
            protected bool ListsEqual(List<int> first, List<int> second)
            {
                if (first.IsNullOrEmpty() && second.IsNullOrEmpty())
                    return true;

                if (first.IsNullOrEmpty())
                    return false;

                if (second.IsNullOrEmpty())
                    return false;

                if (first.Count != second.Count)
                    return false;

                for (int i = 0; i < first.Count; i++)
                {
                    if (!second.Contains(first[i]))
                        return false;
                }

                for (int i = 0; i < second.Count; i++)
                {
                    if (!first.Contains(second[i]))
                        return false;
                }

                return true;
            }
            /// <summary>
            /// Uses the same rules as the integer overload, applied to string lists.
            /// </summary>
            protected bool ListsEqual(List<string> first, List<string> second)
            {
                if (first.IsNullOrEmpty() && second.IsNullOrEmpty())
                    return true;

                if (first.IsNullOrEmpty())
                    return false;

                if (second.IsNullOrEmpty())
                    return false;

                if (first.Count != second.Count)
                    return false;

                for (int i = 0; i < first.Count; i++)
                {
                    if (!second.Contains(first[i]))
                        return false;
                }

                for (int i = 0; i < second.Count; i++)
                {
                    if (!first.Contains(second[i]))
                        return false;
                }

                return true;
            }

            public int GetHashCode(InteractionEntity obj)
            {
                // A null entity hashes to 0.
                if (obj == null)
                    return 0;

                return obj.professionalID.GetHashCode();
            }
        }

        /// <summary>
        /// Only the first name is used: for ["A","B"] the item named "A" is found and its ID
        /// returned. An empty list or an unmatched name gives 0.
        /// </summary>
        public static int GetProfessionIDByName(List<string> professionNames)
        {
            if (professionNames.IsNullOrEmpty())
                return 0;

            var firstName = professionNames.FirstOrDefault();
            var itemEntity = GameData.Items.FirstOrDefault(x => x.Name == firstName);
            if (itemEntity == null)
                return 0;

            return itemEntity.ID;
        }

        /// <summary>
        /// Only suit-type texture entities are searched, matched by ShortName. A miss logs an error
        /// and returns 0, while an empty name returns 0 without logging.
        /// </summary>
        public static int GetTextureEntityIDByName(string costumeName)
        {
            if (costumeName.IsNullOrEmpty())
                return 0;

            var result = GameData.OutfitTextureEntities.FirstOrDefault(x =>
                x.ShortName == costumeName && x.type == OutfitTextureType.Suit);
            if (result == null)
            {
                Debug.LogError("Unable to find texture entity for given costume name: " + costumeName);
                return 0;
            }

            return result.ID;
        }
    }
}
