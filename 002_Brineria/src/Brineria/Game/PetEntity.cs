/*
 * Table record for a pet, keyed by id. It carries tags, purchase conditions and price, buffs,
 * nature, rarity and decor ids. Its display name and icon are not stored but taken from the
 * building that buildingID points to in GameData.Buildings. It converts implicitly to a GameEntity
 * handle.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using Brineria.Data;
using Brineria.ResourceSystem;

namespace Brineria.Game
{
    public class PetEntity : ITableEntity<int>, IHaveID, IHaveIcon, IHaveName, IStorageItem
    {
        protected int id;

        public ObjectWithTags tags;

        public int buildingID;

        protected List<IGameConditionEntity> conditions;

        protected List<GameEntityCount> price;


        public string PetName;

        public int ID { get { return id; } set { id = value; } }

        public int PrimaryKey { get { return id; } }


        public List<IGameConditionEntity> Conditions { get { return conditions; } set { conditions = value; } }

        public List<GameEntityCount> Price { get { return price; } set { price = value; } }


        /// <summary>
        /// Pets always report storage type 0.
        /// </summary>
        public int StorageID { get { return 0; } }

        /// <summary>
        /// Looks up the building on every read, so buildingID must resolve to an existing building;
        /// the same holds for GetIconPath.
        /// </summary>
        public string Name { get { return GameData.Buildings.GetByID(buildingID).Name; } }

        public BuffEntity Buff;

        public DynamicArray<BuffLevelEntity> buffs = new DynamicArray<BuffLevelEntity>();

        public string BuffName;

        public PetNature nature;

        public PetRariry rarity;

        public int sortId;

        public AssetUri LargeIcon;

        public List<int> Decors = new List<int>();

        /// <summary>
        /// Unix time from which the pet is offered; zero means at once.
        /// </summary>
        public TimeSpan activationTime;

        public bool Additional;

        public AssetUri GetIconPath()
        {
            return GameData.Buildings.GetByID(buildingID).GetIconPath();
        }

        /// <summary>
        /// A null pet converts to the pet handle with id 0.
        /// </summary>
        public static implicit operator GameEntity(PetEntity entity)
        {
            return GameEntity.Pet(entity != null ? entity.ID : 0);
        }
    }
}
