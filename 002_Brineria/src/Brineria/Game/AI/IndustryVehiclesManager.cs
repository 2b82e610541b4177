/*
 * Keeps parked vehicles at factory buildings in step with each factory's contract state. When
 * buildings gain waypoints, it subscribes to each one's player entity, and once that entity is a
 * factory it watches the maximum contract level, road access, position, rotation and the active
 * contract. On those changes it clears, respawns, launches or returns cars. Parked cars live in
 * per-building slot lists that line up by index with the building's vehicle spawn waypoints.
 * Launched cars are also tracked separately, so they can be destroyed and their slots freed when
 * the contract ends.
 */
using Behave.Runtime;
using CityBuilder;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.AI {

  public class IndustryVehiclesManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake and also bound in the service locator, so callers can reach the same instance
    /// either way.
    /// </summary>
    public static IndustryVehiclesManager Mono => mono;
    protected static IndustryVehiclesManager mono;

    IBuildingManager buildman;
    SceneRoadBuilder roadman;
    WaypointManager waypointman;
    Spawner spawner;

    /// <summary>
    /// Per-building slot lists: index i holds the car parked at spawn waypoint i, and null marks a
    /// free slot. Entries are nulled in place rather than removed, so slot indices stay aligned
    /// with waypoints.
    /// </summary>
    Dictionary<IPlacingBuilding, IList<GameObject>> industryCars = new Dictionary<IPlacingBuilding, IList<GameObject>>();
    /// <summary>
    /// Cars from a building's slots that have been sent out by LaunchCars; ReturnCars uses this
    /// list to find and free their slots.
    /// </summary>
    Dictionary<IPlacingBuilding, List<GameObject>> launchedCars = new Dictionary<IPlacingBuilding, List<GameObject>>();

    #region Unity

    void Awake() {
      mono = this;
      Services.Bind<IndustryVehiclesManager>().ToConstant(this);
    }

    /// <summary>
    /// Service lookups happen here rather than in Awake so that other services have had their own
    /// Awake calls first.
    /// </summary>
    void Start() {
      buildman = Services.Get<IBuildingManager>();
      roadman = Services.Get<SceneRoadBuilder>();
      spawner = Spawner.Mono;
      waypointman = Services.Get<WaypointManager>();
      waypointman.waypointsNotifyCollection.OnCollectionChanged += waypointsNotifyCollection_OnCollectionChanged;
    }

    #endregion

    /// <summary>
    /// Reacts only to added waypoint sets; removals carry no NewItems and are ignored. Cleanup
    /// happens through each building's Disposing event instead.
    /// </summary>
    void waypointsNotifyCollection_OnCollectionChanged(object o, NotifyCollectionChangedEventArgs e) {

      if (e.NewItems == null)
        return;

      foreach (BuildingWaypoints b in e.NewItems) {

        var building = b.Building;

        // These handles are filled in later inside the player-entity callback and are captured by
        // the Disposing handler below. Any still null when the building is disposed are skipped.
        IDisposable onUpgrade = null;
        IDisposable posWatch = null;
        IDisposable rotWatch = null;
        IDisposable contractDispose = null;
        IDisposable roadWatch = null;

        var playerEntityWatch = building.PlayerBuildingEntity(delegate (object o2, PropertyChangedEventArgs e2) {

          var placingBuilding = o2 as IPlacingBuilding;

          if (placingBuilding == null)
            return;

          var p31 = placingBuilding.PlayerBuildingEntity;

          if (p31 == null)
            return;

          // Only factories get industry cars, and only if their waypoints are registered.
          if (p31.Building.Category != BuildingClass.Factory)
            return;

          if (!waypointman.buildingWaypoints.ContainsKey(placingBuilding))
            return;

          onUpgrade = p31.ContractMaxLevel(delegate (object s, PropertyChangedEventArgs a) {

            var p = s as PlayerBuilding;

            if (p == null)
              return;

            // Any change to the maximum contract level drops the existing cars first. That way a
            // lower level does not leave extra cars parked.
            ClearCars(placingBuilding);

            if (p.IsOpen == true && !p.IsUnderConstruction())
              SpawnIndustryCars(placingBuilding);

          }, true);

          roadWatch = placingBuilding.NearRoad(delegate (object s, PropertyChangedEventArgs a) {

            RespawnIndustryCars(placingBuilding);
          }, false);

          posWatch = placingBuilding.PlacementPivotPoint(delegate (object s, PropertyChangedEventArgs a) {

            RespawnIndustryCars(placingBuilding);
          }, false);

          rotWatch = placingBuilding.PlacableRotation(delegate (object s, PropertyChangedEventArgs a) {

            RespawnIndustryCars(placingBuilding);

          }, false);

          contractDispose = placingBuilding.PlayerBuildingEntity.Contract(delegate (object s, PropertyChangedEventArgs a) {

            var p = s as PlayerBuilding;

            if (p == null)
              return;

            // Closed or unfinished buildings have no cars. An active contract sends parked cars
            // out. No contract brings launched cars back and refills the free slots.
            if (p.IsOpen == false || p.IsUnderConstruction()) {

              ClearCars(placingBuilding);
            } else if (p.Contract != null) {

              LaunchCars(placingBuilding);

            } else {

              ReturnCars(placingBuilding);
              SpawnIndustryCars(placingBuilding);

            }
          }, false);

        }, true);

        // Only a real dispose (disposing == true) tears down every subscription and destroys the
        // building's parked cars.
        building.Disposing += delegate (INotifyDispose source, bool disposing) {

          if (disposing == false)
            return;

          if (onUpgrade != null)
            onUpgrade.Dispose();

          if (posWatch != null)
            posWatch.Dispose();

          if (rotWatch != null)
            rotWatch.Dispose();

          if (contractDispose != null)
            contractDispose.Dispose();

          if (playerEntityWatch != null)
            playerEntityWatch.Dispose();

          if (roadWatch != null)
            roadWatch.Dispose();

          ClearCars(building);
        };
      }
    }

    /// <summary>
    /// While the building is being moved in edit mode, respawning is skipped, so repeated position
    /// or rotation updates do not rebuild cars each frame.
    /// </summary>
    private void RespawnIndustryCars(IPlacingBuilding buiding) {

      PlacingWrapper wrapper = buiding.PlacingWrapper;
      if (wrapper != null && wrapper.placingBuilding != null && wrapper.placingBuilding.Editing) {
        return;
      }

      ClearCars(buiding);
      SpawnIndustryCars(buiding);

    }

    public void SpawnIndustryCars(IPlacingBuilding building) {

      if (!waypointman.buildingWaypoints.ContainsKey(building))
        return;

      // The number of cars to park equals the contract max level; each new car fades in from 0 to
      // 1 alpha over 0.3 seconds.
      int level = building.PlayerBuildingEntity.ContractMaxLevel;

      List<GameObject> cars = SpawnCars(building, level);
      
      for (int i = 0; i < cars.Count; ++i) {

        GameObject car = cars[i];

        if (car == null)
          continue;

        AlphaComponent.Fade(car, 0f, 1f, 0.3f);
      }
    }

    /// <summary>
    /// Fills free slots in index order until the count of occupied slots reaches count, and returns
    /// only the newly created cars. For example, with 4 spawn waypoints, empty slots and count 2,
    /// cars go into slots 0 and 1.
    /// </summary>
    public List<GameObject> SpawnCars(IPlacingBuilding building, int count) {

      List<GameObject> retVal = new List<GameObject>();

      var uibuildingcontrol = building.BuildingIconManager;

      // New cars are parented under the building's icon manager object when it exists.
      Transform parentTransform = uibuildingcontrol != null && uibuildingcontrol.gameObject != null ? uibuildingcontrol.gameObject.transform : null;
      
      if (!waypointman.buildingWaypoints.ContainsKey(building))
        return retVal;

      var waypoints = waypointman.buildingWaypoints[building].GetWaypoints(WaypointsLayerCode.Vehicle, WaypointType.Spawn);

      if (waypoints.Count <= 0)
        return retVal; 

      // Slot lists hold at least 3 entries even when there are fewer spawn waypoints. With 2
      // waypoints, slot 2 gets no car because the check below drops any slot index past the
      // waypoint list.
      int maxPossibleCars = BRARIMEXMath.Max(3, waypoints.Count);

      if (!industryCars.ContainsKey(building))
        industryCars.Add(building, new List<GameObject>(maxPossibleCars));

      IList<GameObject> slots = industryCars[building];

      while (slots.Count < maxPossibleCars)
        slots.Add(null);

      List<int> emptySlots = new List<int>();
      for (int i = 0; i < slots.Count; ++i) {
        if (slots[i] == null)
          emptySlots.Add(i);
      }

      if (emptySlots.Count == 0)
        return retVal;

      // This counts occupied slots, not free ones; the loop compares it against the requested
      // count.
      int currentAvailableSlots = slots.Count - emptySlots.Count;

      while (currentAvailableSlots < count && emptySlots.Count > 0) {

        int emptySlotIndex = emptySlots[0];

        if (waypoints.Count <= emptySlotIndex) {
          emptySlots.Remove(emptySlotIndex);
          continue;
        }

        Waypoint wp = waypoints[emptySlotIndex];

        // A building with no specific vehicle category (id 0 or less) falls back to the category
        // looked up by the name "Random".
        int vCategoryId = GameData.GetBuildingSpawnVehicleCategory(building.BuildingEntity.Name);
        if (vCategoryId <= 0) {
          vCategoryId = GameData.GetVehicleCategoryByName("Random");
        }
        var car = spawner.InstantiateVehicle(vCategoryId);
        if (car) {
          car.transform.position = wp.position;
          car.transform.rotation = wp.rotation;
          if (parentTransform != null) {
            car.transform.parent = parentTransform;
          }
        }

        // The car is stored and counted even if instantiation returned nothing, so that slot is
        // used up for this call.
        retVal.Add(car);

        slots[emptySlotIndex] = car;

        ++currentAvailableSlots;
        emptySlots.Remove(emptySlotIndex);
      }

      return retVal;
    }

    /// <summary>
    /// Destroys every parked car and nulls its slot, keeping the list length. The launched list is
    /// only emptied here, since its cars are the same objects held in the slots.
    /// </summary>
    public void ClearCars(IPlacingBuilding building) {

      if (industryCars.ContainsKey(building)) {

        var cars = industryCars[building];

        for(int i = 0; i < cars.Count; ++i) {

          var car = cars[i];

          if (car != null) {
            car.Destroy(false);
            cars[i] = null;
          }

        }
      }

      if (launchedCars.ContainsKey(building))
        launchedCars[building].Clear();
    }

    public void LaunchCars(IPlacingBuilding building) {
      Debug.LogError("LAUNCHING CARS HAS NOT BEEN REIMPLEMENTED");

      IList<GameObject> cars;

      if (!industryCars.TryGetValue(building, out cars))
        return;

      List<GameObject> launched;
      if (!launchedCars.TryGetValue(building, out launched)) {

        launched = new List<GameObject>();
        launchedCars.Add(building, launched);
      }

      NpcManager npcman = Services.Get<NpcManager>();

      // At most Contract.Level cars are launched. Once the counter reaches it, the remaining
      // iterations are skipped.
      int ct = building.PlayerBuildingEntity.Contract.Level;

      int launchCarsLoopCounter = 0;

      for (int i = 0; i < cars.Count; ++i) {

        var car = cars[i];

        if (launchCarsLoopCounter >= ct || car == null)
          continue;

        List<Waypoint> route = RouteToRoad(building, car);

        if (route.Count <= 0)
          continue;

        // A driver must be a professional who is not busy and is assigned to this same player
        // building. Without one, the car stays parked.
        var andPredicate = new GroupAndPredicate<RuntimeProfessional>();
        andPredicate.Add((RuntimeProfessional x) => { return x.model.OccupationStatus != OccupationStatus.Busy; });
        andPredicate.Add((RuntimeProfessional x) => { return x.model.AssignedPlayerBuilding == building.PlayerBuildingEntity; });
        
        var worker = npcman.GetProfessional(andPredicate);

        if (worker == null) {
          Debug.LogError("Could not find free driver for industry: " + building.Name);
          continue;
        }

        VehicleViewMecanim vehicleView = car.GetComponent<VehicleViewMecanim>();

        // Spawn the silent view if the NPC does not have one already.
        if (!worker.HasView) {
          worker.TrySilentSpawnView();
        }

        vehicleView.AttachDriver(worker.peopleView);

        AlphaComponent.Fade(worker.GameObject, 0f, 1f, 0.3f);
        // Marking the worker busy keeps the next loop iteration from picking the same driver.
        worker.model.OccupationStatus = OccupationStatus.Busy;

        VehicleEngine engine = car.GetComponent<VehicleEngine>();
        // When the car reaches the end of its route, the callback switches it to wandering.
        engine.SetPath(route, null, (Waypoint b) => { car.GetComponent<VehicleAI>().StartWander(); });

        launched.Add(car);
        launchCarsLoopCounter++;
      }

      // The engine sound plays once per call, and only if at least one car actually left.
      if (launchCarsLoopCounter > 0) {
        Services.Get<SoundManager>().PlaySound("car_engine_start");
      }
    }

    /// <summary>
    /// Removes the launched cars and frees their industry parking spots
    /// </summary>
    public void ReturnCars(IPlacingBuilding building) {

      List<GameObject> launched;

      if (!launchedCars.TryGetValue(building, out launched))
        return;

      IList<GameObject> cars;

      if (!industryCars.TryGetValue(building, out cars))
        return;

      foreach (var car in launched) {

        // Cars already destroyed elsewhere compare false in Unity and are skipped.
        if (!car)
          continue;

        for (int i = 0; i < cars.Count; ++i) {

          var iCar = cars[i];

          if (iCar == car)
            cars[i] = null;
        }

        var vehicleView = car.GetComponent<VehicleViewMecanim>();

        if (vehicleView) {
          vehicleView.DetachDriver();
        }

        car.Destroy(false);
      }
    }

    private List<Waypoint> RouteToRoad(IPlacingBuilding b, GameObject car) {

      // The route is a single waypoint half a grid cell ahead of where the car faces, tied to this
      // building's waypoint set.
      Vector3 pos = car.transform.position + car.transform.forward * (GridManager.CellSize * 0.5f);
      Waypoint r = new Waypoint(waypointman.GetBuildingWaypoints(b), pos, new Quaternion());
      var retVal = new List<Waypoint>() { r };

      return retVal;
    }

    /// <summary>
    /// Exposes the live slot list itself, so changes made by a caller affect this manager's
    /// tracking.
    /// </summary>
    public IList<GameObject> GetBuildingCarSlots(IPlacingBuilding placing) {
      return industryCars.TryGet(placing);
    }

  }
}
