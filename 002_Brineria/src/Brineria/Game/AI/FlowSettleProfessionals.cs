/*
 * Drives a scripted scene in which a newly hired professional arrives by taxi at a building and
 * walks inside. DoInitialize runs three initializers that gather the taxi route waypoints, spawn
 * the taxi with its driver, and spawn the professional. Each initializer records problems through
 * Fail, and the resulting promise checks Failed afterwards. ExecuteFlow then seats the
 * professional, drives the taxi to the "taxipath_stop" waypoint, and sends the professional to the
 * main entrance. The taxi then leaves along the rest of the route, while DespawnTaxi and ResetSun
 * run detached to remove the taxi and move the day clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using Brineria.Collections;
using Brineria.Game.UI.uGUI.Windows;
using UnityEngine;
using MonobehaviorExtensions;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;

namespace Brineria.Game.AI
{
  public class FlowSettleProfessionals : FlowFocusObject
  {
    /// <summary>
    /// Child of the spawned taxi whose name starts with "passenger"; the professional is parented
    /// to it for the ride.
    /// </summary>
    private Transform passengerSeat;
    private VehicleEngine taxiEngine;
    public GameObject instantiateVehicle;
    /// <summary>
    /// Runtime NPC for the fixed staff id that drives the taxi; DespawnTaxi removes its view when
    /// the taxi leaves.
    /// </summary>
    public Runtime.RuntimeProfessional driver;
    /// <summary>
    /// The professional being settled; the local of the same name in InitializeTaxiDriver is the
    /// driver instead, and it leaves this field untouched.
    /// </summary>
    public PlayerProf professionalModel;

    private BuildingWaypoints thisWaypoints;

    private PlayerStaff playerStaff
    {
      get { return GameService.ActivePlayer.Staff; }
    }

    /// <summary>
    /// Taxi route ordered by numeric tag suffix; index 0 is where the taxi appears and the
    /// "taxipath_stop" entry splits the route into arrival and departure.
    /// </summary>
    private List<Waypoint> buildingWaypointList;
    public Runtime.RuntimeProfessional professional;
    private Animator animator;

    public FlowSettleProfessionals(PlayerBuilding playerBuilding, PlayerProf professionalModel) : base(playerBuilding)
    {
      this.professionalModel = professionalModel;
    }
    
    public override string GetName()
    {
      return "FLOW_SETTLE_PROFESSIONALS";
    }

    protected override IPromise DoInitialize()
    {
      // The coroutine does not stop at the first failure, so the Failed flag is checked only after
      // it has completed.
      return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
    }

    /// <summary>
    /// All three initializers run in order even if an earlier one fails, because their return
    /// values are ignored; a later one may overwrite the reason stored by Fail.
    /// </summary>
    protected IEnumerator TryInitialize()
    {
      InitializeWatpoints();
      InitializeTaxiDriver();
      InitializeProfessional();

      yield break;
    }

    protected bool InitializeWatpoints()
    {
      var wpManager = Services.Get<WaypointManager>();
      thisWaypoints = wpManager.GetBuildingWaypoints(placingBuilding);

      if (thisWaypoints == null) {
        Fail(FAILED_WAYPOINT_INITIALIZATION);
        return false;
      }

      // Waypoints are grouped by layer, so every layer is flattened into one sequence before
      // filtering.
      var allWaypoints = thisWaypoints.Waypoints.SelectMany(x => x.Value);
      var buildingWaypointSort = new List<KeyValuePair<int, Waypoint>>();

      foreach (var waypoint in allWaypoints)
      {
        // Only the tag starting with "taxipath" is looked at; waypoints without one yield null and
        // are skipped.
        var field = ((string) TagUtility.Try(waypoint.tags).StartsWith("taxipath"));

        if(field == null) continue;

        var split = field.Split('_');

        // The tag must be exactly "prefix_number". For example, "taxipath_7" splits into two parts
        // and gets index 7, while "taxipath_stop" passes this check but fails the parse below.
        if(split.Length != 2) continue;

        Int32 index;

        if(Int32.TryParse(split[1], out index) == false) continue;

        buildingWaypointSort.Add(new KeyValuePair<int, Waypoint>(index, waypoint));
      }

      // Sorts ascending by the parsed index, so "taxipath_2" comes before "taxipath_10" where a
      // plain string sort would reverse them. The list may be empty if nothing matched, and the
      // stop check below then fails the initialization.
      buildingWaypointSort.Sort((KeyValuePair<int, Waypoint> first, KeyValuePair<int, Waypoint> second) =>
      {
        if (first.Key > second.Key)
        {
          return 1;
        }
        if (second.Key > first.Key)
        {
          return -1;
        }
        return 0;
      });

      // The indices are dropped after sorting; duplicates keep both waypoints in the order the
      // sort leaves them.
      buildingWaypointList = buildingWaypointSort.Select(x => x.Value).ToList();

      // The stop waypoint must also be one of the numbered waypoints, because only this sorted
      // list is searched.
      if (buildingWaypointList.FindIndex(x => x.HasTag((Tag) "taxipath_stop")) < 0) {
        Fail(FAILED_WAYPOINT_INITIALIZATION);
        return false;
      }


      return true;
    }

    protected bool InitializeTaxiDriver()
    {
      Spawner spawner = Spawner.Mono;
      int type = GameData.GetVehicleCategoryByName("Taxi");
      // The taxi object is created before any driver check, and ExecuteFlow and DespawnTaxi use
      // this same instance.
      instantiateVehicle = spawner.InstantiateVehicle(type);

      const int driverId = 153;

      // The driver comes from the player's staff by a fixed id; without that entry the flow fails
      // with UNABLE_TO_GET_PROFESSIONAL.
      var professionalModel = playerStaff.GetProf(driverId);

      if (professionalModel == null)
      {
        Debug.LogError("No taxi driver is in data");
        Fail(UNABLE_TO_GET_PROFESSIONAL);
        return false;
      }

      npcManager.UpdateRuntimeFromModel();
      driver = npcManager.GetProfessional(professionalModel);

      // The driver needs a spawned view before a behavior can be applied to its humanoid.
      if (!driver.HasView)
      {
        npcCityManager.SpawnView(driver);
      }

      driver.SetFlow(this);

      var vehicle = instantiateVehicle.GetComponent<VehicleViewMecanim>();


      if (driver.humanoid.view != null)
      {
        var driverBehaviorDescription = new DriverBehaviorDescription
        {
          vehicleView = vehicle
        };

        // Setting and immediately applying the behavior puts the driver into the taxi's vehicle
        // view during initialization rather than on a later update.
        driver.BehaviorController.SetNextBehavior(driverBehaviorDescription);
        driver.BehaviorController.ApplyNextBehavior();
      }
      else
      {
        Fail(UNABLE_TO_GET_PROFESSIONAL);
        return false;
      }

      // Any descendant whose name starts with "passenger" qualifies, and the first match becomes
      // the seat.
      var passengerSeatField = instantiateVehicle.transform.FindMany((x => x.name.StartsWith("passenger")));

      passengerSeat = passengerSeatField.FirstOrDefault();

      if (passengerSeat == null)
      {
        Fail("Unable to find passenger seat");
        return false;
      }

      taxiEngine = instantiateVehicle.GetComponent<VehicleEngine>();

      if (taxiEngine == null)
      {
        Fail("Taxi has no vehicleview");
      }

      return true;
    }

    protected bool InitializeProfessional()
    {
      if (professionalModel == null)
      {
        Fail("NO_PROF_MODEL_AVAILABLE");
        return false;
      }

      // Runtime NPCs are refreshed from the model data before the lookup so that a newly hired
      // professional can be found.
      npcManager.UpdateRuntimeFromModel();

      professional = npcManager.GetProfessional(professionalModel);

      if (professional == null)
      {
        Fail(UNABLE_TO_GET_PROFESSIONAL);
        return false;
      }

      // A negative result from TrySpawnView is treated as failure; the animator used by
      // ExecuteFlow depends on the spawned humanoid.
      var result = professional.TrySpawnView();

      if (result < 0)
      {
        Fail("UNABLE_TO_SPAWN_PROFESSIONAL");
        return false;
      }

      professional.SetFlow(this);

      animator = professional.humanoid.GetComponent<Animator>();

      return true;
    }

    protected override void DoStart()
    {
      base.DoStart();

      // The flow body runs as a cancelable coroutine stored in FlowProcess.
      FlowProcess = ExecuteFlow().AsCancelable();
    }

    protected IEnumerator ExecuteFlow()
    {
      FlowState = FlowState.Running;

      // The building's placing lighting is turned down for the scene, and the entrance-arrival
      // callback below sets it back to 1.
      placingWrapper.PlacingLighting.LightingLevel = 0;

      // The queue entry with priority -1000 stays open until the flow finishes, when it is
      // completed.
      var queueObject = new GameQueueObject
      {
        Context = this,
        Priority = -1000,

        Func = (a) => { },
      };

      WindowSystem.Mono.Queue.Enqueue(queueObject);

      professional.GameObject.ChildTo(passengerSeat);

      // Starting the sit animation at normalized time 1 shows the final seated pose at once.
      animator.Play("passanger_sit_in_car", 0, 1);

      // The taxi starts hidden and is faded in after its path is set.
      AlphaComponent.Begin(instantiateVehicle, 0f, 0f, null, false);

      // The taxi appears at the first sorted waypoint with that waypoint's rotation.
      instantiateVehicle.transform.rotation = buildingWaypointList[0].rotation;
      instantiateVehicle.transform.position = buildingWaypointList[0].position;

      var engine = instantiateVehicle.GetComponent<VehicleEngine>();
      var hasArrived = false;

      // Initialization has already failed the flow if no "taxipath_stop" exists, so FindIndex
      // finds the stop here.
      var stopAt = buildingWaypointList.FindIndex(x => x.HasTag((Tag) "taxipath_stop"));
      // The arrival leg includes the stop itself. For example, with the stop at index 3, the
      // waypoints at indices 0 to 3 are used.
      var untilStop = buildingWaypointList.GetRange(0, stopAt + 1);

      // The path callback only raises hasArrived, which the loop below polls once per frame.
      engine.SetPath(untilStop, null, (b) => hasArrived = true);

      AlphaComponent.Begin(instantiateVehicle, 1f, 1f, null, false);
      AlphaComponent.Begin(driver.GameObject, 1f, 1f, null, false);
      AlphaComponent.Begin(professional.humanoid.gameObject, 1f, 1f, null, false);

      // The camera zoom is awaited before arrival is polled, so it may finish before or after the
      // taxi stops.
      yield return ZoomTheScene(1f, 0f);

      while (hasArrived == false)
      {
        yield return null;
      }

      engine.Stop();

      var taxiTransform = instantiateVehicle.transform;
      var attachPoint = taxiTransform.FindByMatch(x => x.name == "attach_passenger_jump", true);

      var appearPosition = attachPoint.position;

      // A temporary waypoint at the taxi's "attach_passenger_jump" point marks where the
      // professional reappears beside the car.
      var appearPlace = new Waypoint(thisWaypoints, appearPosition, new Quaternion());

      // Stored as the flow's entrance waypoint and used below as the walking target.
      entranceWaypoint = thisWaypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
        wp => (wp.Type & WaypointType.MainBuildingEntrance) != 0);

      // The professional is marked qualified before stepping out, independent of whether the walk
      // to the entrance succeeds.
      professional.model.IsQualified = true;

      // The professional is turned to the taxi's heading over 0.3 s and teleported to the jump
      // point so the jump-out animation starts in place.
      professional.GameObject.transform.SetHorizontalEuler(instantiateVehicle.transform.eulerAngles, 0.3f).AsPromise();
      professional.GameObject.transform.position = appearPlace.position;

      animator.Play("passanger_jump_out_car_border");

      // This delay and the later 1.3 s wait let the jump-out and happy animations play before the
      // professional moves.
      yield return new WaitForSeconds(1.08f);

      professional.humanoid.HorizontalLookAt(() => camera.transform.position, 0.3f);

      professional.humanoid.Activity = Activity.Happy;

      yield return new WaitForSeconds(1.3f);

      // Both speed caps are raised to 10 so the run to the entrance is not limited by the lower
      // one.
      professional.humanoid.Engine.MaxPossibleSpeed = professional.humanoid.Engine.MaxSpeed = 10f;

      // Not awaited: the flow continues while the professional runs, and on arrival the view is
      // despawned and the building lighting is restored.
      Promises.PromiseHelpers.Tap(professional.engine.RunToWaypoint(entranceWaypoint,true,true), (x) =>
          {
            professional.TryDespawnView();
            placingWrapper.PlacingLighting.LightingLevel = 1;
          });

      yield return new WaitForSeconds(0.2f);
      
      hasArrived = false;

      // The departure leg starts at the stop so the taxi continues from where it stopped. For
      // example, with 6 waypoints and the stop at 3, the waypoints at indices 3, 4 and 5 are used.
      var remainingPath = buildingWaypointList.GetRange(stopAt, buildingWaypointList.Count - stopAt);

      engine.SetPath(remainingPath, null, (x) =>  hasArrived = true);

      // Both coroutines run detached, so the flow is marked Finished before the taxi is removed
      // and before the clock changes.
      Promises.PromiseHelpers.AsPromise(DespawnTaxi());
      Promises.PromiseHelpers.AsPromise(ResetSun());

      // The static instance of FlowProfTrainArrive is cleared when this flow ends.
      FlowProfTrainArrive.Instance = null;

      FlowState = FlowState.Finished;
      queueObject.Complete();

      yield break;
    }

    protected IEnumerator DespawnTaxi()
    {
      // Fades the taxi out while the one-second wait runs, and then removes the driver view and
      // the taxi object.
      AlphaComponent.Begin(instantiateVehicle, 0f, 1f, null, false);

      yield return new WaitForSeconds(1f);

      if(driver.humanoid != null)driver.TryDespawnView();

      instantiateVehicle.Destroy();
    }

    protected IEnumerator ResetSun()
    {
      // After 3 s the day clock is set to 0 and runs at speed 1 until Now reaches 9. Then the
      // earlier speed is restored; for example, a saved timeSpeed of 5 comes back once Now is at
      // least 9.
      yield return new WaitForSeconds(3);

      SunComponent.Instance.Now = 0f;

      var curTimeSpeed = SunComponent.Instance.timeSpeed;

      SunComponent.Instance.timeSpeed = 1.0f;

      PromiseHelpers.WhenFunc(() => (SunComponent.Instance.Now >= 9.0f)).Done(() =>
      {
        SunComponent.Instance.timeSpeed = curTimeSpeed;
      });
    }

    public IPromise ZoomTheScene(float size, float maxTime = 0.3f)
    {
      var xAngle = 30f;
      var yAngle = -25f;

      // The controller gets the fixed zoom size as both its minimum and maximum, and maxTime is
      // its transition time.
      var pController = CameraPointViewByLiveBounds.Get(NeedFollow);
      pController.SetMaxTime(maxTime, true);
      pController.SetMinMaxSize(size, size).UseZoneUI = true;

      var baseModule = buildingEntity.buildingModules.FirstOrDefault(item => item.type == BuildingModuleType.Base);
      // The framed box spans from ground level up to the base module's height, or to 6 if there is
      // no base module. For example, a height of 6 gives center.y 3 and size.y 6.
      var height = baseModule != null ? baseModule.height : 6;
      var bounds = placingWrapper.objectWithBounds.Value;
      var center = bounds.center;
      var size1 = bounds.size;
      center.y = height * 0.5f;
      size1.y = height;
      bounds.size = size1;
      bounds.center = center;
      pController.bounds.UseConstant(bounds);

      // The lot must have at least one front cell; the middle of the first and last cells gives
      // the street-side point the camera looks from.
      var lot = placingBuilding.BuildingMovementResult.FrontCells;

      var cellCenter1 = lot[0].Center;
      var cellCenter2 = lot[lot.Count - 1].Center;
      var middle = (cellCenter1 + cellCenter2) * 0.5f;

      middle.y = center.y;

      // Looking from the front midpoint toward the building center at the same height gives a
      // level heading. The pitch is then fixed at 30° and the yaw is turned by -25°.
      var result = Quaternion.LookRotation(center - middle, Vector3.up).eulerAngles;
      result.x = xAngle;
      result.y += yAngle;

      var direction = Quaternion.Euler(result) * Vector3.forward;

      pController.Direction = direction;

      return ViewTo(pController);
    }
  }
}
