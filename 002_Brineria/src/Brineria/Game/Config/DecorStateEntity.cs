using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game.Config
{
    public class DecorStateEntity : IHaveID
    {
        protected DynamicArray<WaypointGroupEntity> cachedInteractions;

        public List<string> views;

        [EnumFlags]
        public DecorSwitchTrigger switchTrigger;
        public string attachBone;
        public int index;

        protected List<WaypointGroupEntity> cachedValues;

        //--------------------------------------------------------------------------
        // IHaveID
        //--------------------------------------------------------------------------

        public int ID { get; set; }

        //--------------------------------------------------------------------------
        // DecorStateEntity
        //--------------------------------------------------------------------------

        public string GetView(int viewIndex, bool safe = false)
        {
            var key = views.GetByIndex(viewIndex);
            // With safe set, an empty or missing view falls back to the first view. Otherwise it
            // yields null.
            return key.IsNullOrEmpty() ? (safe ? views.GetByIndex(0) : null) : key;
        }

        public int GetViewIndex(string view)
        {
            // Returns -1 when the view is not listed.
            return views.IndexOf(view);
        }

        public WaypointGroupEntity GetViewWaypoint(int viewIndex, bool safe = false)
        {
            // The cache is keyed by this state's index, not by viewIndex. Once filled, every
            // viewIndex returns the same waypoint group.
            if (cachedInteractions != null && cachedInteractions.Count > index)
            {
                return cachedInteractions.array[index];
            }
            var key = GetView(viewIndex, safe);
            if (key == null)
            {
                return null;
            }
            // A missing key is stored as null. Because the slot then exists, later calls return
            // that cached null without looking up again.
            var result = GameData.InteractionWaypoints.GetValue(key, null);
            if (cachedInteractions == null)
            {
                cachedInteractions = new DynamicArray<WaypointGroupEntity>();
            }
            // Pads the cache with nulls so the slot at index exists before it is assigned.
            while (cachedInteractions.Count < index + 1)
            {
                cachedInteractions.Add(null);
            }
            cachedInteractions[index] = result;
            return result;
        }
    }
}
