/*
 * Per-player state for one trader: the TraderEntity chosen by entityID, the professional serving
 * as that trader, the player's presence at each trader location and the current port. Entity is
 * found by a linear search of GameData.Traders and cached; Prof is then found through Player.Staff
 * by the entity's profID. Initialize reconciles Locations with the entity's location list, and
 * GetTraderLocation reads Locations afterward.
 */
using System.Linq;
using Brineria.Data;
using Brineria.MVCS;
using UnityEngine;
using BRARIMEX.Data;

namespace Brineria.Game
{
    public class PlayerTrader : IHavePlayer
    {
        /// <summary>
        /// Is ready
        /// </summary>
        protected bool initialized;

        protected PlayerProf prof;

        protected TraderEntity entity;

        protected int entityID;

        public PlayerTrader()
        {
        }

        public Player Player { get; set; }

        public TraderEntity Entity
        {
            get
            {
                // A failed search is not cached, so each read scans again while the ID is unknown;
                // an entityID of 0 or below skips the search.
                if (entity != null)
                {
                    return entity;
                }
                if (entityID <= 0)
                {
                    return null;
                }
                foreach (var traderEntity in GameData.Traders)
                {
                    if (traderEntity != null && traderEntity.ID == entityID)
                    {
                        return entity = traderEntity;
                    }
                }
                return null;
            }
            set
            {
                entity = value;
                entityID = value != null ? value.ID : 0;
            }
        }

        public int EntityID
        {
            get { return entityID; }
            set
            {
                // Clearing the cache makes the next Entity read search for the new ID. Prof keeps
                // its cached value.
                entity = null;
                entityID = value;
            }
        }

        public PlayerProf Prof
        {
            get
            {
                if (prof != null)
                {
                    return prof;
                }
                // Needs Player with Staff set, and a null GetProf result is not cached.
                return Entity != null ? prof = Player.Staff.GetProf(Entity.profID) : null;
            }
            set { prof = value; }
        }
		
		public BRARIMEX.Collections.DynamicArray<PlayerTraderPresence> Locations { get; set; }

        public PlayerTraderPresence GetTraderLocation(int cityID)
        {
            TraderLocationEntity locationEntity = Entity != null ? Entity.LocationInCity(cityID) : null;
            return locationEntity != null ? GetTraderLocation(locationEntity) : null;
        }

        public PlayerBuilding CurrentPort { get; set; }

        public PlayerTraderPresence GetTraderLocation(TraderLocationEntity locationEntity)
        {
            // Reads Entity.locations and Locations without null checks, so Entity must resolve and
            // Locations must be set, as Initialize ensures.
            if (!Entity.locations.Contains(locationEntity))
            {
                return null;
            }
            for (int i = 0; i < Locations.size; i++)
            {
                var locationEntry = Locations.array[i];
                if (locationEntry.EntityID == locationEntity.ID)
                {
                    return locationEntry;
                }
            }
            return null;
        }

        public void Initialize()
        {
            if (Entity == null)
            {
                Debug.LogError("Can't init trader " + entityID);
                return;
            }

            // The Entity check runs first, so an initialization that fails there is retried on the
            // next call rather than being marked done.
            if (initialized)
            {
                return;
            }
            initialized = true;
            int len = Entity.locations.size;
            if (Locations == null)
            {
                Locations = new BRARIMEX.Collections.DynamicArray<PlayerTraderPresence>(len);
            }
            else
            {
                // Null entries are removed before the loop, because its GetTraderLocation calls
                // read EntityID on each entry.
                Locations.RemoveNulls();
            }
            for (int i = 0; i < len; i++)
            {
                TraderLocationEntity locationEntity = Entity.locations.array[i];
                PlayerTraderPresence locationEntry = GetTraderLocation(locationEntity);
                if (locationEntry == null)
                {
                    locationEntry = new PlayerTraderPresence() { Entity = locationEntity };
                    Locations.Add(locationEntry);
                }
                // Existing and new entries alike get the back reference and are initialized.
                locationEntry.Trader = this;
                locationEntry.Initialize();
            }
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = Locations.size -1; i >= 0; --i)
            {
                var locationEntry = Locations.array[i];
                if (locationEntry.Entity == null)
                {
                    Locations.RemoveAt(i);
                }
            }
        }

        public override string ToString()
        {
            // Example: entity 5 with profID 12 and no resolvable prof gives "Trader: 5 (12:n/a)".
            return string.Format("Trader: {0} ({1}:{2})", 
                EntityID, Entity != null ? Entity.profID : 0, Prof != null && Prof.Entity != null ? Prof.Entity.Localize() : "n/a");
        }
    }
}
