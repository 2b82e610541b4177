/*
 * Keeps the state of one player's city: the resource totals its buildings produce and require, its
 * unlocked territories, its local time of day and the map it sits on. Buildings join through Build
 * or AddBuilding and leave through Destroy. Changes to a building's open or base flag go through
 * SetOpen or SetHasBase, which store only the change in that building's effect, while Init and
 * Update rebuild the totals from every building. Produce and Require are reactive properties, and
 * a change to either also raises the derived Free property. A territory unlock checks conditions
 * and price, takes the payment, adds the ID to the territories set and emits unlock events.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using CityBuilder.Buildings.Data;
using Brineria;
using Brineria.MVCS;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Reactive;
using Brineria.Game.Jobs;

namespace Brineria.Game
{
	public class PlayerCity :
		Player.ReactiveComponent
	{
		// **********************************************
		// Fields
		// **********************************************
		public const float NightTimeFrom = 23.0f;
		/// <summary>
		/// Night runs from hour 23 past midnight to just before hour 5. SwitchTimeOfDay also moves
		/// the clock to these hours.
		/// </summary>
		public const float NightTimeTo = 5.0f;

		/// <summary>
		/// Error codes returned by Build, one per failed check in the order it tests them; 0 means
		/// success.
		/// </summary>
		public static readonly int INVALID_CONSTRUCTION_ERR = -1001;
		public static readonly int ALREADY_EXIST_ERR = -1002;
		public static readonly int CANT_PLACE_MORE_ERR = -1003;

		// **********************************************
		// Constants
		// **********************************************
		public static readonly NameKey32 FreeProperty = "Free";
		public static readonly NameKey32 ProduceProperty = "Produce";
		public static readonly NameKey32 RequireProperty = "Require";

		/// <summary>
		/// Each event template below is registered under this scope and is emitted from this class
		/// when the matching change happens.
		/// </summary>
		private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerCity), "game/player/city");

		public static readonly EventTemplate<PlayerCity, PlayerBuilding> BUILDING_ADDED = routes.Require("/building/added");
		public static readonly EventTemplate<PlayerCity, PlayerBuilding> BUILDING_REMOVED = routes.Require("/building/removed");

		public static readonly EventTemplate<TerritoryUnlock> TERRITORY_UNLOCK = routes.Require("/territory/unlock");
		public static readonly EventTemplate<TerritoryUnlock, GameEntityCount> TERRITORY_UNLOCK_PRICE_ITEM = routes.Require("/territory/unlock/price/item");

		/// <summary>
		/// Static, so switching it off lifts the per-building count cap in CanPlaceMore for every
		/// city at once.
		/// </summary>
		public static bool useConstructionMaxCount = true;

		/// <summary>
		/// Running totals kept in step by StoreResources and rebuilt by UpdateResources; they are
		/// read through Produce, Require and Free.
		/// </summary>
		protected CityResources require;
		protected CityResources produce;
		protected float localTime;
		protected float visitLocalTime;

		// **********************************************
		// Properties
		// **********************************************
		public EraEntity Era
		{
			get { return GameData.Eras.GetByID( Entity.Era ); }
		}

		/// <summary>
		/// Population cap used by FitInEra. It is 0 when the entity's Era ID finds no era, so any
		/// positive people total then fails.
		/// </summary>
		public int EraPopulation { get { return Era != null ? Era.population : 0; } }
		public int ID;
		public readonly PlayerCityEntity Entity;

		public CityMap	Map;
		/// <summary>
		/// Unlocked territory IDs; within this class they change only through
		/// ModifyTerritoryUnlock.
		/// </summary>
		public readonly HashSet<int> territories;

		public DynamicArray<PlayerJob> playerJobs;
		public DynamicArray<PlayerJobTime> jobSchedule;

		/// <summary>
		/// Reference point subtracted from GameTime.UnixTime() in RecalculateLocalTime, which does
		/// nothing while this is zero or negative.
		/// </summary>
		public TimeSpan timestamp;

		// **********************************************
		// Constructor
		// **********************************************
		public PlayerCity( Player player )
			: this( player, new PlayerCityEntity() )
		{
		}

		public PlayerCity( Player player, PlayerCityEntity entity )
			: base( player )
		{
			this.Entity = entity;

			var sceneName = this.Entity.SceneName;

			// Territory 1 starts unlocked in every new city.
			territories = new HashSet<int>( BRARIMEX.Int32Comparer.Default ) { 1 };

			playerJobs = new DynamicArray<PlayerJob>();
			jobSchedule = new DynamicArray<PlayerJobTime>();
		}

		/// <summary>
		/// Must run before anything that reads Map, such as CanUnlockTerritory by ID. Missing map
		/// or city data is replaced by empty placeholders, so a CityMap can still be built; the
		/// city ID then comes from the placeholder, which is keyed by mapName.
		/// </summary>
		public void InitializeMaps(string mapName, MapEntity mapEntity)
		{
			CityMapEntity cityMapEntity = GameData.Cities.GetByKey2(mapName);
			
			if (mapEntity == null)
			{
				UnityLevel level = GameLevels.Default;

				// Only the default level logs the missing map entity; other maps fall back without
				// a log.
				if( level.name == mapName )
				{
					Debug.LogError( "Fail: Content chief executive manager forgot to add buildzones and territories in MapConfig for " + mapName );
				}

				mapEntity = new MapEntity
				{
					name = "fake zone",
					Territories = new List<TerritoryZoneEntity>(),
					BuildZones = new List<BuildZoneEntity>(),
					Cells = new List<CellEntity>(),
				};
			}

			if (cityMapEntity == null)
			{
				Debug.LogErrorFormat("Fail: Content chief executive manager forgot to add city {0} in CMS", mapName);
				cityMapEntity = new CityMapEntity()
				{
					Territories = new Dictionary<int, TerritoryEntity>(),
					ID = new NameKey32(mapName),
					SceneName = mapName,

				};
			}

			Map = new CityMap(this, mapEntity, cityMapEntity);

			ID = Map.cityMapEntity.ID;
		}

		/// <summary>
		/// Always false, and setting it has no effect, so every territory check below depends only
		/// on the territories set.
		/// </summary>
		public bool UnlockAllTerritories
		{
			get { return false; }
			set { /* NOP */ }
		}

		// **********************************************
		// Public methods
		// **********************************************
		public void Init( IList<PlayerBuilding> constructions )
		{
			// Expects the buildings to be in Entity already and only settles their open state.
			// Null input does nothing, and a building not in Entity is logged and skipped.
			if( constructions == null )
				return;

			for( int i = 0, count = constructions.Count; i < count; i++ )
			{
				PlayerBuilding construction = constructions[i];

				if( !Entity.ContainsBuilding( construction ) )
				{
					Debug.LogError( DOES_NOT_BELONG( construction.ID ) );
					continue;
				}

				var building = construction.GetBuilding();
				var settings = building.GetSettings();

				var satisfyByLevel = SatisfyByLevel( building );
				var closed = building.HasTag( GameTags.CLOSED );

				// A building tagged closed that the player's level does not reach loses its state.
				// Whether it opens below still depends only on IsOpen and MinFloors.
				if( !satisfyByLevel && closed )
				{
					construction.State = BuildingState.None;
				}

				// Buildings with MinFloors of 0 or less are forced open. ExecuteSetOpen skips the
				// resource bookkeeping, which is why the Update at the end recomputes all totals
				// from scratch.
				ExecuteSetOpen( construction, construction.IsOpen || ( settings.MinFloors <= 0 ) );
			}

			Update();
		}

		/// <summary>
		/// Returns 0 on success or the code of the first failed check: null, no Building entity,
		/// already in this city, then the count cap. On success the building is added (emitting
		/// BUILDING_ADDED), its effect is deposited and CONSTRUCTION_START is emitted.
		/// </summary>
		public int Build( PlayerBuilding construction )
		{
			if( construction == null )
				return Errors.ARGUMENT_NULL;

			if( !CanSubmitConstruction( construction ) )
				return INVALID_CONSTRUCTION_ERR;

			if( Entity.ContainsBuilding( construction ) )
				return ALREADY_EXIST_ERR;

			if( !CanPlaceMore( construction.Building, 1 ) )
				return CANT_PLACE_MORE_ERR;

			SubmitConstructionUnsafe( construction );
			StoreResources( CalculateEffect( construction ), true );

			PlayerBuilding.CONSTRUCTION_START.Emit( construction );

			return 0;
		}

		/// <summary>
		/// Unlike Build, skips the duplicate and count-cap checks and emits no CONSTRUCTION_START;
		/// the submit step raises only BUILDING_ADDED.
		/// </summary>
		public bool AddBuilding( PlayerBuilding construction )
		{
			if( !CanSubmitConstruction( construction ) )
				return false;

			SubmitConstructionUnsafe( construction );

			StoreResources( CalculateEffect( construction ), true );
			return true;
		}

		/// <summary>
		/// A negative max count means unlimited and zero means none allowed. Otherwise, with a max
		/// of 3 and 2 active, count 1 gives 3 &lt;= 3 and passes, while count 2 gives 4 and fails.
		/// </summary>
		public bool CanPlaceMore( BuildingEntity baseConstruction, int count = 1 )
		{
			if( baseConstruction == null )
				return false;

			if( !useConstructionMaxCount )
				return true;

			var maxCount = baseConstruction.GetMaxCount( player.Level );

			if( maxCount < 0 )
				return true;

			if( maxCount == 0 )
				return false;

			return ActiveBuildingsCount( baseConstruction.ID ) + count <= maxCount;
		}

		/// <summary>
		/// Withered buildings are not active: 5 in the city with 2 withered gives 3.
		/// </summary>
		public int ActiveBuildingsCount( int buildingID )
		{
			int totalBuildings = Entity.GetBuildingCount( buildingID );
			int available = Entity.GetWitheredBuildingCount( buildingID );

			return totalBuildings - available;
		}

		public int ActiveBuildingsWithBaseCount ( int buildingID )
		{
			int totalBuildingsWithBase = Entity.GetBuildingWithBaseCount( buildingID );	// takes into account that certain buildings have no bases
			int available = Entity.GetWitheredBuildingCount( buildingID );

			return totalBuildingsWithBase - available;
		}

		public int ActiveOpenBuildingsCount( int buildingID )
		{
			int totalBuildings = Entity.GetOpenBuilding( buildingID );
			int available = Entity.GetWitheredBuildingCount( buildingID );

			return totalBuildings - available;
		}

		/// <summary>
		/// Returns 0 on success, -1 for null and -2 if the building is not in this city. The
		/// building's current effect is withdrawn from the totals before removal. With toStorage,
		/// one unit of its BuildingEntity goes back to the inventory.
		/// </summary>
		public int Destroy( PlayerBuilding building, bool toStorage = false )
		{
			if( building == null )
				return -1;

			if( !Entity.ContainsBuilding( building ) )
				return -2;

			StoreResources( CalculateEffect( building ), false );

			if( !Entity.RemoveBuilding( building ) )
				return -3;

			if( toStorage )
			{
				player.Inventory.Deposit( building.Building, 1 );
			}

			BUILDING_REMOVED.Emit( this, building );

			return 0;
		}

		/// <summary>
		/// Drops all buildings and roads; Update then leaves only the fixed starting production in
		/// the totals.
		/// </summary>
		public void Clear()
		{
			Entity.ClearBuildigns();
			Entity.ClearRoads();

			Update();
		}

		/// <summary>
		/// Stores only the change in effect between before and after the flip. A Living building
		/// with 10 residents, MinFloors 3, Floors 5 and a base yields 10 people closed and 12 open,
		/// so 2 is deposited. Throws for null or for a building of another city. With force, the
		/// update and the event run even when the value is unchanged.
		/// </summary>
		public void SetOpen( PlayerBuilding construction, bool value, bool force = false )
		{
			if( construction == null )
				throw new ArgumentNullException( "construction" );

			if( !Entity.ContainsBuilding( construction ) )
				throw new InvalidOperationException( DOES_NOT_BELONG( construction.ID ) );

			if( ( construction.IsOpen == value ) && !force )
				return;

			var building = construction.GetBuilding();
			var baseEffect = CalculateBaseEffect( building );

			var prevEffect = CalculateEffect( construction, baseEffect );

			construction.IsOpen = value;

			if( construction.IsOpen && construction.ContractMaxLevel < 1 )
			{
				construction.ContractMaxLevel = 1;
			}

			var effect = CalculateEffect( construction, baseEffect );
			var delta = effect - prevEffect;

			StoreResources( delta, true );

			PlayerBuilding.OPEN_STATE_UPDATE.Emit( construction );
		}

		/// <summary>
		/// Same delta bookkeeping as SetOpen, for the base flag. It only moves the totals while the
		/// building is closed, because CalculateEffect gives an open building the same effect
		/// either way.
		/// </summary>
		public void SetHasBase( PlayerBuilding construction, bool value, bool force = false )
		{
			if( construction == null )
				throw new ArgumentNullException( "construction" );

			if( !Entity.ContainsBuilding( construction ) )
				throw new InvalidOperationException( DOES_NOT_BELONG( construction.ID ) );

			if( ( construction.HasBase == value ) && !force )
				return;

			var building = construction.GetBuilding();
			var baseEffect = CalculateBaseEffect( building );
			var prevEffect = CalculateEffect( construction, baseEffect );

			construction.HasBase = value;

			var effect = CalculateEffect( construction, baseEffect );
			var delta = effect - prevEffect;

			StoreResources( delta, true );

			PlayerBuilding.HAS_BASE_STATE_UPDATE.Emit( construction );
		}

		/// <summary>
		/// Finishes a construction that has neither base nor open state, and returns false for any
		/// other building. The base is set first, so the two stored deltas go from the negated
		/// effect to the base effect, then from base to open.
		/// </summary>
		public bool OpenBaseConstruction( PlayerBuilding building )
		{
			if( building == null )
				throw new ArgumentNullException( "building" );

			if( !Entity.ContainsBuilding( building ) )
				throw new InvalidOperationException( DOES_NOT_BELONG( building.ID ) );

			if( building.HasBase )
			{
				// If the building is already with base, valdez!
				return false;
			}

			if( building.IsOpen )
			{
				// If the building is open, valdez!
				return false;
			}
				
			SetHasBase( building, true );
			SetOpen( building, true );

			PlayerBuilding.CONSTRUCTION_DONE.Emit( building );

			return true;
		}

		/// <summary>
		/// Rebuilds the resource totals. It then raises the player's construction and contract ID
		/// counters to the highest IDs already in use when they lag behind.
		/// </summary>
		public void Update()
		{
			UpdateResources();

			if( player != null )
			{
				var constructionID = Entity.GetBuildingMaxID();
				if( player.ConstructionUID.Last < constructionID )
					player.ConstructionUID.Reset( constructionID );

				var gameContractID = player.Commerce.GetMaxGameContractID();
				if( player.GameContractUID.Last < gameContractID )
					player.GameContractUID.Reset( gameContractID );
			}
		}

		public float LocalTime
		{
			get { return localTime; }
			set
			{
				// A value for which HasValue() is false is ignored, and the previous time is kept.
				if( value.HasValue() )
				{
					localTime = value;
				}
			}
		}

		public float VisitLocalTime
		{
			get { return visitLocalTime; }
			set
			{
				if( value.HasValue() )
				{
					visitLocalTime = value;
				}
			}
		}

		public TimeOfDay LocalTimeOfDay
		{
			get { return GetTimeOfDay( LocalTime ); }
		}

		/// <summary>
		/// Night covers hours from 23 up to 24 and those below 5: 23.5 and 4.9 are Night, while 5.0
		/// and 22.9 are Day.
		/// </summary>
		public TimeOfDay GetTimeOfDay( float now )
		{
			if( now >= NightTimeFrom ) { return TimeOfDay.Night; }
			if( now < NightTimeTo ) { return TimeOfDay.Night; }

			return TimeOfDay.Day;
		}

		/// <summary>
		/// Jumps the clock to the start of the requested period: hour 5 for Day, 23 for Night.
		/// Returns false when the clock is already in that period unless forced, and for any other
		/// TimeOfDay value.
		/// </summary>
		public bool SwitchTimeOfDay( TimeOfDay value, bool force = false )
		{
			var current = LocalTimeOfDay;

			if( !force && ( value == current ) )
				return false;

			switch( value )
			{
				case TimeOfDay.Day:
				case TimeOfDay.Night:
					LocalTime = GetLocalTimeFor( value );
					return true;

				default:
					return false;
			}
		}

		public float GetLocalTimeFor( TimeOfDay value )
		{
			return ( value == TimeOfDay.Day ) ? NightTimeTo : NightTimeFrom;
		}

		/// <summary>
		/// Hours until the requested period starts, wrapping past midnight. From 10 to Night gives
		/// 23 - 10 = 13; from 23.5 to Day gives 24 - 23.5 + 5 = 5.5. Returns 0 if the clock is
		/// already in that period.
		/// </summary>
		public float GetLocalTimeTo( TimeOfDay value )
		{
			var current = LocalTimeOfDay;

			if( current == value )
				return 0.0f;

			var hour = GetLocalTimeFor( value );
			var deltaHour = ( LocalTime > hour ) ? ( 24.0f - LocalTime + hour ) : ( hour - LocalTime );

			return deltaHour;
		}

		/// <summary>
		/// Advances game time from VisitLocalTime by the real hours since timestamp divided by
		/// timeSpeed, wrapped to 24. With the default 0.01, 3 real minutes (0.05 h) are 5 game
		/// hours, so a visit time of 20 becomes 25 % 24 = 1.
		/// </summary>
		public void RecalculateLocalTime( float timeSpeed = 0.01f )
		{
			if( timeSpeed.Equals( 0f ) )
				return;

			if( timestamp.TotalSeconds <= 0 )
				return;

			var span = GameTime.UnixTime() - timestamp;

			var hourDelta = ( float ) span.TotalHours;

			LocalTime = ( VisitLocalTime + ( hourDelta / ( timeSpeed ) ) ) % 24.0f;
		}

		// **********************************************
		// Produce/require
		// **********************************************
		public int People { get { return produce.people - require.people; } }
		public int Electricity { get { return produce.electricity - require.electricity; } }
		public int Ecology { get { return produce.ecology - require.ecology; } }

		/// <summary>
		/// Built fresh on each read from the current totals; a negative field means require exceeds
		/// produce for that resource.
		/// </summary>
		public CityResources Free { get { return new CityResources
		{
			people = produce.people - require.people,
			ecology = produce.ecology - require.ecology,
			electricity = produce.electricity - require.electricity,
		}; } }

		/// <summary>
		/// Setting either total also raises Free, since Free is derived from both.
		/// </summary>
		public CityResources Produce
		{
			get { return produce; }
			set
			{
				if( SetProperty( ref produce, value, ProduceProperty ) )
					OnPropertyChanged( FreeProperty );
			}
		}

		public CityResources Require
		{
			get { return require; }
			set
			{
				if( SetProperty( ref require, value, RequireProperty ) )
					OnPropertyChanged( FreeProperty );
			}
		}

		public CameraControl.Preset Camera { get; set; }
	
		public int Population { get; set; }

		/// <summary>
		/// Raises Free at most once even when both totals change, so Free watchers get a single
		/// notification.
		/// </summary>
		public void SetResources( CityResources production, CityResources requirement )
		{
			var changes = 0;

			if( SetProperty( ref produce, production, ProduceProperty ) )
			{
				++changes;
			}

			if( SetProperty( ref require, requirement, RequireProperty ) )
			{
				++changes;
			}

			if( changes > 0 )
			{
				OnPropertyChanged( FreeProperty );
			}
		}

		/// <summary>
		/// An empty delta does nothing. A deposit adds delta.Positive to produce and subtracts
		/// delta.Negative from require; a withdrawal does the reverse, so withdrawing a deposited
		/// delta restores both totals.
		/// </summary>
		public void StoreResources( CityResources delta, bool deposit )
		{
			if( delta.IsEmpty )
				return;

			if( deposit )
			{
				SetResources( produce + delta.Positive, require - delta.Negative );
			}
			else
			{
				SetResources( produce - delta.Positive, require + delta.Negative );
			}
		}

		/// <summary>
		/// Starts from fixed base production and zero requirement, adds every building's current
		/// effect, then sets both totals at once. Init, Update and Clear rely on this to resync the
		/// totals the delta methods keep.
		/// </summary>
		public void UpdateResources()
		{
			CityResources requirement = default( CityResources );
			CityResources production = new CityResources()
			{
				people = 37,
				ecology = 48,
				electricity = 20,
			};

			foreach( var construction in Entity.buildings.Values )
			{
				CityResources.Accumulate( CalculateEffect( construction ), ref production, ref requirement );
			}

			SetResources( production, requirement );
		}

		/// <summary>
		/// Refuses only a resource the building consumes, that is one with a negative base effect,
		/// that would push Free below zero. With 3 free electricity, a building needing 5 gives -2
		/// and is refused; produced resources never block.
		/// </summary>
		public bool CanSupply( BuildingEntity building )
		{
			var baseEffect = CalculateBaseEffect( building );
			var f = Free + CalculateBaseEffect( building );

			if( ( baseEffect.people < 0 ) && ( f.people < 0 ) )
				return false;

			if( ( baseEffect.ecology < 0 ) && ( f.ecology < 0 ) )
				return false;

			if( ( baseEffect.electricity < 0 ) && ( f.electricity < 0 ) )
				return false;

			return true;
		}

		/// <summary>
		/// Checks only the resource flags set in resourceType, then the era population cap; None
		/// passes with no check.
		/// </summary>
		public bool CanSupply( BuildingEntity building, CityResourceType resourceType )
		{
			if( resourceType == CityResourceType.None )
				return true;

			var baseEffect = CalculateBaseEffect( building );
			var f = Free + baseEffect;

			if( ( resourceType & CityResourceType.People ) == CityResourceType.People )
			{
				if( ( baseEffect.people < 0 ) && ( f.people < 0 ) )
					return false;
			}

			if( ( resourceType & CityResourceType.Electricity ) == CityResourceType.Electricity )
			{
				if( ( baseEffect.electricity < 0 ) && ( f.electricity < 0 ) )
					return false;
			}

			if( ( resourceType & CityResourceType.Ecology ) == CityResourceType.Ecology )
			{
				if( ( baseEffect.ecology < 0 ) && ( f.ecology < 0 ) )
					return false;
			}

			if( !FitInEra( baseEffect, resourceType ) )
				return false;

			return true;
		}

		/// <summary>
		/// Indicates if the the base effect is suitable for the current era of the city
		/// </summary>
		/// <returns><c>true</c> if suitable; otherwise, <c>false</c>.</returns>
		/// <param name="resource">Base effect.</param>
		/// <param name="resourceType">Resource types to check.</param>
		public bool FitInEra( CityResources resource, CityResourceType resourceType )
		{
			// Only people is checked: production plus the candidate effect must not exceed
			// EraPopulation. For example, 90 produced plus 15 against a cap of 100 fails.
			var totalResources = produce + resource;

			if ( ( resourceType & CityResourceType.People )  == CityResourceType.People )
			{
				if ( totalResources.people > EraPopulation ) 
					return false;
			}

			return true;
		}

		public bool SatisfyByLevel( BuildingEntity construction )
		{
			// A null player counts as not reaching the level.
			if( player == null )
				return false;

			return ( player.Level >= construction.Level );
		}
		/// <summary>
		/// Applies the building's current state to the base effect of its BuildingEntity.
		/// </summary>
		public CityResources CalculateEffect( PlayerBuilding playerBuilding )
		{
			return CalculateEffect( playerBuilding, CalculateBaseEffect( playerBuilding.GetBuilding() ) );
		}

		/// <summary>
		/// An open building gets the full base effect, and a Living one adds one person per floor
		/// above MinFloors. A closed building with a base also gets the base effect; one without a
		/// base gets baseEffect.Negative. Returns baseEffect unchanged when the building or its
		/// settings are missing.
		/// </summary>
		public CityResources CalculateEffect( PlayerBuilding playerBuilding, CityResources baseEffect )
		{
			if( playerBuilding == null )
				throw new ArgumentNullException( "playerBuilding" );

			var building = playerBuilding.GetBuilding();
			var settings = building.GetSettings();

			if( ( settings == null ) || ( building == null ) )
				return baseEffect;

			var category = building.Category;

			if( playerBuilding.IsOpen )
			{
				switch( category )
				{
					case BuildingClass.Living:
						var floorDiff = ( playerBuilding.Floors - settings.MinFloors );
						var factor = 1;

						baseEffect.people += floorDiff * factor;
						break;

					default:
						break;
				}

				return baseEffect;
			}

			if( playerBuilding.HasBase )
				return baseEffect;

			return baseEffect.Negative;
		}

		/// <summary>
		/// Ecology and electricity come straight from settings. People comes from Residents for
		/// Living buildings and from People for every other category. Missing settings give the
		/// default value.
		/// </summary>
		public CityResources CalculateBaseEffect( BuildingEntity building )
		{
			var settings = building.GetSettings();

			if( ( building == null ) || ( settings == null ) )
				return default( CityResources );

			var category = building.Category;
			var result = new CityResources
			{
				ecology = settings.Ecology,
				electricity = settings.Electricity,
			};

			switch( category )
			{
				case BuildingClass.Living:
					result.people = settings.Residents;
					break;

				case BuildingClass.Business:
				case BuildingClass.Factory:
				case BuildingClass.Material:
					result.people = settings.People;
					break;

				default:
					result.people = settings.People;
					break;
			}

			return result;
		}

		// **********************************************
		// Auxiliar methods
		// **********************************************
		protected void ExecuteSetOpen( PlayerBuilding construction, bool value )
		{
			// Sets the flag without touching the resource totals, so callers must resync them, as
			// Init does through Update. Opening also recalculates floors, which feed the Living
			// bonus in CalculateEffect.
			construction.IsOpen = value;
			if (construction.IsOpen)
			{
				construction.RecalculateFloors();
			}
		}

		/// <summary>
		/// Requires only a non-null building with a BuildingEntity; ownership and the count cap are
		/// checked separately by Build.
		/// </summary>
		protected bool CanSubmitConstruction( PlayerBuilding construction )
		{
			if( construction == null )
				return false;

			var baseBuilding = construction.Building;

			if( baseBuilding == null )
				return false;

			return true;
		}

		/// <summary>
		/// Performs no checks, so callers validate first. City is set before BUILDING_ADDED, so
		/// listeners see the back-reference.
		/// </summary>
		protected void SubmitConstructionUnsafe( PlayerBuilding construction )
		{
			Entity.AddBuilding( construction );

			construction.City = this;

			BUILDING_ADDED.Emit( this, construction );
		}

		protected static string ALREADY_EXISTS( int baseID )
		{
			return "Player building with ID: " + baseID + " already exist in city!";
		}

		protected static string DOES_NOT_BELONG( int baseID )
		{
			return "Player building with ID: " + baseID + " doesn't belong to this city!";
		}

		public bool IsTerritoryUnlocked( int territoryID )
		{
			return UnlockAllTerritories || territories.Contains( territoryID );
		}

		/// <summary>
		/// Because UnlockAllTerritories is false, each overload reduces to a lookup in territories;
		/// a null map territory or territory entity counts as locked.
		/// </summary>
		public bool IsTerritoryUnlocked( MapTerritory territory )
		{
			return UnlockAllTerritories || ( territory != null && IsTerritoryUnlocked( territory.TerritoryEntity ) );
		}

		public bool IsTerritoryUnlocked( TerritoryEntity territory )
		{
			return UnlockAllTerritories || ( territory != null && IsTerritoryUnlocked( territory.entityID ) );
		}

		/// <summary>
		/// An already unlocked territory fails. Without force, the territory conditions must hold
		/// and territory.CanWithdraw must be non-negative. With force, conditions are skipped, and
		/// only a positive coin price the player can pay lets it pass.
		/// </summary>
		public bool CanUnlockTerritory( TerritoryEntity territory, bool force = false )
		{
			if( territory == null )
				return false;

			if( IsTerritoryUnlocked( territory.entityID ) )
				return false;

			if( !force && !territory.conditions.SatisfyAll( Player ) )
				return false;

			if( force )
			{
				if( territory.coinsPrice <= 0 )
					return false;

				return player.CanWithdraw( territory.coinsPrice, CurrencyType.Coins );
			}

			return territory.CanWithdraw( Player ) >= 0;
		}

		/// <summary>
		/// Same as the unforced path, except that doesNotHave is passed on to
		/// territory.CanWithdraw.
		/// </summary>
		public bool CanUnlockTerritory( TerritoryEntity territory, DynamicArray<GameEntityCount> doesNotHave )
		{
			
			if( territory == null )
				return false;

			if( IsTerritoryUnlocked( territory.entityID ) )
				return false;

			if( !territory.conditions.SatisfyAll( Player ) )
				return false;

			return territory.CanWithdraw( Player, doesNotHave ) >= 0;
		}

		/// <summary>
		/// Needs the Map set by InitializeMaps.
		/// </summary>
		public bool CanUnlockTerritory( int territoryID)
		{
			return CanUnlockTerritory( Map.GetTerritory( territoryID ).TerritoryEntity );
		}

		/// <summary>
		/// Returns -11 when the territory cannot be unlocked, the player's negative CanWithdraw
		/// result if the price cannot be paid, and 0 otherwise. Payment is withdrawn before the ID
		/// is added; then TERRITORY_UNLOCK is emitted, followed by one price-item event per price
		/// entry.
		/// </summary>
		public int UnlockTerritory( TerritoryEntity territory)
		{
			if ( !CanUnlockTerritory( territory, false ) )
				return -11;
			
			using ( var price = DynamicArray<GameEntityCount>.Get() )
			{
				territory.GetPrice(price);
				var canWithdraw = this.player.CanWithdraw(price);

				if ( canWithdraw < 0 )
				{
					return canWithdraw;
				}

				GameService.ActivePlayerService.Withdraw(price);
				ModifyTerritoryUnlock( territory.entityID, true );

				var unlock = new TerritoryUnlock(territory, false); 

				TERRITORY_UNLOCK.Emit( unlock );

				for ( var j = 0; j < price.size; ++j )
				{
					TERRITORY_UNLOCK_PRICE_ITEM.Emit( unlock, price.array[j] );
				}
			}
			return 0;

		}

		/// <summary>
		/// Returns -11 when the territory cannot be unlocked by coins and -12 when the coin price
		/// cannot be withdrawn. On success it emits the unlock event and a single price-item event
		/// for the coins.
		/// </summary>
		public int UnlockTerritoryByCoins( TerritoryEntity territory )
		{
			if( !CanUnlockTerritory( territory, force: true ) )
				return -11;

			var price = new GameEntityCount(GameEntity.Coins, territory.coinsPrice);
			var wasUnlocked = this.player.CanWithdraw( price );

			if ( !wasUnlocked ) 
				return -12;
			
			GameService.ActivePlayerService.Withdraw(price);
			ModifyTerritoryUnlock( territory.entityID, true );

			var unlock = new TerritoryUnlock( territory, false );

			TERRITORY_UNLOCK.Emit( unlock );
			TERRITORY_UNLOCK_PRICE_ITEM.Emit( unlock, price );

			return 0;
		}

		/// <summary>
		/// Skips every check and payment; the emitted unlock is marked free.
		/// </summary>
		public int UnlockTerritoryNoPay( TerritoryEntity territory )
		{
			ModifyTerritoryUnlock( territory.entityID, true );
			TERRITORY_UNLOCK.Emit( new TerritoryUnlock( territory, true ) );

			return 0;
		}

		/// <summary>
		/// On failure, territoryID holds the first required territory still locked: requiring [2,
		/// 5] with {1, 2} unlocked returns false and 5. On success or null input it is -1.
		/// </summary>
		public bool SatisfiesTerritory( BuildingEntity baseConstruction, out int territoryID )
		{
			territoryID = -1;
			if( baseConstruction == null )
				return false;

			if( UnlockAllTerritories )
				return true;

			var territoryIDs = baseConstruction.RequireTerritories;
			for( int i = 0, count = territoryIDs.Count; i < count; ++i )
			{
				territoryID = territoryIDs[i];

				if( territories.Contains( territoryID ) )
					continue;

				return false;
			}

			territoryID = -1;

			return true;
		}

		/// <summary>
		/// Returns the set's Add or Remove result, so false means the territory was already
		/// unlocked, or already locked.
		/// </summary>
		protected bool ModifyTerritoryUnlock( int territoryID, bool unlock )
		{
			if( unlock )
				return territories.Add( territoryID );

			return territories.Remove( territoryID );
		}

		// **********************************************
		// Conversions
		// **********************************************
		public static implicit operator GameEntity( PlayerCity entity )
		{
			// A null city converts to city 0.
			return GameEntity.City( entity != null ? entity.ID : 0 );
		}

	}

	/// <summary>
	/// Payload of TERRITORY_UNLOCK; free is true only when the unlock came through
	/// UnlockTerritoryNoPay.
	/// </summary>
	public struct TerritoryUnlock
	{
		public TerritoryEntity entity;
		public bool free;

		public TerritoryUnlock( TerritoryEntity entity, bool free )
		{
			this.entity = entity;
			this.free = free;
		}
	}

	/// <summary>
	/// Shortcuts that watch Produce, Require or the derived Free by property name, passing action
	/// and auto on to WatchProperty.
	/// </summary>
	public static class PlayerCityEntityExtensions
	{
		public static PropertyWatch Free( this PlayerCity o, System.ComponentModel.PropertyChangedEventHandler action, bool auto = false )
		{
			return o.WatchProperty( PlayerCity.FreeProperty, action, auto );
		}

		public static PropertyWatch Produce( this PlayerCity o, System.ComponentModel.PropertyChangedEventHandler action, bool auto = false )
		{
			return o.WatchProperty( PlayerCity.ProduceProperty, action, auto );
		}

		public static PropertyWatch Require( this PlayerCity o, System.ComponentModel.PropertyChangedEventHandler action, bool auto = false )
		{
			return o.WatchProperty( PlayerCity.RequireProperty, action, auto );
		}
	}
} // namespace Moana.Game
