/*
 * Data objects that UI views read and write: windows for constructions and quests, and context
 * bubbles for constructions and creatures. The classes deriving from UIViewData keep backing
 * fields and report changes through SetProperty with a property name. The PlayerDisplayData
 * subclasses keep their values in string-keyed indexer entries and read them back with casts or
 * GetValue defaults. A few values are derived when first read and written back into the indexer as
 * a cache (ConstructionObject, BuildingCalculator). Setting Construction on
 * ConstructionContextData clears the cached placing building, so the next read derives it again
 * from the new building.
 */
using BRARIMEX.Collections;
using BRARIMEX.Reactive;

namespace Brineria.Game.UI.Data
{
    [System.Serializable]
    public class BaseConstructionWindowData : UIViewData
    {
        /// <summary>
        /// An explicit player set here takes priority; when it is null, Player falls back to the
        /// active game service.
        /// </summary>
        protected Player player;
        protected PlayerBuilding construction;
        protected BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, ItemCollectionEntity> collections;

        /// <summary>
        /// The collections repository is read from GameData once, in the constructor, and the field
        /// keeps that reference.
        /// </summary>
        public BaseConstructionWindowData()
        {
            this.collections = GameData.Collections;
        }

        public BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, ItemCollectionEntity> Collections
        {
            get { return this.collections; }
        }

        public Player Player
        {
            // Returns null when neither an explicit player nor an active GameService exists;
            // setting null brings back the fallback.
            get { return player ?? (GameService.Active != null ? GameService.Active.Player : null); }
            set { SetProperty(ref player, value, "Player"); }
        }

        public PlayerBuilding Construction
        {
            get { return construction; }
            set { SetProperty(ref construction, value, "Construction"); }
        }
    }

    public class ConstructionContextData : PlayerDisplayData
    {
        public ConstructionContextData()
        {
            // Each context gets its own Follow proxy, stored under FollowProperty, so windows
            // sharing a type do not share a follow target.
            this.Follow = new BRARIMEX.LiveValueProxy<UnityEngine.Vector3>();
        }

        /// <summary>
        /// Key strings for the indexer storage; watchers such as ConstructionWatch use the same
        /// keys.
        /// </summary>
        public static readonly string FollowProperty = "Follow";
        public static readonly string ExtraButtonsProperty = "ExtraButtons";
        public static readonly string ConstructionProperty = "Construction";
        public static readonly string CanDisplayAnyProperty = "CanDisplayAny";
        public static readonly string BaseConstructionProperty = "BaseConstruction";
        public static readonly string AlwaysDisplayNameProperty = "AlwaysDisplayName";
        public static readonly string DisplayProductionIconProperty = "DisplayProductionIcon";
        public static readonly string BuildingCalculatorProperty = "BuildingCalculator";
        public static readonly string ConstructionObjectProperty = "ConstructionObject";

        public PlayerBuilding Construction
        {
            get { return this[ConstructionProperty] as PlayerBuilding; }
            set
            {
                this[ConstructionProperty] = value;
                // Clearing the cached placing building makes the ConstructionObject getter derive
                // it from the new construction on its next read; this also drops any live value
                // set through SetLiveConstructionObject.
                this.ConstructionObject = null;
            }
        }

        public CityBuilder.Buildings.Data.IPlacingBuilding ConstructionObject
        {
            // Resolution order: a stored live value is unwrapped, then a stored plain placing
            // building is returned, and only otherwise one is derived from Construction and
            // cached.
            get
            {
                var o = this[ConstructionObjectProperty];
                if (o is BRARIMEX.ILiveValue live)
                {
                    // A live value is unwrapped on every read and never cached, so the getter
                    // follows its current value.
                    return BRARIMEX.LiveValue.GetValueObject(live) as CityBuilder.Buildings.Data.IPlacingBuilding;
                }

                var rt = o as CityBuilder.Buildings.Data.IPlacingBuilding;
                if (rt != null)
                {
                    return rt;
                }

                rt = this.Construction.GetPlacingBuilding();
                // A null result is not cached, so a later read tries to derive it again.
                if (rt == null)
                {
                    return null;
                }

                // The cache write is muted so that merely reading ConstructionObject does not
                // raise a change notification for it.
                using (this.MuteReactiveEvents())
                {
                    this[ConstructionObjectProperty] = rt;
                }

                return rt;
            }
            set
            {
                this[ConstructionObjectProperty] = value;
            }
        }

        /// <summary>
        /// Stores a live value; the ConstructionObject getter unwraps it on each read until
        /// Construction or ConstructionObject is set again.
        /// </summary>
        public void SetLiveConstructionObject(BRARIMEX.ILiveValue<CityBuilder.Buildings.Data.IPlacingBuilding> value)
        {
            this[ConstructionObjectProperty] = value;
        }

        public BuildingEntity BaseConstruction
        {
            // Without an explicit value this derives the building from Construction.GetBuilding()
            // on every read and does not store the result.
            get { return ((this[BaseConstructionProperty]) ?? this.Construction.GetBuilding()) as BuildingEntity; }
            set { this[BaseConstructionProperty] = value; }
        }

        public BRARIMEX.LiveValueProxy<UnityEngine.Vector3> Follow
        {
            get { return this[FollowProperty] as BRARIMEX.LiveValueProxy<UnityEngine.Vector3>; }
            protected set { this[FollowProperty] = value; }
        }

        public bool DisplayProductionIcon
        {
            // GetValue returns the given default while the key is unset, so this flag starts false
            // and CanDisplayAny starts true.
            get { return this.GetValue(DisplayProductionIconProperty, false); }
            set { this[DisplayProductionIconProperty] = value; }
        }

        public bool ExtraButtons
        {
            get { return this.GetValue(ExtraButtonsProperty, false); }
            set { this[ExtraButtonsProperty] = value; }
        }

        public bool CanDisplayAny
        {
            get { return this.GetValue(CanDisplayAnyProperty, true); }
            set { this[CanDisplayAnyProperty] = value; }
        }

        /// <summary>
        /// Returns this so calls can be chained; Construction is set first, which also clears the
        /// cached ConstructionObject.
        /// </summary>
        public ConstructionContextData SetConstruction(PlayerBuilding construction, BuildingEntity baseConstruction)
        {
            this.Construction = construction;
            this.BaseConstruction = baseConstruction;

            return this;
        }
        public ConstructionContextData SetConstruction(PlayerBuilding construction)
        {
            this.Construction = construction;
            // Clearing BaseConstruction makes its getter fall back to the building derived from
            // Construction.
            this.BaseConstruction = null;

            return this;
        }

        public BuildingCalculator BuildingCalculator
        {
            // Created on first read and cached. Once cached, it is kept until the setter replaces
            // it, so a later change of Construction does not rebuild it.
            get
            {
                var rt = this[BuildingCalculatorProperty] as BuildingCalculator;
                if (rt != null)
                {
                    return rt;
                }

                rt = new BuildingCalculator();
                // Prefers the player construction; for example, with Construction null and
                // BaseConstruction set, the calculator is built from BaseConstruction.
                if (this.Construction != null)
                {
                    rt.SetBuilding(this.Construction);
                }
                else
                {
                    rt.SetBuilding(this.BaseConstruction);
                }

                this[BuildingCalculatorProperty] = rt;
                return rt;
            }
            set
            {
                this[BuildingCalculatorProperty] = value;
            }
        }
    }

    public static class ContextWindowDataWatch
    {
        /// <summary>
        /// Subscribes h to changes of the Construction key only; auto is passed through unchanged
        /// to WatchProperty.
        /// </summary>
        public static BRARIMEX.Reactive.PropertyWatch ConstructionWatch(this ConstructionContextData o, System.ComponentModel.PropertyChangedEventHandler h, bool auto = false)
        {
            return o.WatchProperty(ConstructionContextData.ConstructionProperty, h, auto);
        }
    }

    public class ConstructionsWindowData : PlayerDisplayData
    {
        /// <summary>
        /// Building repository taken from GameData in the constructor, with keys of int and string.
        /// </summary>
        protected BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, string, BuildingEntity> repository;

        public ConstructionsWindowData()
        {
            this.repository = GameData.Buildings;
        }

        /// <summary>
        /// KeepOpen and DragOut are plain auto-properties, kept outside the indexer storage used by
        /// the other values.
        /// </summary>
        public bool KeepOpen { get; set; }
        
        public BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, string, BuildingEntity> Repository
        {
            get { return this.repository; }
        }

        public bool DragOut { get; set; }
    }

    public class CreatureContextBubbleData : PlayerDisplayData
    {
        /// <summary>
        /// Created once per bubble and held in a field rather than in the indexer, so StickPoint
        /// always returns the same proxy.
        /// </summary>
        protected BRARIMEX.LiveValueProxy<UnityEngine.Vector3> stickPoint;

        public CreatureContextBubbleData()
        {
            this.stickPoint = new BRARIMEX.LiveValueProxy<UnityEngine.Vector3>();
        }

        public static readonly string Use2DProperty = "Use2D";
        public static readonly string ItemsProperty = "Items";
        public static readonly string AutoDoneProperty = "AutoDone";
        public static readonly string CollectionProperty = "Collection";
        public static readonly string ConstructionProperty = "Construction";

        /// <summary>
        /// Reads GameData.Collections on each access instead of holding a reference taken at
        /// construction.
        /// </summary>
        public BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, ItemCollectionEntity> CollectionsRepository
        {
            get { return GameData.Collections; }
        }

        public System.Collections.Generic.IList<ItemCount> Items
        {
            get { return this[ItemsProperty] as System.Collections.Generic.IList<ItemCount>; }
            protected set { this[ItemsProperty] = value; }
        }

        public ItemCollectionEntity Collection
        {
            get { return this[CollectionProperty] as ItemCollectionEntity; }
            protected set { this[CollectionProperty] = value; }
        }

        public BuildingEntity Construction
        {
            get { return this[ConstructionProperty] as BuildingEntity; }
            protected set { this[ConstructionProperty] = value; }
        }

        public bool Use2D
        {
            get { return this.GetValue(Use2DProperty, false); }
            set { this[Use2DProperty] = value; }
        }

        public bool AutoDone
        {
            get { return this.GetValue(AutoDoneProperty, false); }
            set { this[AutoDoneProperty] = value; }
        }

        public BRARIMEX.LiveValueProxy<UnityEngine.Vector3> StickPoint
        {
            get { return stickPoint; }
        }

        public System.Collections.Generic.IList<ItemCount> GetDisplayItems()
        {
            // Returns Items as stored; this is null after DisplayProfConstruction or
            // DisplayCollection(null).
            return Items;
        }

        public System.Action<ItemCount> OnClick { get; set;}

        public void DisplayCollection(ItemCollectionEntity collection)
        {
            this.Collection = collection;
            // A null collection clears both Items and Collection; Construction is left as it was.
            this.Items = collection != null ? collection.Items : null;
        }

        public void DisplayProfConstruction(BuildingEntity construction)
        {
            // Items and Collection are cleared so that only the building remains displayed.
            this.Items = null;
            this.Collection = null;
            this.Construction = construction;
        }

        public void DisplayItem(ItemCount item)
        {
            // Wraps the single item in a one-element list and passes it on to DisplayItems.
            this.DisplayItems(new System.Collections.Generic.List<ItemCount>(1) { item });
        }

        public void DisplayItems(System.Collections.Generic.IList<ItemCount> items)
        {
            this.Items = items;
            // Collection is cleared because the items no longer come from a collection;
            // Construction is not touched.
            this.Collection = null;
        }

    }

    public class CreatureContextData : PlayerDisplayData
    {
        public CreatureContextData() { }

        public Brineria.Game.AI.NPCHumanoid Creature
        {
            // Stored under the literal key "Creature", which has no named constant.
            get { return this["Creature"] as Brineria.Game.AI.NPCHumanoid; }
            set { this["Creature"] = value; }
        }
    }

    public class FinderWindowData : ProfsWindowData
    {
        public FinderWindowData() { }

        public static readonly string CollectionProperty = "Collection";
        public static readonly string ActiveItemProperty = "ActiveItem";

        public ItemCollectionEntity Collection
        {
            get { return this[CollectionProperty] as ItemCollectionEntity; }
            set { this[CollectionProperty] = value; }
        }

        public ItemCount ActiveItem
        {
            // The cast uses 'as', so any stored value that is not an ItemCount reads as null.
            get { return this[ActiveItemProperty] as ItemCount; }
            set { this[ActiveItemProperty] = value; }
        }
    }

    public class HUDQuestWindowData : UIViewData
    {
        protected Player player;
        protected BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, IQuestEntity> quests;

        public HUDQuestWindowData()
        {
            this.quests = GameData.Quests;
        }

        public BRARIMEX.Data.Runtime.RuntimeKeyRepository<int, IQuestEntity> Quests
        {
            get { return quests; }
            // Starts as GameData.Quests from the constructor but can be replaced, with a change
            // notification under Meta.Quests.
            set { SetProperty(ref quests, value, Meta.Quests); }
        }

        public Player Player
        {
            get { return player ?? (GameService.Active != null ? GameService.Active.Player : null); }
            set { SetProperty(ref player, value, Meta.Player); }
        }

        #region Metadata
        /// <summary>
        /// Property names passed to SetProperty for change notifications.
        /// </summary>
        public static class Meta
        {
            public static readonly string Player = "Player";
            public static readonly string Quests = "Quests";
        }
        #endregion
    }

    public class HUDWindowData : PlayerDisplayData
    {
        public HUDWindowData() { }
    }


}
