/*
 * Holds an NPC's body-level links to its engine, its PeopleView and its action executor, and
 * handles picking up and dragging the NPC. InitDrag switches the NPC's behaviour to a dragging
 * description. While DragState is Drag, Update runs OnDragUpdate every frame to ease the NPC
 * toward a raycast point, place the ground spot and keep the camera within distance bounds. Pick
 * either starts a pick-up or ends a drag. Ending a drag drops the NPC, plays a drop animation and
 * restores wandering. Every Activity change is forwarded to the view.
 */
namespace Brineria.Game.AI
{
	using System;

	
	using UnityEngine;
	using UnityEngine.EventSystems;
	using HighlightingSystem;

	using Brineria.Game;
	using Brineria.Game.AI.Runtime;
	using Brineria.UI.uGUI;
	using BRARIMEX;
	using BRARIMEX.UI;
	using BRARIMEX.Utility;
	using Promises;
	using Brineria.Game.Waypoints;
	using CityBuilder.Buildings.Wrappers;
	using Brineria.Motion;
	using CityBuilder.Buildings.Data;

	public class NPCHumanoid : NPCBase, IHaveTags
	{
		[Obsolete("TODO: move to runtime npc")]
		public int creatureID = 0;
		public RuntimeNpc RuntimeNpc { get; set; }

		private NPCEngine _engine;
		public NPCEngine Engine
		{
			// Created lazily on first access. Start later overwrites the field with GetComponent.
			get { return _engine ?? (_engine = BRARIMEX.Utility.UnityTools.TryComponent<NPCEngine>(this)); }
		}
		
		public PeopleView view;
		
		protected ObjectWithTags tags = new ObjectWithTags();
		public IObjectWithTags Tags { get { return tags; } }
		private IPlacingBuilding _occupiedBuilding;

		public IPlacingBuilding OccupiedBuilding
		{
			get { return _occupiedBuilding; }
			set {
				if (view != null)
				{
					// Points the view at the building's icon manager, or at null when the building
					// is cleared.
					view.SetCurrentContainer(value != null ? value.BuildingIconManager : null);
				}

				_occupiedBuilding = value;
			}
		}
		public uGUIElement Bubble;
		
		public bool canFixCameraBeforeDrag = true; // We use Pick up when the npc gets onto another npc (peoplepile). It is rude for the player to zoom all the way into an npc :)
	        
        protected bool secondClick;

        		/// <summary>
		/// pixels
		/// </summary>
		public static int MIN_DRAG_DISTANCE = 40;
		/// <summary>
		/// MIN_DRAG_DISTANCE and MAX_DRAG_DISTANCE bound the camera distance in OnDragUpdate.
		/// MAX_DRAG_EVENTS_COUNT is never read in this file.
		/// </summary>
		protected static int MAX_DRAG_DISTANCE = 250;
		protected static int MAX_DRAG_EVENTS_COUNT = 3;
		/// <summary>
		/// Screen offset added to the pointer before raycasting, scaled by UI density. The static
		/// constructor flips y to -100 on non-mobile platforms.
		/// </summary>
		protected static Vector3 DRAG_OFFSET = new Vector3(-20, 100, 0);
		protected static readonly IEasing DragEase = new BackEase { Amplitude = 0.5f, EaseMode = EasingMode.EaseOut };

		public NpcDragState DragState { get; protected set; }

		protected int dragEventsCount;
		protected Promises.ICancelablePromise smoothDragTicket;
		
		[UnityEngine.SerializeField]
		private Activity _activity;
		
		static NPCHumanoid() {
            if (!UnityEngine.Application.isMobilePlatform) 
			    DRAG_OFFSET = new UnityEngine.Vector3(-20, -100, 0);
        }
		public void ActivateDrag(bool activate)
		{
			DragState = activate ? NpcDragState.Drag : NpcDragState.None;
		}

		protected bool IsDragging { get { return DragState == NpcDragState.Drag; } }

		public NpcActionExecutor executor;
		/// <summary>
		/// The setter notifies the view on every assignment, even when the value is unchanged.
		/// </summary>
		public Activity Activity
		{
			get { return _activity; }
			set
			{
				_activity = value;
				view.ActivityChanged();
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			
			executor = new NpcActionExecutor();
			executor.Humanoid = this;
		
		  view = BRARIMEX.Utility.UnityTools.RequireComponent<PeopleView>(gameObject);

			// hotfix - if there is no PeopleView on Prefab and PeopleView component given if there is Animator component
			if (view == null)
			{
				UnityEngine.Animator animator = GetComponent<Animator>();
				if (animator != null)
				{
					view = this.gameObject.AddComponent<PeopleView>();
				}
			}
		}

		public void OnEnable()
		{
			HighlightService.TryOccluderOn(gameObject);
		}

		protected virtual void Start()
		{
			_engine = gameObject.GetComponent<NPCEngine>();
			// Trace is handled by OnPointerTrace, whose body is empty.
			var listener = uGUIEventListener.Get(gameObject);
			listener.Trace += OnPointerTrace;
			listener.MinDeltaDistance = 20;
		}

		protected override void Update()
		{
			base.Update();

			if (executor != null)
				executor.Update();
			
			// While not dragging, a focused, wandering NPC that can be dragged is highlighted in
			// focus mode instead.
			if (IsDragging)
			{
				OnDragUpdate();
			} else if(RuntimeNpc.Focuser.IsFocused && RuntimeNpc.IsWandering() && RuntimeNpc.CanBeDragged()) {
				NpcDragManager.Mono.UpdateNpc(RuntimeNpc, NpcDragManager.DecorHighlightMode.Focus);
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy();

			// Clearing the waypoint through the property also clears the view's container.
			Engine.CurrentWaypoint = null;		
			
			if (Bubble)		
				Bubble.Dispose();
						
			Bubble = null;

			executor.TryDispose();
			executor = null;
		}

		public Promises.IPromise<NPCHumanoid> PlayAnimation(string action, string waitFor = "idle", float timeout = -1, 
			bool forceInstant = false, bool? overrideHeadtracking = null)
		{
			var animationPlayer = MecanimAnimationPlayer.Get(this.TryGameObject());
			if (animationPlayer == null)
				return BRARIMEX.Defer.Reject<NPCHumanoid>("No mecanim animation player");

			bool headTrack;
			// An explicit override wins over the per-action config. When head tracking is off, the
			// tracker is stopped and disabled.
			if (overrideHeadtracking != null)
				headTrack = overrideHeadtracking.Value;
			else
				headTrack = ConfigService.MecanimAnimationConfig.CanHeadtrack(action);
			var headTracker = gameObject.GetComponent<NpcHeadTracker>();
			if (!headTrack)
			{
				headTracker.StopTrack();
				headTracker.TrackNone();
				headTracker.trackEnabled = headTrack;
				headTracker.enabled = false;
			}

			// The result resolves to this humanoid. Failures are logged through Catch.
			var back = animationPlayer.Play(action, waitFor, forceInstant, timeout).AsPromise().Transform(this)
				.Catch(Debug.Log);
			
			return back;
		}

		public void OnPointerTrace(uGUIEventListener source)
		{
		}

		public void Pick()
		{
			// Acts as a toggle: a drag in progress is ended, otherwise a pick-up drag starts.
			if (IsDragging)
				OnPointerDragEnd();
			else
				InitDrag(NpcDragType.PickUp);
		}

		public void InitDrag(NpcDragType type)
		{
			CameraControl.Mono.Unfollow();

			if (canFixCameraBeforeDrag)
			FixCameraBeforeDrag();

			// The dragging behaviour is applied at once instead of waiting. The NPC then keeps
			// turning to face the camera.
			RuntimeNpc.BehaviorController.SetNextBehavior(new DraggingBehaviorDescription(type));
			RuntimeNpc.BehaviorController.ApplyNextBehavior();
			FocusService.Mono.UI.Detach("CONTEXT");
			this.HorizontalLookAt(() => CameraControl.Mono.camera.transform.position);
	      }

		/// <summary>
		/// Make angle x = 60 degree if angle between than 60 degree
		/// </summary>
		private void FixCameraBeforeDrag()
		{
			var cameraControl = CameraControl.Mono;
			if (cameraControl == null) return;
			// Only tilts below 60° are changed. At x = 45, xdelta is -15, so rotationDelta.x grows
			// by 15.
			Vector3 rotation = cameraControl.xRotateTransform.eulerAngles;
			if (rotation.x >= 60) return;
			Vector3 xfix = cameraControl.xRotateTransform.eulerAngles;
			Vector3 xdelta = new Vector3(xfix.x - 60, 0, 0);
			cameraControl.rotationDelta -= xdelta;
		}

		private void OnDragUpdate()
		{
			var cameraControl = CameraControl.Mono;
			if (cameraControl == null) return;

			RaycastHit hit;
			TerrainPhysicsLayer layer;
			Vector3 endPosition = transform.position;
			GameObject spot = PeopleView.Spot;
			// The current behaviour decides the drag type. Without a hit, endPosition keeps the
			// NPC's own position.
			NpcDragType dragType = NpcExtensions.DragType(RuntimeNpc.BehaviorController.CurrentBehavior);
			switch (dragType)
			{
				case NpcDragType.PointerDrag:
					Vector3 offset = DRAG_OFFSET * BRARIMEX.UI.UIScale.Density;
					if (Raycast(offset, out hit))
					{
						endPosition = hit.point;
						DraggingBehaviorDescription behavior = RuntimeNpc.BehaviorController.CurrentBehavior as DraggingBehaviorDescription;
						if (behavior != null && behavior.LimitedDrag)
						{
							Vector3 start = behavior.DragRoute.CurrentDragStart;
							Vector3 endPoint = behavior.DragRoute.CurrentDragEndpoint;
							Vector3 dragRoute = endPoint - start;
							// скалярное произведение
							float scalar = Vector3.Dot(endPosition - start, dragRoute);
							scalar /= dragRoute.magnitude;
							float distance = Vector3.Magnitude(endPoint - start);
							if (scalar <= 0) scalar = 0;
							if (scalar >= distance) scalar = distance;
							endPosition = start + dragRoute.normalized * scalar;

						}
						else 
						{
							// Without a limited route the NPC hovers 0.35 units above the hit.
							endPosition = endPosition + Vector3.up * 0.35f;
						}
					}
						
					CameraService.FitMousePoint();
					break;
				case NpcDragType.PickUp:
					// Casts along the camera's own direction and hovers the NPC 1 unit above what
					// it hits.
					Vector3 cameraPosition = cameraControl.camera.transform.position;
					Vector3 dir = cameraControl.GetDirection();
					if (CameraService.RaycastIngameObjectsAndTerrain(new Ray(cameraPosition, dir), out hit, out layer, float.PositiveInfinity))
					{
						endPosition = hit.point + Vector3.up * 1f;
					}
					break;
			}

			// Each frame cancels the previous tween and starts a fresh 0.5 s eased move from the
			// current position.
			if (smoothDragTicket != null)
			{
				smoothDragTicket.Cancel();
			}
			smoothDragTicket = transform.LinearSmoothMove(transform.position, endPosition, 0.5f, DragEase);
			NpcDragManager.Mono.UpdateNpc(RuntimeNpc, NpcDragManager.DecorHighlightMode.Drag);
			if (spot != null)
			{
				Ray ray = new Ray(transform.position, Vector3.down);
				if (CameraService.RaycastIngameObjectsAndTerrain(ray, out hit, out layer, float.PositiveInfinity))
				{
					// The spot sits 0.03 units above the surface below the NPC.
					spot.transform.position = hit.point + Vector3.up * 0.03f;
				}
			}

			if (!cameraControl.HasBlock(CameraBlockFlags.Move))
			{
				// Keeps the camera between 40 and 250. At distance 30, shiftDelta drops by 10; at
				// 260, it rises by 10.
				float cameraDistance = cameraControl.GetDistance(transform.position);
				if (cameraDistance < MIN_DRAG_DISTANCE)
				{
					cameraControl.shiftDelta -= (MIN_DRAG_DISTANCE - cameraDistance);
				}
				else if (cameraDistance > MAX_DRAG_DISTANCE)
				{
					cameraControl.shiftDelta += (cameraDistance - MAX_DRAG_DISTANCE);
				}
			}
		}

		private bool Raycast(Vector3 offset, out RaycastHit hit)
		{
			DraggingBehaviorDescription draggingBehaviorDescription = RuntimeNpc.BehaviorController.CurrentBehavior as DraggingBehaviorDescription;
			// Expects the current behaviour to be a DraggingBehaviorDescription. Its
			// raycastOnlyTerrain flag picks the cast.
			return draggingBehaviorDescription.raycastOnlyTerrain ? 
				ClickRaycastTerrain(offset, out hit) 
				: ClickRaycastIngameObjects(offset, out hit);
		}

		/// <summary>
		/// Called when pointer is dragging NPC and released
		/// </summary>
		private void  OnPointerDragEnd()
		{
			if (smoothDragTicket != null)
			{
				smoothDragTicket.Cancel();
				smoothDragTicket = null;
			}

			NpcDragManager.Mono.StopDrag(RuntimeNpc, true);

			// With no pending behaviour the NPC is dropped onto what lies below it. It eases to
			// the description's returnPosition if one is set, else to the hit point, while the
			// camera follows. Wandering comes back once the animator starts its transition to
			// idle, but only if the NPC is still marked dragged.
			if (RuntimeNpc.BehaviorController.NextBehavior == null)
			{
				DragState = NpcDragState.Drop;
				RaycastHit hit;
				TerrainPhysicsLayer layer;
				Ray ray = new Ray(transform.position, Vector3.down);
				bool gotHit = CameraService.RaycastIngameObjectsAndTerrain(ray, out hit, out layer, float.PositiveInfinity);
				// A non-null layer marks a terrain hit. Terrain picks one of two drop activities;
				// other surfaces pick one of three.
				bool isTerrainHit = gotHit && layer != null;
				if (gotHit)
				{
					DraggingBehaviorDescription draggingBehaviorDescription = RuntimeNpc.BehaviorController.CurrentBehavior as DraggingBehaviorDescription;
					Vector3 lookAtPosition = draggingBehaviorDescription != null && draggingBehaviorDescription.returnPosition != null ? draggingBehaviorDescription.returnPosition.Value : hit.point;
					CameraPointView.Anonymous pointView = CameraPointView.Anonymous.Get();
					AITools.FollowDrop(pointView, transform, lookAtPosition);
					CameraControl.Mono.ViewTo(pointView);
					transform.LinearSmoothMove(transform.position, lookAtPosition, 0.5f).Done(() =>
					{
						DragState = NpcDragState.None;
					});
					if (isTerrainHit)
					{
						this.Activity = UnityEngine.Random.value > 0.5f ? Brineria.Game.AI.Activity.Drop1 : Brineria.Game.AI.Activity.Drop2; // hard drop, terrain

					}
					else
					{
						this.Activity = new Activity[] { Brineria.Game.AI.Activity.Drop1, Brineria.Game.AI.Activity.Drop2, Brineria.Game.AI.Activity.Drop3 }.GetRandom();
					}
					AnimatorStateTracker tracker = AnimatorStateTracker.Get(gameObject);
					tracker.WaitForTransitionStart("idle").Done(() =>
					{
						if (RuntimeNpc.IsDragged())
						{
							RuntimeNpc.SetDefaultWandering();
							RuntimeNpc.BehaviorController.ApplyNextBehavior();
						}
					});
					return;
				}
			}

			// Reached when a behaviour is pending or nothing lies below the NPC. Wandering is
			// restored at once, with no drop animation.
			RuntimeNpc.BehaviorController.ApplyNextBehavior();
			RuntimeNpc.SetDefaultWandering();
		}

		/// <summary>
		/// Raycast from camera to pointer screen coordinates with offset. 
		/// Hits ingame collider objects and terrain
		/// </summary>
		/// <param name="offset"> offset from pointer position </param>
		/// <param name="hit"></param>
		/// <returns> Is raycast hit </returns>
		protected bool ClickRaycastIngameObjects(Vector3? offset, out RaycastHit hit)
		{
			// The offset is in screen pixels, added to the raw pointer position.
			Vector3 mousePosition = Input.mousePosition;
			if (offset != null)
			{
				mousePosition += offset.Value;
			}
			CameraControl cameraControl = CameraControl.Mono;
			Ray ray = cameraControl.camera.ScreenPointToRay(mousePosition);
			TerrainPhysicsLayer layer;
			float maxDistance = float.PositiveInfinity;
			return CameraService.RaycastIngameObjectsAndTerrain(ray, out hit, out layer, maxDistance);
		}
		// hit terrain only
		protected bool ClickRaycastTerrain(Vector3? offset, out RaycastHit hit)
		{
			Vector3 mousePosition = Input.mousePosition;
			if (offset != null)
			{
				mousePosition += offset.Value;
			}
			CameraControl cameraControl = CameraControl.Mono;
			Ray ray = cameraControl.camera.ScreenPointToRay(mousePosition);
			TerrainPhysicsLayer layer;
			// The terrain-only cast is capped at 10000 units, whereas the object cast has no
			// limit.
			float maxDistance = 10000f;
			return CameraService.RaycastTerrain(ray, out hit, out layer, maxDistance);
		}

		/// <summary>
		/// NPCEngine.FinishTeleportNow calls this, so the engine is left stopped until Go is
		/// called.
		/// </summary>
		public virtual void Reset()
		{
			IsDespawning = false;
			IsBusy = false;

			if (this != null && waitEnumerator != null)
				StopCoroutine(waitEnumerator);

			Engine.Stop();

			Activity = Activity.Stand;
		}
		public static implicit operator GameEntity(NPCHumanoid humanoid) {
			// A null humanoid maps to creature 0. Professionals map to an item keyed by ProfId;
			// every other NPC maps by creatureID.
			if (humanoid == null)
				return GameEntity.Creature(0);
			
			if (humanoid.RuntimeNpc is RuntimeProfessional)
				return GameEntity.Item(((RuntimeProfessional) humanoid.RuntimeNpc).model.ProfId);
			
			return GameEntity.Creature(humanoid.creatureID);
		}
	}

}
