/*
 * Holds static, game-wide intent objects that one screen fills in and the next one reads. They
 * cover the building and resources to build, the construction and collection to open, the item
 * collection being pursued, and the prices for a storage resize and a contract boost. The static
 * constructor and Clear both create a fresh instance of every intent, so the properties start out
 * non-null. Clear replaces the objects instead of resetting them, so a reference taken earlier
 * keeps its old data. The query methods compare a given building with the current collection
 * intent's finder entry.
 */
using System;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using Brineria.Game.Finders;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// Contains data for the next UI state to present. For example if the user clicks on the store button on the "building options" panel, 
    /// then we need to faccilitate the intent so that when the user is then taken to the store, the store will know what building/structure 
    /// the user intended to buildm so the store will present with a budget filter.
    /// </summary>
    public class IntentService
    {
        /// <summary>
        /// Shared by all callers. BuildConstruction, OpenConstruction, Collection and ResizeStorage
        /// expose these with setters, so a caller may also swap in its own object or null.
        /// </summary>
        protected static CollectionIntent collection;
        protected static BoostContractIntent boostContract;
        protected static OpenConstructionIntent openConstruction;
        protected static BuildConstructionIntent buildConstruction;
        protected static ResizeStorageIntent resizeStorage;

        static IntentService()
        {
            collection = new CollectionIntent();
            boostContract = new BoostContractIntent();
            openConstruction = new OpenConstructionIntent();
            buildConstruction = new BuildConstructionIntent();
            resizeStorage = new ResizeStorageIntent();
        }


        public static BuildConstructionIntent BuildConstruction { get { return buildConstruction; } set { buildConstruction = value; } }
        public static OpenConstructionIntent OpenConstruction { get { return openConstruction; } set { openConstruction = value; } }
        public static CollectionIntent Collection { get { return collection; } set { collection = value; } }
        public static ResizeStorageIntent ResizeStorage { get { return resizeStorage; } set { resizeStorage = value; } }
        /// <summary>
        /// Reset to null only by Clear.
        /// </summary>
        public static IQuestTaskEntity Task { get; set; }


        /// <summary>
        /// True only when the collection intent has a finder entry whose playerBuilding equals the
        /// given building. With no finder entry the answer is false, even for a null building.
        /// </summary>
        public static bool WorkerIntentBuilding(PlayerBuilding construction)
        {
            if (Collection.FinderEntry == null)
                return false;

            if (Collection.FinderEntry.playerBuilding == construction)
                return true;

            return false;
        }


        /// <summary>
        /// Ignores the stored intents and looks only at the building, which needs a contract with a
        /// production item.
        /// </summary>
        public static bool HasIntentContract(PlayerBuilding construction)
        {
            if(construction.HasContract() && construction.Contract.ProductionItem != null)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Same check as WorkerIntentBuilding, but against the finder entry's building definition.
        /// </summary>
        public static bool IsIntentBuilding(BuildingEntity buildingEntity)
        {
            if (Collection.FinderEntry == null)
                return false;

            if (Collection.FinderEntry.building == buildingEntity)
                return true;

            return false;
        }


        /// <summary>
        /// Creates fresh objects rather than calling each intent's Clear, so anything still holding
        /// the previous objects keeps their contents.
        /// </summary>
        public static void Clear()
        {
            Task = null;
            collection = new CollectionIntent();
            boostContract = new BoostContractIntent();
            openConstruction = new OpenConstructionIntent();
            buildConstruction = new BuildConstructionIntent();
            resizeStorage = new ResizeStorageIntent();
        }

    }

    /// <summary>
    /// A placed building and the item collection to show with it; Clear sets both to null.
    /// </summary>
    [Serializable]
    public class OpenConstructionIntent
    {
        protected PlayerBuilding playerBuilding;
        protected ItemCollectionEntity collection;

        public PlayerBuilding PlayerBuilding { get { return playerBuilding; } set { playerBuilding = value; } }
        public ItemCollectionEntity Collection { get { return collection; } set { collection = value; } }

        public void Clear()
        {
            collection = null;
            playerBuilding = null;
        }
    }

    /// <summary>
    /// Item and collection being pursued; FinderEntry is what WorkerIntentBuilding and
    /// IsIntentBuilding compare against.
    /// </summary>
    [Serializable]
    public class CollectionIntent
    {
        protected ItemCount item;
        protected ItemCollectionEntity collection;
        protected ItemFinderEntry finderEntry;

        public ItemCollectionEntity Collection { get { return collection; } set { collection = value; } }
        public ItemCount Item { get { return item; } set { item = value; } }
        public ItemFinderEntry FinderEntry { get { return finderEntry; } set { finderEntry = value; } }

        public void Clear()
        {
            item = null;
            collection = null;
            finderEntry = null;
        }
    }


    /// <summary>
    /// A null Position or Rotation means none was chosen, and CurrencyType.None after Clear
    /// likewise means no currency.
    /// </summary>
    [Serializable]
    public class BuildConstructionIntent
    {
        protected BuildingEntity building;
        protected CurrencyType currency;
        protected Vector3? position;
        protected PlacableRotation? rotation;
        /// <summary>
        /// Created along with the intent and exposed read-only, so it is never replaced; Clear
        /// resets it in place.
        /// </summary>
        protected CityResourceIntent resources = new CityResourceIntent();

        public BuildingEntity Building { get { return building; } set { building = value; } }
        public CurrencyType Currency { get { return currency; } set { currency = value; } }
        public CityResourceIntent Resources { get { return resources; } }
        public Vector3? Position { get { return position; } set { position = value; } }
        public PlacableRotation? Rotation { get { return rotation; } set { rotation = value; } }
        public PlayerBuilding PlayerBuilding { get; set; }
        public float FloorSliderValue { get; set; }
        public float DecorSliderValue { get; set; }

        public void Clear()
        {
            building = null;
            position = null;
            rotation = null;
            currency = CurrencyType.None;
            this.PlayerBuilding = null;
            resources.Clear();
        }
    }


    /// <summary>
    /// Building whose contract is to be boosted, with a currency and price; Clear sets the price to
    /// 0 and the currency to None.
    /// </summary>
    [Serializable]
    public class BoostContractIntent
    {
        protected PlayerBuilding playerBuilding;
        protected CurrencyType currency;
        protected int price;

        public PlayerBuilding PlayerBuilding { get { return playerBuilding; } set { playerBuilding = value; } }
        public CurrencyType Currency { get { return currency; } set { currency = value; } }
        public int Price { get { return price; } set { price = value; } }

        public void Clear()
        {
            playerBuilding = null;
            currency = CurrencyType.None;
            price = 0;
        }
    }

    /// <summary>
    /// Currency and price for a storage resize, both reset by Clear.
    /// </summary>
    [Serializable]
    public class ResizeStorageIntent
    {
        protected CurrencyType currency;
        protected int price;

        public CurrencyType Currency { get { return currency; } set { currency = value; } }
        public int Price { get { return price; } set { price = value; } }

        public void Clear()
        {
            currency = CurrencyType.None;
            price = 0;
        }
    }


    /// <summary>
    /// RequireType and RequireCount describe what is needed, Complete is a counter and Find holds a
    /// lookup entry. Clear resets all four to None, zero or null.
    /// </summary>
    [Serializable]
    public class CityResourceIntent
    {
        protected int complete;
        protected ResourceFindEntry find;
        protected CityResourceType requireType;
        protected int requireCount;

        public CityResourceType RequireType { get { return requireType; } set { requireType = value; } }
        public int RequireCount { get { return requireCount; } set { requireCount = value; } }
        public int Complete { get { return complete; } set { complete = value; } }
        public ResourceFindEntry Find { get { return find; } set { find = value; } }

        public void Clear()
        {
            complete = 0;
            find = null;
            requireCount = 0;
            requireType = CityResourceType.None;
        }
    }
}
