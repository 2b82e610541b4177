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
            // The cache is keyed by viewIndex, so each view keeps its own waypoint group.
            if (viewIndex >= 0 && cachedInteractions != null && cachedInteractions.Count > viewIndex
                && cachedInteractions.array[viewIndex] != null)
            {
                return cachedInteractions.array[viewIndex];
            }
            var key = GetView(viewIndex, safe);
            if (key == null)
            {
                return null;
            }
            // A missing key is stored as null, and a null slot is looked up again on the next call.
            var result = GameData.InteractionWaypoints.GetValue(key, null);
            if (viewIndex < 0)
            {
                return result;
            }
            if (cachedInteractions == null)
            {
                cachedInteractions = new DynamicArray<WaypointGroupEntity>();
            }
            // Pads the cache with nulls so the slot at viewIndex exists before it is assigned.
            while (cachedInteractions.Count < viewIndex + 1)
            {
                cachedInteractions.Add(null);
            }
            cachedInteractions[viewIndex] = result;
            return result;
        }
    }
}
