/*
 * Runs the arrival cutscene for a station building. Once the building is open and a transport has
 * arrived, each professional listed by the building entity is spawned and run along tagged
 * pedestrian waypoints to a waiting spot, and the group is then lined up and faded in. Flow drives
 * the sequence and yields to RunToBusStop for one professional at a time, while camera moves go
 * through FirstCameraZoom, SecondCameraZoom and ViewTo. A window-queue entry is held from the
 * start of Flow until its end. Camera anchors are built in the constructor, and the most recently
 * constructed flow is published through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using Brineria.Collections;
using Brineria.Game.Pathfinding;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using System;
using ServiceLocator = BRARIMEX.ServiceLocation.Services;
using Debug = UnityEngine.Debug;

namespace Brineria.Game.AI
{
    public class FlowProfTrainArrive : FlowFocusObject
    {
        /// <summary>
        /// Set by each constructor, so it refers to the most recently created flow.
        /// </summary>
        public static FlowProfTrainArrive Instance;

        public float firstZoomDistance, secondZoomDistance;

        public Transform firstZoomTransform, secondZoomTransform;
        public Transform waitingStartTransform;

        protected GameQueueObject queueObject;

        public GameObject taxiCar;

        public NPCHumanoid driverHumanoid;

        public IPlacingBuilding appearancePlacing;

        /// <summary>
        /// Waypoint tagged profpath-runto. Flow sets it and TeleportToBusStop runs to it, so that
        /// method needs Flow to have reached this point first.
        /// </summary>
        private Waypoint greetPoint;

        public bool taxiarrival;

        /// <summary>
        /// Runtime professionals that got a view; Flow replaces the list on each run and lines them
        /// up by index.
        /// </summary>
        public List<Runtime.RuntimeProfessional> profs = new List<Runtime.RuntimeProfessional>();

        /// <summary>
        /// Flow assigns the building entity's SpawnProfessionals list itself here, not a copy.
        /// </summary>
        public List<int> arrivedNpcs = new List<int>();

        public FlowProfTrainArrive(PlayerBuilding playerBuilding) : base(playerBuilding)
        {
            FlowProfTrainArrive.Instance = this;
            InitializeCameraSettings();
        }

        private void InitializeCameraSettings()
        {
            this.firstZoomTransform = new GameObject().transform;
            this.firstZoomTransform.position = new Vector3(639.9f, 2.27f, 189f);
            this.firstZoomTransform.eulerAngles = new Vector3(347f, 171f, 12f);
            this.firstZoomDistance = 30f;

            this.secondZoomTransform = new GameObject().transform;
            this.secondZoomTransform.position = new Vector3(666.5f, -6f, 192f);
            this.secondZoomTransform.eulerAngles = new Vector3(340, 187.000000f, 5.30000019f);
            this.secondZoomDistance = 40f;

            this.waitingStartTransform = new GameObject().transform;
            this.waitingStartTransform.position = new Vector3(664.600037f, 0.0f, 174.330002f);
            this.waitingStartTransform.eulerAngles = new Vector3(0f, 270f, 270f);
        }

        public override string GetName()
        {
            return "ProfArriveTrain";
        }

        protected override IPromise DoInitialize()
        {
            // There is nothing to load, so initialization resolves at once.
            return Defer.Resolve();
        }

        protected override void DoStart()
        {
            base.DoStart();
            this.FlowProcess = this.Flow().AsCancelable();
        }

        protected IEnumerator Flow()
        {
            this.FlowState = FlowState.Running;

            this.queueObject = new GameQueueObject
            {
                Context = this,
                Priority = -1000,
                Func = a => { }
            };

            WindowSystem.Mono.Queue.Enqueue(this.queueObject);

            // Closes the construction context window, if one is open, before the cutscene starts.
            var contextControl = WindowRegistry.Mono.GetWindow<uGUIConstructionContextController>();
            if (contextControl != null)
                contextControl.Close(true);


            // Roads whose cell key lies among the building's surrounding cells have their decor
            // cleared.
            var roadsAroundTrainStation = from x in ServiceLocator.Get<SceneRoadBuilder>().placingRoads
                where placingBuilding.BuildingMovementResult.CellsAround.Contains(x.Key)
                select x;

            foreach (var road in roadsAroundTrainStation)
                road.Value.PlacingWrapper.complexBuilding.ClearAllDecor();

            // Polls each frame until the building reports open.
            while (!this.playerBuilding.IsOpen)
                yield return null;

            this.placingBuilding.BuildingIconManager.HideHoverWhileInFocus = true;

            yield return this.FirstCameraZoom().AsProxy();

            // Blocks until a transport arrival reports its building, which is kept in
            // appearancePlacing.
            yield return this.WaitForNpcReady()
                .Tap(x => this.appearancePlacing = x);

            var waypoints = ServiceLocator.Get<WaypointManager>().GetBuildingWaypoints(this.placingBuilding);

            if (waypoints == null)
            {
                Debug.Log("No waypoints for this building");

                yield break;
            }

            this.greetPoint = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
                wp => wp.HasTag("profpath-runto"));

            // Without a greet point the flow stops here, before any professional is spawned.
            if (greetPoint == null)
            {
                Debug.Log("No greet point in building");

                yield break;
            }

            profs = new List<Runtime.RuntimeProfessional>();

            arrivedNpcs = this.placingBuilding.BuildingEntity.SpawnProfessionals;

            var playerStaff = GameService.Active.Player.Staff;

            // Professionals are handled one at a time. Each is created from its id, resolved to a
            // runtime NPC, given a view and run to the waiting spot before the next starts; one
            // with no runtime or no view is logged and skipped without being added to profs.
            for (int i = 0; i < this.placingBuilding.BuildingEntity.SpawnProfessionals.Count; i++)
            {
                var id = this.placingBuilding.BuildingEntity.SpawnProfessionals[i];

                var model = playerStaff.CreateProf(id);

                this.npcManager.UpdateRuntimeFromModel();
                var runtimeProf = this.npcManager.GetProfessional(model);

                if (runtimeProf == null)
                {
                    Debug.LogError("No runtime prof "+model.Entity.Name + " id: "+id);
                    continue;
                }

                this.npcCityManager.SpawnView(runtimeProf);

                if (!runtimeProf.HasView)
                {
                    Debug.LogError("Unable to spawn view for professional " + model.Entity.Name);
                    continue;
                }

                runtimeProf.SetFlow(this);

                this.profs.Add(runtimeProf);

                yield return this.RunToBusStop(runtimeProf.humanoid);
            }

            var stationWps = ServiceLocator.Get<WaypointManager>()
                .GetBuildingWaypoints(this.placingBuilding);

            var pedestrian = stationWps.GetWaypoints(WaypointsLayerCode.Pedestrian);

            // Marks every pedestrian waypoint of the station busy, skipping null entries.
            foreach (var wp in pedestrian)
            {
                if(wp != null)
                wp.Busy = true;
            }

            for (var i = 0; i < this.profs.Count; i++)
            {
                NPCHumanoid wanderer = profs[i].humanoid;

                if(wanderer == null)
                    continue;

                // Professionals are spaced 1.7 units apart along the anchor's forward: index 0 at
                // the anchor, index 2 at 3.4 units.
                wanderer.transform.position = this.waitingStartTransform.transform.position +
                                              this.waitingStartTransform.forward * 1.7f * i;

                // Turns each professional toward a point 30 units ahead of the second zoom anchor.
                yield return AITools.HorizontalLookAt(wanderer,
                    () => this.secondZoomTransform.position + this.secondZoomTransform.forward * 30f);

                wanderer.Activity = Activity.Sit;

                var endWp = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
                    x => x.HasTag("profarrival-wait"));

                // Each professional then teleports to the profarrival-wait waypoint and fades to
                // alpha 1 over 0.5 s.
                wanderer.Engine.TeleportNow(endWp);

                AlphaComponent.Begin(wanderer.gameObject, 1f, .5f);
            }

            // After a 2 s pause the queue entry is completed, the state becomes Finished and hover
            // icons return.
            yield return new WaitForSeconds(2f);

            queueObject.Complete();

            queueObject = null;

            this.FlowState = FlowState.Finished;

            this.placingBuilding.BuildingIconManager.HideHoverWhileInFocus = false;
        }


        public void LaunchTaxi()
        {
            this.taxiarrival = true;
        }

        protected IEnumerator RunToBusStop(NPCHumanoid humanoid)
        {
            // Only wanderer humanoids are moved; any other type ends the coroutine at once.
            NPCWandererBehaviour wanderer = humanoid as NPCWandererBehaviour;

            if (wanderer == null)
                yield break;

            var waypoints = ServiceLocator.Get<WaypointManager>()
                .GetBuildingWaypoints(this.placingBuilding);

            var startWp = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
                x => x.HasTag("profarrival-start"));

            wanderer.Engine.TeleportNow(startWp);

            var endWp = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
                x => x.HasTag("profarrival-wait"));

            // Builds the path from profarrival-start to profarrival-wait only through waypoints
            // tagged profpath.
            var path = MicroPathfinder.FakePath(startWp, endWp, waypoint => waypoint.HasTag("profpath"));

            // After 1 s the camera follows the humanoid's view position using the current camera
            // direction and distance; the view is applied only if ViewToPoint returns zero or
            // more.
            PromiseHelpers.Delay(1f).Done(() =>
            {
                var viewTo = CameraPointView.Anonymous.Get(this.NeedFollow);

                var a = CameraService.ViewToPoint(viewTo,
                    () => humanoid.view.transform.position,
                    this.camera.GetDirection(), this.camera.GetDistance(humanoid.view.transform.position));

                if (a >= 0)
                    this.ViewTo(viewTo);
            });

            // If the path contains a profarrival-camerastop waypoint, reaching it unfollows the
            // camera and starts the second zoom without waiting for it to finish.
            Waypoint camerastop = path.FirstOrDefault(x => x.HasTag("profarrival-camerastop"));

            if (camerastop != null)
            {
                PromiseHelpers.WhenFunc(() => wanderer.Engine.CurrentWaypoint == camerastop).Done(() =>
                {

                    this.Unfollow(true);

                    SecondCameraZoom().AsPromise();
                });
            }

            bool localArrived = false;

            // Speed and acceleration of 15 are set through a disposable, which is disposed once
            // the professional arrives.
            var speedDisposable = humanoid.Engine.SetSpeedAndAcceleration(15f, 15f);

            humanoid.Activity = Activity.Run;

            wanderer.Engine.AppendPath(path,
                waypoint => localArrived = true);

            wanderer.Engine.Go();

            while (!localArrived)
                yield return null;

            speedDisposable.TryDispose();

            // When a camera stop exists, the camera has already been handed to the second zoom, so
            // only the no-stop case unfollows here.
            if (camerastop == null)
                this.Unfollow();
        }

        /// <summary>
        /// Alternative route to the waiting spot: teleports to the start, runs to greetPoint, is
        /// dragged to the wait waypoint and is marked busy.
        /// </summary>
        protected IEnumerator TeleportToBusStop(NPCHumanoid humanoid)
        {
            NPCWandererBehaviour wanderer = humanoid as NPCWandererBehaviour;

            if (wanderer == null)
                yield break;

            var waypoints = ServiceLocator.Get<WaypointManager>().GetBuildingWaypoints(this.placingBuilding);

            var startWp = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
                x => x.HasTag("profarrival-start"));

            wanderer.Engine.TeleportNow(startWp);

            yield return wanderer.Engine.RunToWaypoint(greetPoint, true, true);

            var endWp = waypoints.GetWaypoint(WaypointsLayerCode.Pedestrian,
                x => x.HasTag("profarrival-wait"));

            yield return wanderer.view.DragCharacterToNoFocus(endWp);

            wanderer.IsBusy = true;
        }

        protected IPromise<IPlacingBuilding> WaitForNpcReady()
        {
            IPlacingBuilding placing = null;

            Deferred<IPlacingBuilding> deferred = new Deferred<IPlacingBuilding>();

            // Assigning replaces any previous handler; the callback only records the arriving
            // building.
            TransportEventPropagator.WaitForTransportArrival = control =>
            {
                placing = control.BuildingObject;
            };

            // Polls until the callback has fired, then resolves with that building.
            PromiseHelpers.WhenFunc(() => placing != null).Done(() => deferred.Resolve(placing));

            return deferred;
        }

        protected IEnumerator FirstCameraZoom()
        {
            ViewTo(this.firstZoomTransform.position,
                -this.firstZoomTransform.forward,
                this.firstZoomDistance);

            // Yields each frame until the camera's move timeline completes.
            while (!camera.moveTimeline.IsComplete)
                yield return null;
        }

        protected IEnumerator SecondCameraZoom()
        {
            ViewTo(this.secondZoomTransform.position,
                -this.secondZoomTransform.forward,
                this.secondZoomDistance);

            while (!camera.moveTimeline.IsComplete)
                yield return null;
        }

        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();

            // Stops the camera follow once this flow loses focus.
            this.Unfollow();
        }
    }
}
