/*
 * Base class for focus-driven flows attached to a player building, plus null-tolerant extension
 * helpers. The constructor resolves the building's placing object, wrapper, focuser, camera and
 * NPC services from the PlayerBuilding. Callers run Initialize once, which moves FlowState from
 * None through Initializing to Initialized around the subclass's DoInitialize. They then call
 * Start, which runs DoStart only if initialization succeeded; subclasses set FlowProcess and
 * FlowState from there. Focus callbacks toggle VisualsStopped, Stop sets both stop flags, and Fail
 * records a reason and blurs the focuser. Protected helpers hold one disposable handle each for
 * repulsion, UI blocking and clock hiding, and move the camera by following in tutorial mode or
 * viewing otherwise.
 */
namespace Brineria.Game.AI
{
	using System;
	using System.Collections;
    using System.Collections.Generic;
	using UnityEngine;
	using CityBuilder.Buildings.Data;
	using Brineria.Game.UI;
	using Brineria.Game.Waypoints;
	using CityBuilder.Buildings.Wrappers;
	using Promises;
	using Brineria.Game.AI.Managers;
	using BRARIMEX;
	using BRARIMEX.ServiceLocation;

	public abstract class FlowFocusObject : FocusObject, IHaveName
	{
		/// <summary>
		/// These are reason strings for rejections and for Fail; Initialize itself uses
		/// ALREADY_INITIALIZED.
		/// </summary>
		public const string ALREADY_INITIALIZED = "ALREADY_INITIALIZED";
		public const string UNABLE_TO_GET_WORKER = "UNABLE_TO_GET_WORKER";
		public const string UNABLE_TO_GET_PLAYER = "UNABLE_TO_GET_PLAYER";
		public const string UNABLE_TO_GET_PROFESSIONAL = "UNABLE_TO_GET_PROFESSIONAL";
		public const string FAILED_WAYPOINT_INITIALIZATION = "FAILED_WAYPOINT_INITIALIZATION";
		public const string NO_BUILDING_OPENING_FLOW = "NO_BUILDING_OPENING_FLOW";

		public Waypoint Waypoint;

		[ViewField]
		public string Name
		{
			// Delegates to the subclass's GetName, which is also the prefix of Initialize's
			// rejection message.
			get { return GetName(); }
		}

		[ViewField]
		public bool Failed { get; private set; }

		/// <summary>
		/// Subclasses set this in DoStart to the cancelable promise that wraps their ExecuteFlow
		/// coroutine.
		/// </summary>
		public ICancelablePromise FlowProcess;

		public BuildingEntity buildingEntity;

		[HideInInspector]
		public IPlacingBuilding placingBuilding;

		[HideInInspector]
		public PlacingWrapper placingWrapper;

		public PlayerBuilding playerBuilding;

		[HideInInspector]
		public UIConstructionFocus uiConstructionFocus;

		private RepulsionArea repulsion;
		private IDisposable lookThru;
		private IDisposable blockUI;
		private IDisposable blockClocks;
		
		protected Waypoint professionalWaypoint;
		protected Waypoint workerWaypoint;
		protected Waypoint entranceWaypoint;
		protected Waypoint spawnWaypoint;

		protected Transform cameraTransform;
		protected CameraControl camera;
		protected NpcManager npcManager;
		protected NpcCityManager npcCityManager;
		protected FocusScope focusScope;

		/// <summary>
		/// Holds the view last passed to camera.Follow, so Unfollow can release that same view.
		/// </summary>
		private ICameraPointView follow;
		

		public FlowState FlowState { get; set; }

		protected Brineria.Collections.GameQueue Queue
		{
			get { return Brineria.UI.WindowSystem.Mono.Queue; }
		}

		[ViewField]
		public bool LogicStopped { get; protected set; }

		[ViewField]
		public bool VisualsStopped { get; set; }

		public abstract string GetName();
		protected abstract IPromise DoInitialize();

		protected List<IEnumerator> parallel = new List<IEnumerator>();

		public string FailureReason { get; protected set; }

		/// <summary>
		/// These are the values returned by GetName overrides. A value need not match its member
		/// name, e.g. FlowProfArriveTrain is "ProfArriveTrain".
		/// </summary>
		public static class Names
		{
			public const string FlowBuildingDropper = "BuildingDropper";
			public const string FlowConstructionAppears = "FlowBuildingConstructionAppears";
			public const string FlowConstructionSpeedup = "FlowConstructionSpeedup";
			public const string FlowHiringProfessional = "FlowHiringProfessional";
			public const string FlowItemContractCollection = "FlowItemContractCollection";
			public const string FlowItemContractOffer = "FlowItemContractOffer";
			public const string FlowItemContractSpeedup = "FlowItemContractSpeedup";
			public const string FlowItemContractStart = "FlowItemContractStart";
			public const string FlowMeetTheBoundProfessional = "FlowMeetTheBoundProfessional";
			public const string FlowMeetTheGreetingNPC = "FlowMeetTheGreetingNPC";
			public const string FlowPetInteraction = "FlowPetInteraction";
			public const string FlowProfessionalArrives = "FlowProfessionalArrives";
			public const string FlowProfessionalBuildingConstructionAppears = "FlowProfessionalBuildingConstructionAppears";
			public const string FlowProfWaitingForItems = "FlowProfWaitingForItems";
			public const string FlowContractLaunch = "FlowContractLaunch";
			public const string FlowUseProfessional = "FlowUseProfessional";
			public const string FlowUnlockTerritoryAssist = "FlowUnlockTerritoryAssist";
			public const string FlowProfArriveTrain = "ProfArriveTrain";
			public const string FlowUnlockTerritory = "FlowUnlockTerritory";
			public const string FlowProfTaxiLeave = "FlowProfTaxiLeave";
			public const string FlowHelpCitizenStart = "FlowHelpCitizenStart";
			public const string FlowHelpCitizenContractOffer = "FlowHelpCitizenContractOffer";
			public static string FlowBarterContractStart = "FlowBarterContractStart";
			public static string FlowBarterContractFinish = "FlowBarterContractFinish";
			public static string FlowFishingContractStart = "FlowFishingContractStart";
			public static string FlowFishingContractFinish = "FlowFishingContractFinish";
			public static string FlowFocusToBuildingAssist = "FlowFocusToBuildingAssist";
			public static string FlowMultipleFocusToBuildingAssist = "FlowMultipleFocusToBuildingAssist";
			public static string FlowAssistHeihei = "FlowAssistHeihei";
			public static string FlowHeiheiSave = "FlowHeiheiSave";
			public static string FlowHungryGuySetHeiheiOnTree = "FlowHungryGuySetHeiheiOnTree";
		}		

		/// <summary>
		/// Leaves every building, camera and service reference null; only the other constructor
		/// resolves them.
		/// </summary>
		public FlowFocusObject() {}
		public FlowFocusObject(PlayerBuilding playerBuilding)
		{
			FlowState = FlowState.None;
			this.playerBuilding = playerBuilding;

			// Every field below derives from the building object that UIBuildingControl finds for
			// this PlayerBuilding, so that lookup has to succeed first.
			placingBuilding = UIBuildingControl.ByEntity(playerBuilding).BuildingObject;
			placingWrapper = placingBuilding.PlacingWrapper;

			camera = CameraControl.Mono;
			buildingEntity = playerBuilding.GetBuilding();

			npcManager = Services.Get<NpcManager>();
			npcCityManager = Services.Get<NpcCityManager>();

			uiConstructionFocus = placingBuilding.BuildingIconManager.Focuser;
			cameraTransform = camera.transform;
		}

		public virtual IPromise Initialize()
		{
			// Only a fresh flow may initialize; a second call rejects with ALREADY_INITIALIZED
			// without changing any state.
			if (FlowState != FlowState.None)
			{
				return Defer.Reject(ALREADY_INITIALIZED);
			}

			// A separate Deferred is returned so callers get the message built below instead of
			// DoInitialize's own rejection value.
			var deferred = new Deferred();

			FlowState = FlowState.Initializing;
			DoInitialize()
				.Tap(() =>
				{
					FlowState = FlowState.Initialized;
					deferred.Resolve();
				})
				.Catch((object s) =>
				{
					// State still becomes Initialized on failure, and CanStart then refuses the
					// flow through Failed.
					FlowState = FlowState.Initialized;
					Failed = true;
					// For example, FlowContractLaunch failing its check rejects with
					// "FlowContractLaunch UNABLE_TO_OPEN_CONTEXT_WINDOW".
					deferred.Reject(Name + " " + FailureReason);
				});

			return deferred;
		}

		public bool SoftFocusLose { get; set; }

		public virtual void Stop()
		{
			LogicStopped = true;
			VisualsStopped = true;
		}

		public void Start()
		{
			// Silently does nothing before initialization finishes, after a failure, or once
			// FlowState has moved past Initialized.
			if (!CanStart()) return;
			DoStart();
		}

		public bool CanStart()
		{
			return FlowState == FlowState.Initialized && !Failed;
		}

		/// <summary>
		/// Overrides that don't call base leave LogicStopped as it was.
		/// </summary>
		protected virtual void DoStart()
		{
			LogicStopped = false;
		}

		protected override void GotFocus(FocusScope scope)
		{
			base.GotFocus(scope);
			// The scope is stored before the hook runs, so DoGetFocus and DoLoseFocus overrides
			// can read focusScope.
			focusScope = scope;
			DoGetFocus();
		}

		protected override void LostFocus(FocusScope scope)
		{
			base.LostFocus(scope);
			focusScope = scope;
			DoLoseFocus();
		}

		public override bool CanLoseFocus(FocusScope scope, object other)
		{
			if (!base.CanLoseFocus(scope, other)) return false;
			// Once the base check passes, a finished flow always lets focus go, while an
			// unfinished one refuses while the HUD is in tutorial mode.
			if (FlowState == FlowState.Finished) return true;
			return !Brineria.Game.UI.uGUI.Windows.HUDWindow.Mono.IsTutorial;
		}

		public virtual void DoReceiveClick()
		{
			// Clicks after the flow has finished are ignored; otherwise a click re-applies the
			// focus visuals.
			if (FlowState == FlowState.Finished) return;

			DoGetFocus();
		}

		protected virtual void DoGetFocus()
		{
			VisualsStopped = false;
		}

		protected virtual void DoLoseFocus()
		{
			VisualsStopped = true;
		}

		protected virtual void OnFail() {}
		protected void Fail(string reason)
		{
			// The flags are set before OnFail so that an override already sees Failed and
			// FailureReason.
			Failed = true;
			FailureReason = reason;

			OnFail();

			if (uiConstructionFocus != null && uiConstructionFocus.IsFocused)
			{
				uiConstructionFocus.Blur();
			}
		}

		public bool AssignToBuilding(bool silent = false)
		{
			if (placingBuilding == null) return false;

			// Uses the building's Focuser() result rather than the uiConstructionFocus field, and
			// returns false if the building or its focuser is missing.
			var uiConstructionFocus = placingBuilding.Focuser();

			if (uiConstructionFocus == null) return false;

			uiConstructionFocus.AssignFlowFocus(this, silent);

			return true;
		}

		#region Repulsion & Non-skip-able

		protected void CreateRepulsionArea()
		{
			// Disposing the previous handle first means this field holds at most one repulsion
			// area; the UI block and clock helpers below follow the same pattern.
			repulsion.TryDispose();
			repulsion = AITools.BuildingRepulsionArea(playerBuilding);
		}

		protected void CreateRepulsionArea(RepulsionArea.RepulsionAreaCoverage coverage, Predicate<Collider> predicate = null)
		{
			repulsion.TryDispose();
			repulsion = RepulsionArea.Create(playerBuilding, coverage, predicate);
		}

		protected void RemoveRepulsionArea()
		{
			repulsion.TryDispose();
		}

		protected void CreateBlockClocks()
		{
			blockClocks.TryDispose();
			blockClocks = AITools.CreatureWorldClockHide();
		}

		protected void RemoveBlockClocks()
		{
			blockClocks.TryDispose();
		}

		protected void CreateBlockUI()
		{
			blockUI.TryDispose();
			blockUI = AITools.BlockUI(playerBuilding);
		}

		protected void RemoveBlockUI()
		{
			blockUI.TryDispose();
		}

		#endregion


		#region Camera Actions

		/// <summary>
		/// In tutorial mode the camera tracks a view continuously; otherwise it moves to the view
		/// once.
		/// </summary>
		protected virtual bool NeedFollow { get { return Brineria.Game.UI.uGUI.Windows.HUDWindow.Mono.IsTutorial; } }

		protected IPromise ViewTo(ICameraPointView viewTo)
		{
			// Any previous follow target is released first, so only one view is followed at a
			// time.
			Unfollow();
			if (NeedFollow)
			{
				// The view is kept in follow so a later Unfollow can detach it.
				camera.Follow(follow = viewTo);
				return CameraService.WaitForFollowComplete();
			}
			else
			{
				camera.ViewTo(viewTo, true, false);
				return CameraControl.Mono.WaitForMotionComplete();
			}
		}

		protected IPromise ViewTo(Vector3? point = null, Vector3? direction = null, float? distance = null)
		{
			Unfollow();

			// This check comes after Unfollow because Unfollow itself skips a null camera.
			if (camera == null) return Defer.Reject();

			CameraPointView.Anonymous viewTo = NeedFollow 
				? new CameraPointView.Anonymous() 
				: CameraPointView.Anonymous.Lazy;

			// Missing arguments default to the camera's current values, and the default distance
			// is measured to p. So ViewTo(direction: d) keeps the current point and distance and
			// only turns the camera.
			Vector3 p = point ?? camera.GetViewPoint();
			var code = CameraService.ViewToPoint(
			                 viewTo, 
			                 p, 
			                 direction ?? camera.GetDirection(), 
			                 distance ?? camera.GetDistance(p)
			                 );

			// A negative code from CameraService.ViewToPoint rejects without calling ViewTo.
			if (code < 0) return Defer.Reject();
			
			return ViewTo(viewTo);
		}

		protected virtual void Unfollow(bool force = false)
		{
			// In tutorial mode nothing is released unless force is set, and follow keeps its
			// value.
			if (!force && Brineria.Game.UI.uGUI.Windows.HUDWindow.Mono.IsTutorial) return;
			if (camera != null) camera.Unfollow(follow);
			follow = null;
		}

		protected IEnumerator FocusBuildingWaypoints(PlayerBuilding playerBuildingEntity)
		{
			var viewTo = CameraPointViewByLivePoints.Get(NeedFollow);
			// The live-point view is first filled from the building's waypoints, and then the
			// camera moves to it through ViewTo.
			yield return AITools.FocusBuildingWaypointsPointView(viewTo, playerBuildingEntity).AsPromise();

			yield return ViewTo(viewTo);
		}

		protected void LockFollow(float maxDeltaEulerY = 45f)
		{
			// Applies only while following, that is in tutorial mode, and sets the follow limits'
			// maxDeltaEulerY, 45 by default.
			if (!NeedFollow) return;
			if (camera == null || camera.followLimits == null) return;
			camera.followLimits.maxDeltaEulerY = maxDeltaEulerY;
		}
		#endregion
	}
	
	public static class FlowFocusObjectExtensions
	{
		public static void TryStop(this FlowFocusObject flowFocusObject)
		{
			if (flowFocusObject == null) return;
			flowFocusObject.Stop();
		}

		public static bool IsRunning(this FlowFocusObject flowFocusObject)
		{
			return flowFocusObject != null && flowFocusObject.FlowState == FlowState.Running;
		}

		public static void TryFocus(this FlowFocusObject flowFocusObject, FocusScope focusScope)
		{
			if (flowFocusObject == null) return;
			flowFocusObject.Focus(focusScope);
		}

		public static bool IsFocused(this FlowFocusObject flowFocusObject)
		{
			// Counts a flow as focused whenever its visuals are not stopped, a flag that
			// DoGetFocus and DoLoseFocus toggle.
			return flowFocusObject != null && !flowFocusObject.VisualsStopped;
		}

		public static bool IsFinishedOrBroken(this FlowFocusObject flowFocusObject)
		{
			// A null flow counts as finished, so a caller that has dropped its reference still
			// passes this check.
			return flowFocusObject == null || flowFocusObject.FlowState == FlowState.Finished || flowFocusObject.Failed;
		}
	}
}
