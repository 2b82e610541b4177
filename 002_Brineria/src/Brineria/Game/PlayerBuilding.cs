/*
 * Represents one building the player has placed in a city. It keeps a unique instance id, the id
 * of its BuildingEntity definition, floors, a BuildingState flag set, and a contract queue.
 * Setters raise change notifications through the named property constants. A PropertyWatch on the
 * queue raises a Contract change when its head contract changes, and it is disposed together with
 * the building. The BuildingEntity is looked up lazily from GameData and cached until BuildingID
 * changes.
 */
using System;
using BRARIMEX;
using BRARIMEX.Reactive;
using Scripts.Buildings.Editing;
using UnityEngine;
using Brineria.MVCS;
using Brineria.Xml;
using BRARIMEX.Data;

namespace Brineria.Game
{
	[Serializable]
	public class PlayerBuilding : ReactiveObject, IHaveID, IHavePlayer
	{
		/// <summary>
		/// Upper bound that ContractMaxLevel is clamped to.
		/// </summary>
		public static readonly Int32 MAX_CONTRACT_LEVEL = 3;

		// Always the same so that there is only one "unknown" building
		public static readonly UID<Int32> UID = new UIDInt(0);

		// properties
		public static readonly string StateProperty = "State";
		public static readonly string SlotTypeProperty = "SlotType";
		public static readonly string IsOpenProperty = "IsOpen";
		public static readonly string FloorsProperty = "Floors";
		public static readonly string HasBaseProperty = "HasBase";
		public static readonly string ContractProperty = "Contract";
		public static readonly string ContractMaxLevelProperty = "ContractMaxLevel";

		// events
		public static readonly IEventScope EventScope = EventScopeFactory.OfType(typeof(PlayerBuilding), null);
		public static readonly IEventScope RouteScope = EventScopeFactory.OfType(typeof(PlayerBuilding), "game/buildings");
		public static readonly EventTemplate<PlayerBuilding> HAS_BASE_STATE_UPDATE = EventScope.Require("building-has-base-state-update");
		public static readonly EventTemplate<PlayerBuilding> OPEN_STATE_UPDATE = EventScope.Require("building-open-state-update");

		public static readonly EventTemplate<PlayerBuilding, GameEntityCount> CONSTRUCTION_BUY_PRICE_ITEM = RouteScope.Require("/buy/price/item");
		public static readonly EventTemplate<PlayerBuilding> CONSTRUCTION_START = RouteScope.Require("/construction/start");
		public static readonly EventTemplate<PlayerBuilding> CONSTRUCTION_DONE = RouteScope.Require("/construction/done");

		// members
		protected Int32 id;
		/// <summary>
		/// Building id
		/// </summary>
		protected Int32 buildingID;

		protected Int32 floors;
		protected Int32 contractMaxLevel;

		protected Vector3 pivotPoint;
		protected BuildingState state;
		protected BuildingSlotType slotType;

		protected PlacableRotation rotation;

		protected BuildingEntity building;
		protected PlayerCity city;

		[ViewField]
		protected PlayerBuildingLayout layout;

		public ConstructionCounter counter;
		readonly PropertyWatch _activeContractWatch;

		public readonly PlayerContractQueue contractQueue;
		public bool hasActivity;

		/// <summary>
		/// Draws a fresh instance id from the active player's ConstructionUID counter, so it needs
		/// an active game service.
		/// </summary>
		public PlayerBuilding(Int32 buildingID)
			: this(GameService.Active.Player.ConstructionUID.Next(), buildingID)
		{
		}

		public PlayerBuilding(Int32 uniquieID, Int32 baseID)
		{
			this.id = uniquieID;
			this.buildingID = baseID;
			counter = new ConstructionCounter();
			layout = new PlayerBuildingLayout(this);
			contractQueue = new PlayerContractQueue(this);
			// The watch's callback raises a Contract property change for this building; the watch
			// is disposed in Dispose.
			_activeContractWatch = PlayerObjectExtensions.PeekContact(contractQueue, (x, r) => OnPropertyChanged(ContractProperty), false);
		}

		public Int32 ID { get { return id; } set { id = value; } }

		public Int32 BuildingID
		{
			get
			{
				return buildingID;
			}
			set
			{
				// A changed id drops the cached entity, so the next Building read looks it up
				// again.
				if (Property.Set(ref buildingID, value))
				{
					building = null;
				}
			}
		}

		public BuildingEntity Building
		{
			get { return building ?? (building = GameData.Buildings.GetByID(buildingID)); }
			set
			{
				// LinkByID is given the current buildingID along with the cache field to update.
				value.LinkByID(ref building, buildingID);
			}
		}

		public ConstructionCounter Counter { get { return counter; } }

		public Player Player
		{
			get
			{
				// Reached through the city, so it needs City to be set first.
				return city.GetPlayer();
			}
		}

		public PlayerCity City
		{
			get
			{
				return city;
			}
			internal set
			{
				city = value;
			}
		}

		public PlayerBuildingLayout Layout { get { return layout; } }

		public PlayerContract Contract { get { return contractQueue.PeekContact; } }

		public Int32 ContractMaxLevel
		{
			get { return contractMaxLevel; }
			set
			{
				// Values above MAX_CONTRACT_LEVEL are clamped; setting 5 stores 3.
				SetProperty(
					ref contractMaxLevel,
					BRARIMEXMath.Min(value, MAX_CONTRACT_LEVEL),
					ContractMaxLevelProperty);
			}
		}

		public Int32 JobQueueMaxSize
		{
			get
			{
				var building = Building;
				if (building == null) return 0;
				Int32 baseSlotsCount = GetBaseSlotMaxCount();
				// A negative count from the building definition is replaced by 2; a missing
				// definition gives 0.
				if (baseSlotsCount < 0) return 2;
				return baseSlotsCount;
			}
		}

		public Int32 Floors
		{
			get { return floors; }
			set { SetProperty(ref floors, value, FloorsProperty); }
		}

		public Vector3 PivotPoint
		{
			get
			{
				return pivotPoint;
			}

			set
			{
				pivotPoint = value;
			}
		}

		public PlacableRotation Rotation { get { return rotation; } set { rotation = value; } }

		public BuildingState State
		{
			get { return state; }
			set { SetProperty(ref state, value, StateProperty); }
		}

		/// <summary>
		/// The type of slot this building occupies.
		/// </summary>
		public BuildingSlotType SlotType
		{
			get { return slotType; }
			set { SetProperty(ref slotType, value, SlotTypeProperty); }
		}
		/// <summary>
		/// Whether this building is open or closed.
		/// </summary>
		public bool IsOpen
		{
			get { return ((state & BuildingState.Open) == BuildingState.Open); }
			// Only the Open flag is changed; other state flags are kept.
			set { SetProperty(ref state, (value) ? (state | BuildingState.Open) : (state & ~BuildingState.Open), IsOpenProperty); }
		}

		/// <summary>
		/// Whether this building has the base constructed for "levelup" and decorations
		/// </summary>
		public bool HasBase
		{
			get { return ((state & BuildingState.HasBase) == BuildingState.HasBase); }
			set { SetProperty(ref state, (value) ? (state | BuildingState.HasBase) : (state & ~BuildingState.HasBase), HasBaseProperty); }
		}

		public bool HasContract()
		{
			return contractQueue.IsEmpty == false;
		}

		public bool HasReadyContract()
		{
			return contractQueue.HasReadyContract();
		}

		/// <summary>
		/// True only for a closed building whose head contract is a construction contract that is
		/// not yet ready.
		/// </summary>
		public bool IsUnderConstruction()
		{
			if (IsOpen)
				return false;
			var contract = contractQueue.PeekContact;
			if (contract == null)
				return false;
			if (contract.IsConstructionContract() == false)
				return false;

			if (contract.view.Data.IsReady)
				return false;

			return true;
		}

		public bool CanOpenByPlayer()
		{
			if (city == null)
				return false;

			BuildingEntity buildingEntity = Building;
			if (buildingEntity == null)
				return false;

			// Meeting the city's level requirement allows opening even when the building carries
			// the RESTRICT_OPEN_BY_USER tag.
			if (city.SatisfyByLevel(buildingEntity))
				return true;

			if (buildingEntity.HasTag(GameTags.RESTRICT_OPEN_BY_USER))
				return false;

			return true;
		}

		public bool CanDestroy()
		{
			// Don't check if in moving mode.
			if (BuildingModeMover.GlobalIgnoreZoneChecks)
			{
				return true;
			}
			var data = Building;
			if (data == null)
				return true;
			return data.CanDestroy;
		}

		public CityResources CalculateCityEffect()
		{
			return city != null ? city.CalculateEffect(this) : new CityResources();
		}

		public void RecalculateFloors()
		{
			Floors = Layout.GetFloors();
			// The contract level limit follows the floor count, still capped at
			// MAX_CONTRACT_LEVEL.
			ContractMaxLevel = Floors;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_activeContractWatch.TryDispose();
		}

		public int GetNumFreeSlots()
		{
			int index = 0;
			// Reading Building in the loop condition fills the cached field that the body then
			// uses.
			for (; index < Building.jobQueueInfo.size; index++)
			{
				var jobQInfo = building.jobQueueInfo[index];
				// Any price entry marks a slot as locked. Counting stops at the first locked slot,
				// so price sizes [0, 0, 1, 0] give 2.
				bool locked = jobQInfo.price.size > 0;
				if (locked)
					break; // sequential
			}
			return index;
		}

		public int GetBaseSlotMaxCount()
		{
			return building.GetJobQueueMaxSize(Player);
		}
	}
}
