/*
 * Runs a building-opening sequence with a worker and a professional. DoInitialize resolves the
 * interaction waypoints, and DoStart then launches ExecuteFlow as a cancelable coroutine. In that
 * coroutine a worker is fetched and spawned, walks up to the professional and hands over the
 * collection's items, which are ticked off in a bubble. The professional then spawns a ribbon, and
 * the flow waits for the player to cut it by swipe or click. Afterwards the professional plays the
 * cut animations and runs off, and the hire is recorded. flowLogicState is shared with the input
 * and focus handlers, which act only while it is WaitingForGesture, and ClickCutRibbon ends the
 * wait through RibbonCut.
 */
using System.Linq;

using CityBuilder.Buildings.Data;

using Promises;

using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using Brineria.Game.UI.uGUI.Windows.Elements;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI.uGUI;
using Brineria.Game.UI;
using Brineria.UI;


using BRARIMEX.Utility;

using CityBuilder.Buildings;
using CityBuilder.Buildings.Wrappers;
using MonobehaviorExtensions;



using UnityEngine;

namespace Brineria.Game.AI
{
	public class FlowHiringProfessional : FlowFocusObject
	{
		/// <summary>
		/// Failure reason passed to Fail when GameState.Hire rejects the item collection at the end
		/// of ExecuteFlow.
		/// </summary>
		public const string UNABLE_HIRE_PROFESSIONAL = "UNABLE_HIRE_PROFESSIONAL";
		public NPCHumanoid workerView;
		public NPCHumanoid professionalView;
		private BuildingOpeningFlow flow;
		public FlowLogicState flowLogicState = FlowLogicState.None;
		private CameraPointViewByLivePoints cameraPointView;
		protected uGUICreatureContextBubble contextBubble;
		protected MecanimAnimationPlayer workerMecanimPlayer;
		protected AnimationPlaybackInfo workerArrivalPlaybackInfo;
		protected AnimatorStateTracker workerAnimatorStateTracker;
		/// <summary>
		/// Taken from the tags of the chosen "appear" clip; when true, ExecuteFlow starts passing
		/// items without waiting for the worker to finish arriving.
		/// </summary>
		protected bool workerArrivesHoldingItems = false;

		private RuntimeProfessional professional;

		public FlowHiringProfessional(PlayerBuilding playerBuilding)
			: base(playerBuilding)
		{
			// The professional comes from the opening-flow service; professionalView stays null
			// unless one is present.
			professional = BuildingOpeningFlowService.Mono.professional;
			if(professional != null) {
				professionalView = professional.humanoid;
				professional.model.IsQualified = true;
			}
		}

		public override string GetName()
		{
			return "FlowHiringProfessional";
		}

		protected override IPromise DoInitialize()
		{
			// Runs the TryInitialize coroutine as a promise, then passes !Failed and FailureReason
			// to StatementCheck, so a Fail recorded inside the coroutine is reported through the
			// returned promise.
			return TryInitialize().AsPromise().Then(() => {
				return PromiseHelpers.StatementCheck(() => {
					return !Failed;
				}, FailureReason);
			});
		}

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		protected IEnumerator TryInitialize()
		{
			flow = BuildingOpeningFlowService.Mono;
			if (flow == null) {
				Fail(NO_BUILDING_OPENING_FLOW);
				yield break;
			}

			// The waypoints are resolved one after another; only the professional and worker
			// waypoints are required, and the entrance one may stay null.
			yield return AITools.ProfessionalInteractionWaypoint(playerBuilding).Then(waypoint => professionalWaypoint = waypoint);
			yield return AITools.WorkerInteractionWaypoint(playerBuilding).Then(waypoint => workerWaypoint = waypoint);
			yield return AITools.MainEntranceWaypoint(playerBuilding).Then(waypoint => entranceWaypoint = waypoint);
			if(professionalWaypoint == null || workerWaypoint == null) {
				Fail(FAILED_WAYPOINT_INITIALIZATION);
				yield break;
			}
		}

		protected IEnumerator PassingItems()
		{
			List<GameObject> prefabs = new List<GameObject>();
			var items = flow.ItemCollectionEntity.Items.ToArray();
			var names = new List<ItemEntity>(items.Length);

			// Loads one prefab per collection item, in collection order, so prefab i matches item
			// i and hand slot i below.
			for(int i = 0; i < items.Length; i++) {
				names.Add(items[i].Item);
				var prefab = AITools.LoadItem(names[i].Name);
				prefabs.Add(prefab);
			}
			// Reads the worker's "appear" playback info with a selector that accepts any clip, so
			// the clip picked in ExecuteFlow decides whether items start in the worker's hands.
			workerArrivalPlaybackInfo =
				workerMecanimPlayer.GetOrSetNextForce("appear", info => true);
			if(workerArrivalPlaybackInfo.HasTag(GameTags.WITH_ITEMS)) {
				List<Transform> holdingTransforms = new List<Transform>();
				var flowAnimationEvents = workerView.GetComponent<FlowAnimationEvents>();
				var dictSavedItems = flowAnimationEvents.savedItems;
				foreach(var savedItem in dictSavedItems) {
					var gameObject = savedItem.Value;
					if(gameObject != null) {
						// The slot search is repeated over each saved object until one yields
						// transforms named "item_*"; the first such object supplies every slot.
						holdingTransforms = UnityTools.FindMany(gameObject.GameObject.transform, x => x.name.StartsWith("item_"));
					}
					if(holdingTransforms.Count > 0)
						break;
				}

				if(holdingTransforms != null && holdingTransforms.Count > 0) {
					// Slots must match items one to one, for example three items need three
					// "item_" slots. On a mismatch the error is logged and the coroutine stops
					// before any item is passed.
					if(holdingTransforms.Count != prefabs.Count) {
						Debug.LogError("Wrong amount of item slots on worker");
						yield break;
					}
					for(int i = 0; i < holdingTransforms.Count; ++i) {
						var item = prefabs[i];
						// The item is made transparent before it is parented, then faded in over
						// half a second, so it appears in the worker's hands instead of popping in.
						AlphaComponent.Begin(item, 0f, 0f);
						item.transform.ChildTo(holdingTransforms[i], Vector3.zero,Vector3.zero);
						AlphaComponent.Begin(item, 1f, 0.5f);
					}		
				}
			}

			List<uGUICollectionObject3D> completeIndicators = contextBubble.Views;

			flowLogicState = FlowLogicState.ThrowingItems;
			// Each item passed reports its name; the bubble indicator with that item name is
			// marked done and the bubble is repainted.
			yield return AITools.PassItemsMecanim(workerView, professionalView, prefabs, item => {
				var completeIndicator = completeIndicators.FirstOrDefault(
					x => x.Item.Item.Name == item);
					if(completeIndicator != null) {
						completeIndicator.IsDone =true;
						if(contextBubble != null)
							contextBubble.Repaint();
					}
				},
				workerArrivalPlaybackInfo);
		}

		protected IEnumerator ExecuteFlow()
		{		
			// Interactions with the building stay blocked until the professional has run off. An
			// early Fail return unblocks them first.
			placingBuilding.InteractionsBlocked = true;
			var items = flow.ItemCollectionEntity.Items.ToArray();
			// The bubble over the professional lists the needed items; it is kept so PassingItems
			// can tick them off, and its click handler is replaced with a no-op.
			AITools.NeedItemBubble(professionalView, placingBuilding.PlayerBuildingEntity, items).Tap(
				w => contextBubble = w);

			if(contextBubble != null)
				contextBubble.Data.OnClick = (a) => { };

			FlowState = FlowState.Running;

			flowLogicState = FlowLogicState.GettingWorker;
			WorkerGetter getter = new WorkerGetter();

			RuntimeWorker worker = null;
			// Each of the following failure exits clears InteractionsBlocked before calling Fail.
			yield return BRARIMEX.Promise.Yield(getter.GetWorkerForBuilding(playerBuilding).Tap(x => worker = x));
			if(worker == null) {
				placingBuilding.InteractionsBlocked = false;
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}
			worker.TrySpawnView();
			if(!worker.HasView) {
				placingBuilding.InteractionsBlocked = false;
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}
			workerView = worker.humanoid;
			if(workerView == null) {
				placingBuilding.InteractionsBlocked = false;
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}
			worker.SetFlow(this);

			workerMecanimPlayer = MecanimAnimationPlayer.Get(workerView.gameObject);
			workerAnimatorStateTracker = AnimatorStateTracker.Get(workerView.gameObject);

			if(professional == null) {
				placingBuilding.InteractionsBlocked = false;
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}
			// Forcing both ribbon clips now returns their playback data, so the pool can warm
			// their items before the clips play; the warm-up is not awaited.
			var spawnRibbonForce = professional.animationPlayer.ForceNext("spawn_ribbon");
			var scisorsForce = professional.animationPlayer.ForceNext("scissors_open_building");
			RuntimePeopleItemPool.Mono.WarmUpItems(new []{ spawnRibbonForce, scisorsForce }.ToList()).AsPromise();

			// The worker stays Busy until the items are passed and it starts disappearing.
			worker.model.Status = OccupationStatus.Busy;

			flowLogicState = FlowLogicState.WorkerAppearing;

			if(professionalView == null || professionalView.gameObject == null) {
				placingBuilding.InteractionsBlocked = false;
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}
			// The professional faces the camera until this follow is cancelled once the worker is
			// placed.
			var professionalLookingAtCamera = professionalView.transform.FollowTarget(() => camera.transform.position);
			professionalView.PlayAnimation("idle", "idle");

			yield return FocusBuildingWaypoints(placingBuilding.PlayerBuildingEntity);

			DoGetFocus();
			var workerPos = workerWaypoint.position;
			if(workerView == null || workerView.gameObject == null) {
				placingBuilding.InteractionsBlocked = false;
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}
			var workerTransform = workerView.gameObject.transform;
			// The worker is teleported onto its waypoint before its appear clip starts.
			workerTransform.position = workerPos;

			ICancelablePromise profFollowsWorker = null;
			professionalLookingAtCamera.TryCancel();

			// WorkerArrivalSelector picks the appear clip; its WITH_ITEMS tag later decides both
			// the waiting and whether items are parented to the worker.
			workerArrivalPlaybackInfo = workerMecanimPlayer.ForceNextStrict(
				"appear",
				WorkerArrivalSelector
			);

			IPromise<NPCHumanoid> workerArrival = workerView.HumanAppears(
				() => workerWaypoint.position,
				()=>professionalView.transform.position);

			var defaultName = AnimatorSettings.Instance.GetByName(
				workerAnimatorStateTracker.animator.runtimeAnimatorController.name).defaultState;

			// This chain is not yielded and runs alongside the rest. It waits for the worker's
			// animator to reach its default state and then for the professional to be within 16
			// units of the worker's head. The professional then greets and follows the worker
			// until within 10 units, and the follow is cancelled at that point.
			professionalView.PlayAnimation("idle", "idle").
				Then(x => workerAnimatorStateTracker.WaitForTransitionEnd(defaultName).Transform(x)).
				Then(proff => PromiseHelpers.WhenFunc(() => {
					var workerHeadTransform = workerView.view.outfitter.GetBoneByPosition(
						PeopleItemPosition.Head);
					var dist = Vector3.Magnitude(proff.transform.position-workerHeadTransform.position);
					bool near = dist<=16;
					return near;
				}).Transform(proff)).
				ThenPerformAction(proff => {
					professionalView.PlayAnimation("meet_greet", "idle");
					profFollowsWorker = proff.FollowTarget(workerView);
				}).
				Then(proff => PromiseHelpers.WhenFunc(() => {
					var workerHeadTransform = workerView.view.outfitter.GetBoneByPosition(
						PeopleItemPosition.Head);
					var dist = Vector3.Magnitude(proff.transform.position-workerHeadTransform.position);
					bool near = dist<=10;
					return near;
				}))
				.Done(() => {
					if(profFollowsWorker != null) {
						profFollowsWorker.Cancel();
					}
				});

			workerArrivesHoldingItems = workerArrivalPlaybackInfo.HasTag(GameTags.WITH_ITEMS);
			// Without items in hand the flow waits for the arrival plus half a second; with items,
			// PassingItems starts right away.
			if(!workerArrivesHoldingItems) {
				yield return workerArrival;
				yield return new WaitForSeconds(0.5f);
			}

			yield return PassingItems();
			
			var profTracker = professionalView.GetComponentQuick<NpcHeadTracker>();
			var workerTracker = workerView.GetComponentQuick<NpcHeadTracker>();
			// Head tracking is turned off on both characters before they turn to the camera over
			// 0.3 seconds.
			if(profTracker != null)
				profTracker.trackEnabled = false;
			if(workerTracker != null)
				workerTracker.trackEnabled = false;

			parallel.Add(professionalView.transform.HorizontalLookAt(
				() => camera.transform.position, .3f));
			parallel.Add(workerTransform.HorizontalLookAt(
				() => camera.transform.position, .3f));
			yield return parallel.GroupRunner();
			// The group is cleared after each run so the next group starts empty.
			parallel.Clear();

			parallel.Add(professionalView.PlayAnimation("yeah", "idle"));
			yield return parallel.GroupRunner();
			parallel.Clear();

			// The bubble is disposed by its own close event rather than right after Close.
			contextBubble.Events.AddEvent(uGUIObject.EVENT_CLOSE, x => {
				x.Dispose();
			});
			contextBubble.Close(true);

			 // The worker's view is despawned once its disappear animation completes; this is not
			 // awaited.
			 workerView.HumanDisappears().Done((work) => {
				worker.TryDespawnView();
			});
			worker.model.Status = OccupationStatus.Free;

			/// RIBBON CUT	
			flowLogicState = FlowLogicState.SpawningRibbon;

			// transform.forward has unit length, so this point is one unit from the professional
			// against the building's facing direction.
			var lookAtPos = professionalView.transform.position - placingBuilding.PlacingWrapper.BuildingModelGameObject.transform.forward;
			professionalView.HorizontalLookAt(() => lookAtPos, .2f).Then(
				x => x.PlayAnimation("spawn_ribbon", "idle")
			);

			// When visuals are stopped, the camera view is only rebuilt; otherwise the camera
			// zooms to size 0.8.
			if(VisualsStopped) {
				InitCameraPointView();
			} else {
				ZoomToConstructionBeforeCutRibbon();
			}

			placingBuilding.PlacingWrapper.constructionProcessor.RemoveConstruction().AsPromise();

			yield return new WaitForSeconds(1f);

			flowLogicState = FlowLogicState.WaitingForGesture;
			FlowState = FlowState.WaitingForUserInput;

			ItemCollectionEntity collection = flow.ItemCollectionEntity;
			ItemEntity profEntity = (collection != null && collection.Award != null ? collection.Award.Item.AsItem() : null);
			CameraBlocker.Temporary rotateBlock = CameraControl.Mono.Blocker.Ticket(CameraBlockFlags.Rotate);
			// Camera rotation is blocked by a ticket while RibbonCut is polled once per frame;
			// disposing the ticket releases the block. RibbonCut is only ever set to true, so a
			// cut made earlier ends the loop at once.
			while(!RibbonCut) {
				yield return null;
			}
			rotateBlock.Dispose();

			if(!VisualsStopped) {
				CreateBlockUI();
			}
			
			
			Unfollow(false);
			// After the cut, the zoom widens from 0.8 to 1.
			ZoomToConstruction(1f);
			FlowState = FlowState.Running;
			flowLogicState = FlowLogicState.CuttingRibbon;
			yield return professionalView.PlayAnimation("scissors_open_building", "idle");
			yield return professionalView.HorizontalLookAt(() => CameraControl.Mono.transform.position, .3f);

			flowLogicState = FlowLogicState.YouDaMan;
			yield return professionalView.PlayAnimation("you_da_man", "idle");

			CameraPointViewByLiveBounds view = CameraPointViewByLiveBounds.Get(NeedFollow);
			
			// The follow-up view is applied only when the building reports a non-negative result
			// for it.
			if(placingBuilding.FocusOnBuildingAfterConstructionPointView(view) >= 0) {
				ViewTo(view);
			}

			CityResources cityResources = placingBuilding.PlayerBuildingEntity.CalculateCityEffect();
			placingBuilding.BuildingIconManager.FlyResources(cityResources);
			placingBuilding.BuildingIconManager.LaunchOpenEffect(false, CurrencyType.Coins);
			professionalView.PlayAnimation("run", "idle");

			// The professional fades out over 2 seconds while running to the entrance, and its
			// view is despawned on arrival.
			AlphaComponent.Fade(professionalView.gameObject, 1f, 0f, 2f);
			yield return BRARIMEX.Promise.Yield(professional.engine.RunToWaypointNew(entranceWaypoint).
			Tap(
				prof => professional.TryDespawnView()
			));

			// Interactions are unblocked and the state set to Finished before the hire is
			// attempted, so a failed hire still leaves the building usable.
			placingBuilding.InteractionsBlocked = false;

			FlowState = FlowState.Finished;
			cameraPointView = null;

			// Award
			if(!GameState.Hire(flow.ItemCollectionEntity)) {
				Fail(UNABLE_HIRE_PROFESSIONAL);
				yield break;
			}
			ContractService.AdvanceConstruction(playerBuilding);

			BuildingOpeningFlowService.Terminate();
			RemoveBlockUI();
			Unfollow(false);
			// Focus is dropped only once AITools reports the visuals broken.
			AITools.WaitForVisualsBroken().Done(DoLoseFocus);
		}

		private bool WorkerArrivalSelector(AnimationPlaybackInfo x)
		{
			// Accepts only WITH_ITEMS clips, and for a female worker also rejects PUSH_CART ones.
			// For example, a clip tagged WITH_ITEMS and PUSH_CART is accepted for a male worker
			// but rejected for a female one.
			var npcHum = this.workerView.RuntimeNpc;

			if(npcHum != null) {
				var worker = npcHum as RuntimeWorker;
				if(worker != null) {
						return (worker.Gender == NpcGender.Female) ?
						(x.HasTag(GameTags.WITH_ITEMS) && !x.HasTag(GameTags.PUSH_CART)) :
						x.HasTag(GameTags.WITH_ITEMS);
				}
				return x.HasTag(GameTags.WITH_ITEMS);
			}
			return x.HasTag(GameTags.WITH_ITEMS);
		}

		private IPromise ZoomToConstructionBeforeCutRibbon()
		{
			return ZoomToConstruction(0.8f);
		}

		private IPromise ZoomToConstruction(float size)
		{
			// The point view is created lazily. Setting min and max to the same value pins the
			// zoom, so 0.8 and 1 give two fixed framings.
			if(cameraPointView == null)
				InitCameraPointView();
			cameraPointView.SetMinMaxSize(size, size);
			return ViewTo(cameraPointView);
		}

		private void InitCameraPointView()
		{
			// An existing view is reset and refilled rather than replaced, so later zooms keep
			// acting on the same object.
			if(cameraPointView != null) {
				cameraPointView.Reset();
			} else {
				cameraPointView = new CameraPointViewByLivePoints();
				cameraPointView.UseZoneUI = true;
			}
			var focuser = new BuildingFocuser();
			// The professional and entrance waypoints stand in as humanoids, so the framing covers
			// both the meeting spot and the exit route.
			focuser.AddFakeHumanoid(professionalWaypoint);
			focuser.AddFakeHumanoid(entranceWaypoint);
			focuser.LookAtBuilding(placingBuilding, 10f, -45f);
			focuser.FillPointView(cameraPointView);
			cameraPointView.SetMinMaxSize(1f, 1f);
		}

		public bool RibbonCut { get; protected set; }
		public void ClickCutRibbon()
		{
			// Setting the flag ends the polling loop in ExecuteFlow; the professional's context
			// window is closed if one is open.
			RibbonCut = true;
			uGUIProfContextWindow window = WindowRegistry.Mono.GetWindow<uGUIProfContextWindow>();
			if(window != null) {
				window.Close(true);
			}
		}
		public void OnSwipe(SwipeGesture gesture)
		{
			// Swipes count only during the ribbon wait, and both the start and end screen points
			// must ray-hit the building bounds; the rays are drawn for two seconds for debugging.
			if(flowLogicState != FlowLogicState.WaitingForGesture)
				return;

			Bounds bounds = placingWrapper.objectWithBounds.Value;
			Ray ray = CameraControl.Mono.camera.ScreenPointToRay(gesture.Position);
			Debug.DrawRay(ray.origin, ray.direction * 1000, Color.cyan, 2.0f);
			if(!bounds.IntersectRay(ray))
				return;

			ray = CameraControl.Mono.camera.ScreenPointToRay(gesture.StartPosition);
			Debug.DrawRay(ray.origin, ray.direction * 1000, Color.yellow, 2.0f);
			if(!bounds.IntersectRay(ray))
				return;

			ClickCutRibbon();
		}

		protected override void DoLoseFocus()
		{
			base.DoLoseFocus();
			// Removes the repulsion area and block clocks that DoGetFocus and DoReceiveClick
			// create.
			RemoveRepulsionArea();
			RemoveBlockClocks();
			Unfollow(false);
		}

		protected override void DoGetFocus()
		{
			base.DoGetFocus();
			WindowService.FinderController.Layout = uGUIFinderController.LayoutType.None;
			// During the ribbon wait, focus returns to the 0.8 zoom; otherwise it frames the
			// building waypoints. The repulsion area and clocks are created only after the camera
			// move completes.
			if(flowLogicState == FlowLogicState.WaitingForGesture) {
				var flow = BuildingOpeningFlowService.Mono;
				ItemCollectionEntity factory = flow.ItemCollectionEntity;

				ItemEntity factoryEntity = factory != null && factory.Award != null ? factory.Award.Item.AsItem() : null;

				ZoomToConstructionBeforeCutRibbon().AsPromise().Done(() => {
					CreateRepulsionArea();
					CreateBlockClocks();
				});
			} else {
				FocusBuildingWaypoints(playerBuilding).AsPromise().Done(() => {
					CreateRepulsionArea();
					CreateBlockClocks();
				});
			}
		}

		public override void DoReceiveClick()
		{
			// Re-zooms for the cut only when the building is focused and the flow is waiting for
			// the gesture.
			if(!placingBuilding.BuildingIconManager.Focuser.IsFocused)
				return;
			if(flowLogicState != FlowLogicState.WaitingForGesture)
				return;

			ZoomToConstructionBeforeCutRibbon().AsPromise().Done(() => {
				CreateRepulsionArea();
				CreateBlockClocks();
			});
		}

		/// <summary>
		/// Steps of the sequence; the gesture, click and focus handlers check for
		/// WaitingForGesture.
		/// </summary>
		public enum FlowLogicState
		{
			None,
			GettingWorker,
			WorkerAppearing,
			ThrowingItems,
			SpawningRibbon,
			WaitingForGesture,
			CuttingRibbon,
			YouDaMan,
			ProfRunningIn,
			BuildingOpened,         
		}
	}
}
