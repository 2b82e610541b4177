/*
 * Stages a cutscene in which a taxi vehicle drives along the building's numbered waypoints, picks
 * up a professional and drives off. DoInitialize runs the setup steps in order (route, taxi and
 * driver, camera anchors, passenger, then an asset request into sequenceRef) and rejects if any
 * step called Fail. DoStart then runs ExecuteFlow, which holds a window-queue entry while
 * TaxiPickingUpProfessional moves the camera, the vehicle and the passenger. The sorted route, the
 * vehicle, its engine and passenger seat, and both runtime NPCs are fields filled during
 * initialization and read by that coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Promises;
using Debug = UnityEngine.Debug;
using CityBuilder.Buildings.Wrappers;
using MonobehaviorExtensions;
using BRARIMEX.Utility;
using Brineria.Collections;
using Brineria.Game.Waypoints;
using Brineria.ResourceSystem;
using Brineria.UI;
using ServiceLocator = BRARIMEX.ServiceLocation.Services;
using Brineria.Game.AI.Runtime;

namespace Brineria.Game.AI
{
    public class FlowProfTaxiLeave : FlowFocusObject
    {
        /// <summary>
        /// Handle filled by the asset request in TryInitialize; initialization waits on IsDone, and
        /// ExecuteFlow clears its Active value at the end.
        /// </summary>
        private readonly Brineria.ResourceSystem.Reference sequenceRef = Brineria.ResourceSystem.Reference.CreateEmpty();

        public Transform secondZoomTransform;

        public Transform waitingStartTransform;

        public float firstZoomDistance, secondZoomDistance;

        /// <summary>
        /// Window-queue entry that is enqueued when the flow starts and completed once the pickup
        /// finishes.
        /// </summary>
        private GameQueueObject queueObject;

        /// <summary>
        /// Taxi route ordered by the number in each waypoint's taxipath tag; index 0 gives the
        /// vehicle's starting pose.
        /// </summary>
        private List<Waypoint> wayPointList;

        private GameObject instantiateVehicle;

        private RuntimeProfessional runtimeTaxiDriver;

        private BuildingWaypoints thisWaypoints;

        public PlayerProf playerProf;

        public RuntimeNpc runtimeProfessional;

        private Transform passengerSeat;

        private VehicleEngine taxiEngine;

        public FlowProfTaxiLeave(PlayerBuilding playerBuilding, PlayerProf playerProf) : base(playerBuilding)
        {
            this.playerProf = playerProf;
        }

        protected PlayerStaff playerStaff => GameService.Active.Player.Staff;

        public override string GetName()
        {
            return "FlowProfTaxiLeave";
        }


        protected override IPromise DoInitialize()
        {
            // TryInitialize does not read its steps' return values; failures are recorded through
            // Fail, and the chained check turns Failed into a rejected promise carrying
            // FailureReason.
            return this.TryInitialize().AsPromise().Then(() =>
                PromiseHelpers.StatementCheck(() => !this.Failed, this.FailureReason));
        }

        protected IEnumerator TryInitialize()
        {
            this.InitializeTaxiWaypoints();

            this.InitializeTaxiDriver();

            this.InitializeCameraSettings();

            InitializeProfessional();

            // The coroutine, and so the initialization promise, completes only after this asset
            // request reports done.
            Brineria.ResourceSystem.GameResources.NextAsset(this.sequenceRef, GamePath.EngineerArrive, typeof(GameObject));
            while (!this.sequenceRef.IsDone())
                yield return null;
        }

        protected bool InitializeTaxiWaypoints()
        {
            this.thisWaypoints = ServiceLocator.Get<WaypointManager>().GetBuildingWaypoints(this.placingBuilding);

            // Flattens every layer of the building's waypoints into one sequence, so route points
            // are found on any layer.
            var flatMap = this.thisWaypoints.Waypoints.SelectMany(x => x.Value);

            var sorted = new List<KeyValuePair<int, Waypoint>>();

            foreach (Waypoint waypoint in flatMap)
            {
                // The cast yields null when the lookup finds no matching tag, and such waypoints
                // are left out.
                string pr = (string) waypoint.tags.Try().StartsWith("taxipath");

                if (pr == null)
                    continue;

                string[] undone = pr.Split('_');

                // Only two-part tags whose second part parses as an integer qualify: taxipath_4
                // gives key 4, while taxipath_4_b (three parts) or a non-numeric suffix is
                // skipped.
                if (undone.Length != 2)
                    continue;

                int result = 0;

                if (!int.TryParse(undone[1], out result))
                    continue;

                sorted.Add(new KeyValuePair<int, Waypoint>(result, waypoint));
            }

            // Ascending by key, so taxipath_2 comes before taxipath_10 numerically rather than as
            // text; List.Sort is not stable, so waypoints sharing a number have no fixed order
            // between them.
            sorted.Sort((first, second) =>
            {
                if (first.Key > second.Key)
                    return 1;
                if (second.Key > first.Key)
                    return -1;
                return 0;
            });

            this.wayPointList = sorted.Select(x => x.Value).ToList();

            return true;
        }

        protected bool InitializeTaxiDriver()
        {
            var mono = Spawner.Mono;

            int cat = GameData.GetVehicleCategoryByName("Taxi");

            // The vehicle is created here and held by this flow until it is faded out at the end
            // of the pickup.
            this.instantiateVehicle = mono.InstantiateVehicle(cat);

            var professional = playerStaff.GetProf(153);

            if (professional == null)
            {
                Debug.LogError("No taxi driver is in data");

                Fail(UNABLE_TO_GET_PROFESSIONAL);

                return false;
            }

            // Refreshes runtime NPCs from the staff model so GetProfessional can resolve the
            // driver.
            this.npcManager.UpdateRuntimeFromModel();

            this.runtimeTaxiDriver = npcManager.GetProfessional(professional);

            // Reuses an existing view and spawns one only when the driver has none.
            if (!this.runtimeTaxiDriver.HasView)
                this.npcCityManager.SpawnView(this.runtimeTaxiDriver);

            this.runtimeTaxiDriver.SetFlow(this);

            var taxiView = this.instantiateVehicle.GetComponent<VehicleViewMecanim>();

            // A driver behaviour bound to the taxi's vehicle view is applied only when the driver
            // has a humanoid view; otherwise initialization fails.
            if (this.runtimeTaxiDriver.humanoid.view != null)
            {
                var driverBehaviour = new DriverBehaviorDescription {vehicleView = taxiView};

                this.runtimeTaxiDriver.BehaviorController.SetNextBehavior(driverBehaviour);

                this.runtimeTaxiDriver.BehaviorController.ApplyNextBehavior();
            }
            else
            {
                this.Fail(UNABLE_TO_GET_PROFESSIONAL);

                return false;
            }

            // The seat is the first descendant whose name starts with passenger; the professional
            // is parented to it during the pickup.
            var pj_obj = this.instantiateVehicle.transform.FindMany(x => x.name.StartsWith("passenger"));

            passengerSeat = pj_obj.FirstOrDefault();

            if (passengerSeat == null)
            {
                this.Fail("Unable to find passenger seat");

                return false;
            }

            this.taxiEngine = this.instantiateVehicle.GetComponent<VehicleEngine>();

            if (this.taxiEngine == null)
                this.Fail("Taxi has no vehicleview");

            return true;
        }

        private void InitializeCameraSettings()
        {
            // Empty GameObjects serve as world-space pose anchors; SecondCameraZoom looks at the
            // anchor's position from against its forward at secondZoomDistance.
            this.secondZoomTransform = new GameObject().transform;
            this.secondZoomTransform.position = new Vector3(666.000f, -6.000f, 190.000f);
            this.secondZoomTransform.eulerAngles = new Vector3(340, 187.000000f, 5.30000019f);
            this.secondZoomDistance = 40f;

            this.waitingStartTransform = new GameObject().transform;
            this.waitingStartTransform.position = new Vector3(664.600037f, 0.0f, 174.330002f);
            this.waitingStartTransform.eulerAngles = new Vector3(0f, 270f, 270f);
        }

        private bool InitializeProfessional()
        {
            if (playerProf == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);

                return false;
            }

            // Refreshed again because the passenger's runtime NPC is resolved separately from the
            // driver's.
            this.npcManager.UpdateRuntimeFromModel();

            runtimeProfessional = npcManager.GetProfessional(playerProf);

            if (runtimeProfessional == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);

                return false;
            }

            return true;
        }

        protected override void DoStart()
        {
            this.FlowProcess = this.ExecuteFlow().AsCancelable();
        }

        private IEnumerator ExecuteFlow()
        {
            this.FlowState = FlowState.Running;

            // The entry has a no-op Func and priority -1000; it is enqueued now and completed once
            // TaxiPickingUpProfessional returns.
            this.queueObject = new GameQueueObject
            {
                Context = this,
                Priority = -1000,
                Func = a => { }
            };

            WindowSystem.Mono.Queue.Enqueue(this.queueObject);

            yield return this.TaxiPickingUpProfessional();

            this.queueObject.Complete();

            this.sequenceRef.Active = null;
        }

        private IEnumerator TaxiPickingUpProfessional()
        {
            yield return new WaitForSeconds(2f);

            yield return this.SecondCameraZoom();

            // The vehicle starts at the pose of the lowest-numbered taxipath waypoint.
            this.instantiateVehicle.transform.rotation = this.wayPointList[0].rotation;

            this.instantiateVehicle.transform.position = this.wayPointList[0].position;

            bool hasArrived = false;

            // Splits the route at the waypoint tagged taxipath_stop. With stopAt = 3, the first
            // leg is GetRange(0, 4), waypoints 0 to 3 inclusive.
            int stopAt = this.wayPointList.FindIndex(x => x.HasTag("taxipath_stop"));

            var untilStop = this.wayPointList.GetRange(0, stopAt + 1);

            // The arrival callback sets the local flag that the loop below polls each frame.
            taxiEngine.SetPath(untilStop, null, b => hasArrived = true);

            while (!hasArrived)
                yield return null;

            taxiEngine.Stop();

            var npcWandererBehaviour = runtimeProfessional.humanoid;

            npcWandererBehaviour.Activity = Activity.Stand;

            // The professional runs to the vehicle's attach_passenger_jump point, wrapped in a
            // temporary waypoint tied to this building's waypoint set.
            Vector3 enterCarpos = this.instantiateVehicle.transform.FindByMatch(x => x.name == "attach_passenger_jump").position;

            var taxiWp = new Waypoint(thisWaypoints, enterCarpos);

            yield return npcWandererBehaviour.Engine.RunToWaypoint(taxiWp, true, false);

            // Turns the professional to the vehicle's heading before the jump-in animation.
            npcWandererBehaviour.transform.SetHorizontalEuler(this.instantiateVehicle.transform.eulerAngles).AsPromise();

            Animator animator = npcWandererBehaviour.GetComponent<Animator>();

            animator.CrossFade("passanger_jump_in_car_border", 0.3f);

            // After 1.05 s of the jump-in clip, the sit clip starts at normalized time 1 (its
            // final pose) and the character is parented to the seat with zero position and
            // rotation arguments.
            yield return new WaitForSeconds(1.05f);

            animator.Play("passanger_sit_in_car", 0, 1f);

            npcWandererBehaviour.transform.ChildTo(this.passengerSeat.transform, Vector3.zero, Vector3.zero);

            yield return new WaitForSeconds(.5f);

            // Reset because the first leg's callback left it true; otherwise the loop below would
            // exit at once.
            hasArrived = false;

            // The second leg starts at the stop waypoint itself: with 10 waypoints and stopAt = 3,
            // GetRange(3, 7) covers waypoints 3 to 9.
            var remainingPath = this.wayPointList.GetRange(stopAt, this.wayPointList.Count - stopAt);

            taxiEngine.SetPath(remainingPath, null, x => hasArrived = true);

            while (!hasArrived)
                yield return null;

            // At the route's end both NPC views are despawned, the engine's object is destroyed,
            // and the vehicle and both NPC objects fade to alpha 0 over 0.1 s.
            runtimeTaxiDriver.TryDespawnView();

            runtimeProfessional.TryDespawnView();

            taxiEngine.gameObject.Destroy();

            AlphaComponent.Begin(this.instantiateVehicle, 0f, .1f);

            AlphaComponent.Begin(this.runtimeTaxiDriver.GameObject, 0f, .1f);

            AlphaComponent.Begin(this.runtimeProfessional.GameObject, 0f, .1f);
        }

        protected IEnumerator SecondCameraZoom()
        {
            Unfollow();

            // A fresh Anonymous view is used when the camera must follow, and the shared Lazy
            // instance otherwise; its max time is set to 0 before use.
            var viewTo = this.NeedFollow
                ? new CameraPointView.Anonymous()
                : CameraPointView.Anonymous.Lazy;
            viewTo.SetMaxTime(0f);

            // A negative result from ViewToPoint ends the zoom without applying the view.
            if (CameraService.ViewToPoint(viewTo, this.secondZoomTransform.position, -this.secondZoomTransform.forward,
                this.secondZoomDistance) < 0)
                yield break;

            this.ViewTo(viewTo);
        }
    }
}
