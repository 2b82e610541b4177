/*
 * Drives one NPC through a single active behavior at a time. Callers queue a description with
 * SetNextBehavior, and ApplyNextBehavior swaps it in by stopping the current behavior, storing the
 * new one and then running setup for its state. Setup and teardown are switches on the
 * description's State that reset the humanoid, stop the movement engine, attach vehicles or bones
 * and swap the Animator controller. They then Initialize or Deinitialize the description and
 * register or unregister the NPC with NPCBehaviorManager. Job behaviors run as a coroutine that
 * walks the NPC to its waypoint before starting the work animation and interaction.
 */
using System;
using System.Collections;
using System.Linq;
using CityBuilder.Buildings.Wrappers;
using Brineria.Data;
using Brineria.Game.AI;
using Brineria.Game.AI.Outfit;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.UI.uGUI;
using MonobehaviorExtensions;
using Newtonsoft.Json;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game
{
	public class NpcBehaviorController
	{
		/// <summary>
		/// Stamped with GameTime.UnixTime() each time a CustomAction behavior is set up; other
		/// states leave it unchanged.
		/// </summary>
		public System.TimeSpan timeLastAction;

		public bool canDoInteraction = true;

		[HideInInspector]
		public RuntimeNpc RuntimeNpc { get; set; }

		[ViewField]
		public BehaviorActionDescription CurrentBehavior { get; protected set; }
		/// <summary>
		/// Held until ApplyNextBehavior consumes it; while switching is locked it stays queued
		/// instead of being cleared.
		/// </summary>
		public BehaviorActionDescription NextBehavior { get; protected set; }

		/// <summary>
		/// Only queues the description; nothing stops or starts until ApplyNextBehavior runs, and a
		/// second call before that replaces the first.
		/// </summary>
		public void SetNextBehavior( BehaviorActionDescription behavior )
		{
			NextBehavior = behavior;
		}

		public void ApplyNextBehavior() {
			// Returning here leaves both CurrentBehavior and the queued NextBehavior untouched, so
			// a later call made after unlocking still applies it.
			if( LockBehaviorSwitching )
				return;
			ChangeBehavior( NextBehavior );
			// Cleared after the switch, so a repeated ApplyNextBehavior call passes null, which
			// stops the current behavior and leaves none active.
			NextBehavior = null;
		}

		/// <summary>
		/// While true, ApplyNextBehavior and SetBehavior do nothing; SetBehaviorSilent still
		/// replaces the current behavior.
		/// </summary>
		public bool LockBehaviorSwitching { get; set; }

		/// <summary>
		/// Replaces CurrentBehavior without stopping the old one, running setup, calling Initialize
		/// or registering with the manager, so none of the side effects in SetBehavior or
		/// StopBehavior occur.
		/// </summary>
		public void SetBehaviorSilent( BehaviorActionDescription behavior )
		{
			CurrentBehavior = behavior;
		}

		/// <summary>
		/// Teardown comes first so the old behavior's drag flags, car parenting or busy waypoint
		/// are undone before the new setup runs; the new value is stored even when SetBehavior then
		/// returns early on null or lock.
		/// </summary>
		protected void ChangeBehavior( BehaviorActionDescription behavior )
		{
			StopBehavior( CurrentBehavior );
			CurrentBehavior = behavior;
			SetBehavior( behavior );
		}

		private void SetBehavior(BehaviorActionDescription behavior)
		{
			// A null behavior gets no Initialize and no registration; through ChangeBehavior this
			// leaves the NPC with no current behavior.
			if(behavior == null)
				return;
			if( LockBehaviorSwitching )
				return;
			switch( behavior.State ) {
				case NpcBehaviorState.None:
					break;
				// Custom actions are treated as job behaviors; ApplyJobBehavior casts the
				// description to JobBehaviorDescription.
				case NpcBehaviorState.CustomAction:
					timeLastAction = GameTime.UnixTime();
					ApplyJobBehavior( behavior );
					break;
				case NpcBehaviorState.Autonomous:
					break;
				// Dragging hides the NPC icon, makes this NPC the one NpcDragManager tracks, halts
				// movement, shows the drop spot, disables building highlights and focuses on the
				// NPC; StopBehavior's Dragged case reverses these.
				case NpcBehaviorState.Dragged: {
						RuntimeNpc.npcViewSettings.RemoveIcon();
						NpcDragManager.DraggedNpc = RuntimeNpc;
						RuntimeNpc.humanoid.ActivateDrag(true);
						RuntimeNpc.engine.Stop();
						PeopleView.Spot.TrySetActive( true );
						RuntimeNpc.humanoid.Activity = Activity.BeingDragged;
						UIBuildingControl.DisableHighlight();
						RuntimeNpc.Focuser.Focus();
						break;
					}
				// Swaps the Animator controller and may change the outfit, raises the turn speed,
				// then resets the humanoid, marks it busy and stops the engine.
				case NpcBehaviorState.Flow:
					AssignFlowController( behavior );
					SetFlowParameters( behavior );
					RuntimeNpc.humanoid.Reset();
					RuntimeNpc.humanoid.IsBusy = true;
					RuntimeNpc.engine.Stop();
					break;
				// Like Flow, but picks a gender-specific citizen controller and sets no flow
				// parameters.
				case NpcBehaviorState.FakeFlow:
					AssignCitizenController( behavior );
					RuntimeNpc.humanoid.Reset();
					RuntimeNpc.humanoid.IsBusy = true;
					RuntimeNpc.engine.Stop();
					break;
				case NpcBehaviorState.Driving:
					// A Driving description of another type still blocks pick-up and stops the
					// engine, but skips seating and the controller change.
					var driverBehavior = behavior as DriverBehaviorDescription;
					RuntimeNpc.AllowPickUp = false;
					RuntimeNpc.engine.Stop();
					if(driverBehavior != null)
					{
						RuntimeNpc.peopleView.SitInCar(driverBehavior.vehicleView);
						// Parenting to the driver bone makes the NPC move with the vehicle, and
						// StopBehavior's Driving case clears that parent; the vehicle also keeps
						// the NPC's Animator as its driverAnimator.
						RuntimeNpc.GameObject.transform.ChildTo( driverBehavior.vehicleView.driverBone );
						driverBehavior.vehicleView.driverAnimator = RuntimeNpc.GameObject.GetComponent<Animator>();
						AssignDriverController( driverBehavior );
					}
					break;
				case NpcBehaviorState.Construction:
					RuntimeNpc.humanoid.Reset();
					RuntimeNpc.humanoid.view.CanBeRepulsed = false;
					RuntimeNpc.humanoid.IsBusy = true;
					RuntimeNpc.engine.Stop();
					var constructionBehaviorDescription = behavior as ConstructionBehaviorDescription;
					AssignConstructionWorkerController( constructionBehaviorDescription );
					break;
				default:
					// An unknown state throws before Initialize and RegisterBehavior, after
					// ChangeBehavior has already replaced CurrentBehavior.
					throw new ArgumentOutOfRangeException( "state" );
			}
			// Reached for every handled state, including None and Autonomous, so those are still
			// initialized and registered.
			behavior.Initialize();
			RegisterBehavior();
		}

		private void ApplyJobBehavior( BehaviorActionDescription behavior )
		{
			RuntimeNpc.humanoid.Reset();
			RuntimeNpc.humanoid.IsBusy = true;
			RuntimeNpc.engine.Stop();
			var jobBehavior = (behavior as JobBehaviorDescription);
			// Jobs tagged as customer jobs run as a contract-offer flow bound to the job's
			// building, NPC and waypoint instead of the coroutine; the flow is assigned to the
			// building only when the NPC is not camera-focused.
			if( TagUtility.HasTag( jobBehavior.runtimeJob.playerJob.JobEntity, GameTags.CUSTOMER_JOB ) ) {
				var flow = new FlowHelpCitizenContractOffer( jobBehavior.runtimeJob.playerJob.Building, RuntimeNpc, jobBehavior.runtimeJob.waypoint );
				flow.AssignToBuilding( !RuntimeNpc.Focuser.IsFocused );
				RuntimeNpc.SetFlow( flow );
			} else {
				// The coroutine is started through AsPromise and not awaited, so this method
				// returns while the NPC may still be running to the waypoint.
				SetJobBehavior( jobBehavior ).AsPromise();
			}
		}

		protected void StopBehavior( BehaviorActionDescription behavior )
		{
			if(behavior == null)
				return;
			// Flow, FakeFlow and Construction need no state-specific teardown here; every non-null
			// behavior still gets Deinitialize, leaves its group and is unregistered.
			switch( behavior.State ) {
				case NpcBehaviorState.None:
					break;
				case NpcBehaviorState.CustomAction:
					var jobBehavior = (behavior as JobBehaviorDescription);
					StopJobBehavior( jobBehavior );
					break;
				case NpcBehaviorState.Autonomous:
					break;
				case NpcBehaviorState.Dragged:
					{
						NpcDragManager.DraggedNpc = null;
						RuntimeNpc.humanoid.ActivateDrag( false );
						PeopleView.Spot.TrySetActive( false );
						UIBuildingControl.EnableHighlight();
						// Outfit slots are emptied when a drag ends; if the camera is focused on
						// this NPC, following resumes, and the mood icon replaces the icon removed
						// when dragging began.
						RuntimeNpc.outfitter.EmptyAllSlots();
						if( RuntimeNpc.Focuser.IsFocused ) {
							RuntimeNpc.peopleView.Follow( true, false );
						}
						RuntimeNpc.npcViewSettings.ShowMoodIcon(RuntimeNpc.Mood);
						break;
					}
				case NpcBehaviorState.Flow:
						break;
				case NpcBehaviorState.FakeFlow:
						break;
				case NpcBehaviorState.Driving:
						RuntimeNpc.AllowPickUp = true;
						// Pick-up is re-enabled even when the GameObject is gone; unparenting and
						// unseating need the object.
						if(RuntimeNpc.GameObject != null) 
						{
							RuntimeNpc.GameObject.transform.parent = null;
							RuntimeNpc.peopleView.UnSitFromCar();
						}
						break;
				case NpcBehaviorState.Construction:
							break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			behavior.Deinitialize();
			if( behavior.groupBehavior != null )
				behavior.groupBehavior.RemoveActor( RuntimeNpc );
			UnregisterBehavior();
		}

		/// <summary>
		/// Runs as a coroutine that yields while the engine runs to the waypoint and during
		/// SmoothTransition, so the steps below happen across several frames.
		/// </summary>
		private IEnumerator SetJobBehavior( JobBehaviorDescription jobBehavior )
		{
			var runtimeJob = jobBehavior.runtimeJob;
			var waypoint = jobBehavior.runtimeJob.waypoint;
			var jobEntity = jobBehavior.runtimeJob.playerJob.JobEntity;
			var decor = waypoint.Decor;
			var interaction = jobBehavior.runtimeJob.playerJob.JobEntity.Interaction;
			var wanderer = RuntimeNpc.humanoid as NPCWandererBehaviour;

			// Slots are emptied before the wanderer check, so even an NPC without
			// NPCWandererBehaviour loses its outfit items.
			RuntimeNpc.outfitter.EmptyAllSlots();

			if( wanderer == null ) {
				Debug.Log( "RuntimeNPC has the behavior set to job behavior, but he has no NPCWandererBehaviour " + RuntimeNpc );
				yield break;
			}

			// Any drag in progress is stopped before the NPC is claimed for the job.
			NpcDragManager.Mono.StopDrag( RuntimeNpc, false );

			var asProfessional = RuntimeNpc as RuntimeProfessional;
			if( asProfessional != null ) {
				// The professional and the waypoint are marked busy here; StopJobBehavior sets
				// both back to free.
				asProfessional.model.OccupationStatus = OccupationStatus.Busy;
			}
			wanderer.DoActionByPlayerWill = true;
			wanderer.forceDoAction = true;
			waypoint.Busy = true;

			if(RuntimeNpc.Focuser.IsFocused)
			{
				// When focused, the camera views a point positioned with FollowDrop from the NPC's
				// transform and the waypoint, and then follows the NPC.
				var viewTo = CameraPointView.Anonymous.Get(false);
				AITools.FollowDrop(viewTo, wanderer.transform, waypoint);
				CameraControl.Mono.ViewTo(viewTo, true, false);
				RuntimeNpc.peopleView.Follow(true, false);
			}

			// Running is skipped when the engine's current waypoint is already this one; the run
			// is yielded so the rest waits for it.
			if( wanderer.Engine.CurrentWaypoint != waypoint ) {
				yield return wanderer.Engine.RunToWaypoint( waypoint, true, true );
			} 

			// The decor is locked and flagged active only after the run, so it stays unchanged
			// while the NPC is walking.
			decor.LockDecorAlpha( true );
			decor.HasActivity = true;

			wanderer.executor.runtimeJob = runtimeJob;
			wanderer.executor.runtimeNpc = RuntimeNpc;

			// The executor receives the job and the NPC before Execute is called with the job's
			// duration and animation.
			wanderer.executor.Execute( jobEntity.duration, jobEntity.Interaction.animation );

			if( asProfessional != null && asProfessional.Focuser.IsFocused  )
			{
				var window = WindowService.ProfContextWindow;
			}


			// Moves the NPC onto the waypoint's position and rotation before the interaction
			// starts.
			yield return SmoothTransition( waypoint, RuntimeNpc.GameObject );

			wanderer.ExecuteInteraction( interaction );

			if( waypoint.Group != null )
				waypoint.Group.InteractionBegan();

			// If the decor's current state names an attach bone found under the decor, the NPC is
			// parented to it; StopJobBehavior clears this parent.
			if( decor.CurrentStateEntity != null ) {
				if( !string.IsNullOrEmpty( decor.CurrentStateEntity.attachBone ) ) {
					var bone = decor.GameObject.transform.Search( decor.CurrentStateEntity.attachBone );
					if( bone != null ) {
						RuntimeNpc.GameObject.transform.parent = bone;
					}
				}
			}
		}

		/// <summary>
		/// Duration is the larger of half the distance and a thousandth of the rotation angle; for
		/// a 4 unit move and a 90 degree turn that is max(2, 0.09) = 2 seconds. Rotation and
		/// movement start together over that time, and the coroutine then waits it out.
		/// </summary>
		public IEnumerator SmoothTransition( Waypoint wp, GameObject gameObject )
		{
			var t = gameObject.transform;
			var from = t.position;
			var to = wp.position;
			var time = BRARIMEXMath.Max( Vector3.Distance( from, to ) * 0.5f, Quaternion.Angle( t.rotation, wp.rotation ) * 0.001f );
			t.LinearSmoothRotate( t.rotation, wp.rotation, time );
			t.LinearSmoothMove( from, to, time );
			yield return new WaitForSeconds( time );
		}

		private void StopJobBehavior(JobBehaviorDescription jobBehavior)
		{
			// Tears down what SetJobBehavior set up: cancels the executor if present, detaches the
			// NPC from any bone, frees the waypoint and the professional, and closes the work
			// widget.
			if( RuntimeNpc.humanoid.executor != null ) {
				RuntimeNpc.humanoid.executor.Cancel();
			}

			RuntimeNpc.GameObject.transform.parent = null;

			if( jobBehavior.runtimeJob != null && jobBehavior.runtimeJob.waypoint != null ) {
				jobBehavior.runtimeJob.waypoint.Busy = false;
			}

			var asProfessional = RuntimeNpc as RuntimeProfessional;
			if( asProfessional != null ) {
				asProfessional.model.OccupationStatus = OccupationStatus.Free;
			}

			DestroyWorkExecutionWidget( false );
		}

		private void DestroyWorkExecutionWidget( bool closeContext )
		{
			var wanderer = RuntimeNpc.humanoid as NPCWandererBehaviour;

			// Returns when the humanoid is not a wanderer or has no widget open; the reference is
			// cleared after Close, so later calls return early.
			var workExecutionWidget = wanderer != null ? wanderer.workExecutionWidget : null;
			if( workExecutionWidget == null ) {
				return;
			}

			// Close is given a callback that disposes the widget object once it is closed.
			workExecutionWidget.Close( true, o =>
			{
				o.TryDispose();
			} );

			wanderer.workExecutionWidget = null;

			var profWindow = WindowService.ProfContextWindow;
		}

		private void AssignCitizenController( BehaviorActionDescription behavior )
		{
			RuntimeAnimatorController controller = null;
			var animator = RuntimeNpc.HasView ? RuntimeNpc.humanoid.GetComponent<Animator>() : null;
			if( animator == null )
				return;
			// Only RuntimeCitizen NPCs with Male or Female gender get a controller; any other case
			// leaves the Animator as it is.
			var runtimeCitizen = RuntimeNpc as RuntimeCitizen;
			if( runtimeCitizen != null ) {
				switch( RuntimeNpc.Gender ) {
					case NpcGender.Male:
						controller = GetRuntimeController( "MaleController" );
						break;
					case NpcGender.Female:
						controller = GetRuntimeController( "FemaleController" );
						break;
				}
			}
			if( controller != null ) {
				ChangeRuntimeController( animator, controller );
			}
		}




		private void AssignFlowController( BehaviorActionDescription behavior )
		{
			RuntimeAnimatorController controller = null;
			Animator animator = RuntimeNpc.HasView ? RuntimeNpc.humanoid.GetComponent<Animator>() : null;

			if( animator == null )
				return;

			FlowBehaviorDescription flowBehavior = behavior as FlowBehaviorDescription;

			FlowFocusObject focusObject;
			if( flowBehavior != null)
			{
				focusObject = flowBehavior.flowFocusObject;
            }
			else
			{
				focusObject = null;
            }

			// Difficulty stays 0 for NPCs that are neither professional, citizen nor worker, which
			// skips the outfit change below.
			var difficulty = 0;
			var runtimeProf = RuntimeNpc as RuntimeProfessional;
			var citizen = RuntimeNpc as RuntimeCitizen;
			var worker = RuntimeNpc as RuntimeWorker;

			if( runtimeProf != null)
			{
				difficulty = runtimeProf.model.ProfStats.PlayerOccupationDifficulty;
			}
			else if( citizen != null)
			{
				difficulty = citizen.model.RuntimeNpcStats.PlayerOccupationDifficulty;
			}
			else if ( worker != null)
			{
				difficulty = worker.model.RuntimeNpcStats.PlayerOccupationDifficulty;
			}

			// An outfit change happens only when difficulty equals 1 and the flow targets a
			// waypoint; the category config is matched by the waypoint category's unmaskedName.
			if( difficulty == 1 && focusObject != null && focusObject.Waypoint != null )
			{
				var json = Brineria.IO.ConfigFile<NpcOutfitConfig>.LoadJSON();
				var categoryConfig =  System.Linq.Enumerable.FirstOrDefault( json.waypointCategories, c => c.type == focusObject.Waypoint.category.unmaskedName );
				if(categoryConfig != null)
				{
					var datetime = BRARIMEX.DateTimeExtensions.IsoDateTime(Services.Get<NewOfflineManager>().DateTime);

					// Times are compared as strings. When start sorts after end, the window is
					// treated as wrapping, and the config is dropped only for a time between end
					// and start: with start "C" and end "A", a time "B" drops it and a time "D"
					// keeps it.
					if ( System.String.Compare( categoryConfig.start, categoryConfig.end ) > 0 )
					{
						int ifMore = System.String.Compare( datetime, categoryConfig.start );
						int ifLess = System.String.Compare( datetime, categoryConfig.end );
						if (ifMore < 0 && ifLess > 0)
						{
							categoryConfig = null;
						}
					}
					else
					{
						// For a non-wrapping window, a time before start or after end drops the
						// config.
						int ifMore = System.String.Compare( datetime, categoryConfig.start );
						int ifLess = System.String.Compare( categoryConfig.end, datetime );
						if (ifMore < 0 || ifLess < 0)
						{
							categoryConfig = null;
						}
					}

					if( categoryConfig != null )
					{
						// The outfit is matched on the lowercased gender name, only the first
						// slot's prefab guid is used, and the outfit change runs as an unawaited
						// promise.
						var categoryConfigOutfit = System.Linq.Enumerable.FirstOrDefault( categoryConfig.Outfits, o => o.gender == RuntimeNpc.Gender.ToString().ToLower() );
						if(categoryConfigOutfit != null)
						{
							var prefabSlot = categoryConfigOutfit.slots.FirstOrDefault();
							if( prefabSlot != null)
							{
								var resource = Services.Get<ResourceSystemController>().ResourceByGuid<KeyPrefabResource>( prefabSlot.guid );
								if( resource != null )
								{
									var spawnActions = resource.GetComponent<IPrefabSpawnActions>();
									if( spawnActions != null )
									{
										RuntimeNpc.Focuser.OutfitChange( spawnActions, null ).AsPromise();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike the instance helpers, takes the Animator from the NPC's GameObject and sets
		/// AlwaysAnimate, so it keeps animating while off-screen.
		/// </summary>
		public static void SetController( RuntimeNpc runtimeNpc, string controllerName )
		{
			var animator = runtimeNpc.HasView ? runtimeNpc.GameObject.GetComponent<Animator>() : null;
			var controller = GetRuntimeController( controllerName );
			if( animator == null ) {
				return;
			}
			if( controller == null ) {
				return;
			}
			animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			ChangeRuntimeController( animator, controller );
		}

		private void AssignDriverController( DriverBehaviorDescription behaviorDescription )
		{
			var animator = RuntimeNpc.HasView ? RuntimeNpc.humanoid.GetComponent<Animator>() : null;

			if(animator == null)
				return;

			var json = Brineria.IO.ConfigFile<NpcOutfitConfig>.SafeLoad();
			// Only the exact "(Clone)" suffix is removed, so "Taxi(Clone)" becomes "Taxi".
			var vehicleName = behaviorDescription.vehicleView.name;
			var carName = vehicleName.EndsWith( "(Clone)" ) ? vehicleName.Substring( 0, vehicleName.Length - "(Clone)".Length ) : vehicleName;
			// A vehicle with no matching car entry, or a gender other than Male or Female, leaves
			// the current controller.
			var carObject = json.carEntries.FirstOrDefault(x=> x.name == carName); 
				
			RuntimeAnimatorController controller = null;

			if(carObject != null)
			{
				switch(RuntimeNpc.Gender)
				{
					case NpcGender.Male:
						controller = GetDriverController(carObject.maleController);
						break;
					case NpcGender.Female:
						controller = GetDriverController(carObject.femaleController);
						break;
				}
			}

			if(controller != null)
			{
				ChangeRuntimeController(animator, controller);
			}
		}

		private void AssignConstructionWorkerController( ConstructionBehaviorDescription constructionBehaviorDescription )
		{
			RuntimeAnimatorController controller = null;
			var animator = RuntimeNpc.HasView ? RuntimeNpc.humanoid.GetComponent<Animator>() : null;
			if( animator == null )
				return;
			// Loaded from Controllers/People/constructionworker through GetRuntimeController.
			controller = GetRuntimeController( "constructionworker" );
			ChangeRuntimeController( animator, controller );
		}

		private void SetFlowParameters( BehaviorActionDescription behavior )
		{
			// Raises the engine's turn speed for flows; nothing in StopBehavior restores it.
			RuntimeNpc.engine.turnSpeed = 1500;
		}

		/// <summary>
		/// With useForce the GameObject is switched off and on after the swap, which also fires
		/// OnDisable and OnEnable on every component of that object.
		/// </summary>
		public static void ChangeRuntimeController( Animator animator, RuntimeAnimatorController controller, bool useForce = true )
		{
			// Assigning the same controller again is skipped, which also avoids the off/on cycle.
			if( animator.runtimeAnimatorController == controller ) {
				return;
			}
			animator.runtimeAnimatorController = controller;
			if( useForce ) { // hack for animator
				animator.gameObject.SetActive( false );
				animator.gameObject.SetActive( true );
			}
		}

		/// <summary>
		/// Takes a full Resources path from the car config, while GetRuntimeController prefixes
		/// Controllers/People/; both return null when no asset exists at the path.
		/// </summary>
		public static RuntimeAnimatorController GetDriverController(string controllerPath)
		{
			return Resources.Load<RuntimeAnimatorController>( controllerPath ) ;
		}

		public static RuntimeAnimatorController GetRuntimeController(string name)
		{
			return Resources.Load<RuntimeAnimatorController>( "Controllers/People/" + name ) ;
		}

		protected void RegisterBehavior()
		{
			// Called at the end of SetBehavior for every handled state, paired with
			// UnregisterBehavior in StopBehavior.
			NPCBehaviorManager.Mono.RegisterBehavior( RuntimeNpc );
		}

		[ViewMethod]
		protected void UnregisterBehavior()
		{
			NPCBehaviorManager.Mono.UnregisterBehavior( RuntimeNpc );
		}

		/// <summary>
		/// Forwards the per-frame update to the current behavior; nothing happens while none is
		/// set.
		/// </summary>
		public void Tick()
		{
			if( CurrentBehavior != null )
				CurrentBehavior.Tick();
		}
	}
}
