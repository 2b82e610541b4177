/*
 * Moves an NPC along a queue of waypoints one frame at a time, with portal teleports, swimming and
 * promise-based errands layered on top. Callers fill the queue with AddNode, AddPathNode or
 * AppendPath and call Go. Update then takes the next order, speeds up toward it and steers through
 * DeltaMoveForwardOnly. On arrival it sets CurrentWaypoint, and once the queue is empty it fires
 * the stored onArrive callback. The speed limits are shared mutable fields: RunToWaypoint and
 * SetSpeedAndAcceleration overwrite them and later restore the values they captured.
 */
namespace Brineria.Game.AI
{
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	using Brineria.Game.Pathfinding;
	using Brineria.Game.Waypoints;

	public class NPCEngine: MonoBehaviour, IEngine
	{
		public bool isTeleporting = false;

		public bool isStopped = false;

		public bool isCrossingRoad = false;

		private const float FadeTime = 0.3F;

		private const float TeleportTime = 3F;

		public float turnSpeed = 60;

		public float MaxSpeed = 10.0f;
		public float MaxPossibleSpeed = 10.0f;
		public float acceleration = 1.0f;
		/// <summary>
		/// Only a real change reaches the view, which gets the new waypoint's alphaContainer. Code
		/// that writes the backing field directly, as Update does while in transit, bypasses the
		/// view.
		/// </summary>
		public Waypoint CurrentWaypoint
		{
			get
			{
				if (currentWaypoint == null)
							return null;

				return currentWaypoint;
			}
			set
			{
				if (currentWaypoint == value)
					return;

				currentWaypoint = value;

				view.SetCurrentContainer(value == null ? null : value.alphaContainer);
			}
		}

		/// <summary>
		/// The distance covered this frame plus one unit. At speed 10 and a 0.02 s frame this is
		/// 1.2; within it, Update switches to exact arrival.
		/// </summary>
		public float ArrivalRadius => Time.deltaTime * speed + 1f;

		private Waypoint currentWaypoint;

		public float speed = 0;

		/// <summary>
		/// Waypoints still to visit. The one being walked to right now is held in order, not here.
		/// </summary>
		private Queue<Waypoint> path = new Queue<Waypoint>();

		/// <summary>
		/// A single callback that each AddPathNode or AppendPath call replaces. Update fires it
		/// only when the last queued waypoint is reached.
		/// </summary>
		private Action<Waypoint> onArrive;

		private ArriveType arriveType = ArriveType.Undefined;

		private Waypoint goalWaypoint;
		private Waypoint order;
		private NPCHumanoid humanoid;
		private PeopleView view;
		private IEnumerator teleportEnumerator;

		private Activity lastWalkActivity = Activity.Walk;
		private float nextMoveTickAt = 0;

		private void Awake()
		{
			humanoid = GetComponent<NPCHumanoid>();

			view = GetComponent<PeopleView>();

			if (view == null)
				Debug.LogError("People VIew is Null " + gameObject);
		}

		public void TeleportToRandomPlace(System.Predicate<Waypoint> match = null)
		{
			Spawner s = Spawner.Mono;
			if (s == null) 
				return;
			
			Waypoint wp = s.GetRandomPedestrianSpawnPoint(match);
			if (wp == null)
				return;

			Teleport(wp);
		}

		/// <summary>
		/// True only for two distinct portal waypoints where next appears in current's adjacency
		/// list.
		/// </summary>
		private bool ShouldTeleport(Waypoint current, Waypoint next)
		{
			if (current == null || next == null)
				return false;

			if (next == current)
				return false;

			if (!current.IsPortal || !next.IsPortal)
				return false;

			if (!current.adjancent.Contains(next))
				return false;

			return true;
		}

		/// <summary>
		/// The `!this` test catches a destroyed Unity object. Assigning the property also updates
		/// the view's container.
		/// </summary>
		public void TeleportNow(Waypoint to)
		{
			if (!this)
				return;
			
			transform.position = to.position;
			transform.forward = to.rotation * Vector3.forward;
			CurrentWaypoint = to;
		}

		/// <summary>
		/// Any running teleport is stopped first, so only one routine runs at a time. The
		/// enumerator is kept so FinishTeleportNow can cut the routine short.
		/// </summary>
		public void Teleport(Waypoint to, float time = TeleportTime, bool stop = true)
		{
			if (teleportEnumerator != null)
				StopCoroutine(teleportEnumerator);

			StartCoroutine(
				teleportEnumerator = TeleportRoutine(to, time, stop)
			);
		}

		/// <summary>
		/// With the defaults the sequence takes 1 s of stop, 0.3 s of fade and then 3 s at the
		/// destination, 4.3 s in total. The routine ends by calling FinishTeleportNow.
		/// </summary>
		private IEnumerator TeleportRoutine(Waypoint to, float time, bool stop, float stopTime = 1f)
		{
			isTeleporting = true;

			if (stop)
			{
				Stop();
				yield return new WaitForSeconds(stopTime);
			}

			if (view && humanoid.RuntimeNpc.Focuser.IsFocused)
				humanoid.RuntimeNpc.Focuser.Blur();
			
			view.IsTeleporting = true;

			yield return new WaitForSeconds(FadeTime);

			Stop();

			humanoid.Activity = Activity.Stand;
			TeleportNow(to);

			yield return new WaitForSeconds(time);

			FinishTeleportNow();
		}

		public void FinishTeleportNow()
		{
			if (!isTeleporting)
				return;

			// humanoid.Reset stops this engine, so the Go call further down is what resumes
			// movement.
			humanoid.Reset();
			humanoid.Activity = Activity.Walk;

			if (teleportEnumerator == null)
				return;
				
			StopCoroutine(teleportEnumerator);

			teleportEnumerator = null;
			isTeleporting = false;
			Go();

			view.IsTeleporting = false;
		}

		/// <summary>
		/// Turns toward the target at a limited rate but always moves straight along the direction
		/// to the target. Facing is kept horizontal. A downward probe then decides whether the NPC
		/// swims.
		/// </summary>
		private void DeltaMoveForwardOnly(float step, Vector3 target, float deltaTime)
		{
			if (step <= Mathf.Epsilon)
				return;

			Vector3 diff = target - transform.position;
			Vector3 targetDir = diff.normalized;

			if (targetDir.sqrMagnitude < Mathf.Epsilon)
				return;

			Quaternion targetRot = Quaternion.LookRotation(targetDir, Vector3.up);
			Quaternion newRot = transform.rotation;
			float angle = Quaternion.Angle(transform.rotation, targetRot);
			if (angle > 0)
			{
				// Scales with speed. With turnSpeed 60 and speed 10 this gives 600, doubled below,
				// which is 24° per 0.02 s frame.
				float maxAngularStep = Math.Max(turnSpeed, turnSpeed  * speed);
				newRot = Quaternion.RotateTowards(transform.rotation, targetRot, maxAngularStep * deltaTime * 2f);
			}

			Vector3 tmp = newRot * Vector3.forward;
			transform.forward = new Vector3(tmp.x, 0, tmp.z);
			transform.position += targetDir * step;

			RaycastHit terrainHit;
			TerrainPhysicsLayer layer;
			// The probe starts 4 units above the NPC. The second cast reaches 8 units and ignores
			// the People layer, so other NPCs don't count.
			var ray = new Ray(transform.position + transform.up * 4, -transform.up);
			if (CameraService.RaycastTerrain(ray, out terrainHit, out layer) && layer != null)
			{
				RaycastHit rh;
				int layerMask = ~(1 << (int)GameLayers.People);
				// The NPC swims when nothing else is hit, when the terrain collider is hit first,
				// or when the terrain surface lies above the other hit. In that case the activity
				// is saved and the NPC is snapped to terrain height.
				if (!Physics.Raycast(ray, out rh, 8f, layerMask) || rh.collider == terrainHit.collider || terrainHit.point.y > rh.point.y)
				{
					if(humanoid.Activity != Activity.Swim)
						lastWalkActivity = humanoid.Activity;
					
					humanoid.Activity = Activity.Swim;
					Vector3 pos = transform.position;
					pos.y = terrainHit.point.y;
					transform.position = pos;
				}
				else if (humanoid.Activity == Activity.Swim)
				{
					// Another collider lies above the terrain: the NPC leaves swimming, is placed
					// on that surface and gets its saved activity back.
					Vector3 posEnd = transform.position;
					posEnd.y = rh.point.y;
					transform.position = posEnd;
					humanoid.Activity = lastWalkActivity;
				}
			}
			else
			{
				if (humanoid.Activity == Activity.Swim)
					humanoid.Activity = lastWalkActivity;
			}
		}
		private void Update()
		{
			// Stop sets isStopped, so nothing here runs until Go is called.
			if (isStopped)
				return;

			float deltaTime = Time.deltaTime;

			if (order == null)
			{
				arriveType = ArriveType.Undefined;

				// An empty queue with no order stops the engine, and it stays stopped until Go is
				// called.
				if (path.Count == 0)
				{
					Stop();
					return;
				}

				order = path.Dequeue();
				goalWaypoint = order;

				Waypoint current = CurrentWaypoint;
				// Teleporting stops the engine, and FinishTeleportNow restarts it. The order stays
				// set, so walking continues toward the portal target afterwards.
				if (ShouldTeleport(current, goalWaypoint))
				{
					Teleport(goalWaypoint);
					return;
				}

				isCrossingRoad = (current != null && current.IsOnRoad) || (goalWaypoint != null && goalWaypoint.IsOnRoad);
			}

			// Speed grows by acceleration × deltaTime and is capped by both limits. For example,
			// 9.9 + 1 × 0.2 gives 10 under MaxSpeed 10.
			speed = Mathf.Min(speed + acceleration * deltaTime, MaxSpeed, MaxPossibleSpeed);
			float step = speed * Time.deltaTime;

			// This branch is reached only when a null entry was dequeued. The callback then gets
			// the current waypoint.
			if (order == null)
			{
				onArrive(currentWaypoint); 
				return;
			}

			Vector3 target = order.position;
			float dist = Vector3.Distance(transform.position, target);

			if (arriveType == ArriveType.Undefined && dist < ArrivalRadius)
				arriveType = ArriveType.Exact;

			bool doArrive = false;
			// Exact arrival waits until the remaining distance fits within this frame's step, then
			// shortens the step to land on the target. With dist 0.15 and step 0.2, the step
			// becomes 0.15.
			if (arriveType == ArriveType.Proximity)
			{
				doArrive = true;
			}
			else if (arriveType == ArriveType.Exact)
			{
				if (dist < step)
				{
					step = dist;
					doArrive = true;
				}
			}

			DeltaMoveForwardOnly(step, target, deltaTime);
			if (doArrive)
			{
				CurrentWaypoint = goalWaypoint;
				goalWaypoint = null;

				// Intermediate waypoints only update CurrentWaypoint. Clearing order makes the
				// next frame dequeue.
				if (path.Count == 0 && onArrive != null)
					onArrive(order);

				order = null;
			}
			else
			{
				// While in transit there is no current waypoint. Writing the field leaves the
				// view's container unchanged.
				currentWaypoint = null;
			}

		}

		/// <summary>
		/// Unlike Stop, Update keeps running and speeds up again from zero.
		/// </summary>
		public void Brake()
		{
			speed = 0.0f;
		}

		public void Go()
		{
			isStopped = false;
		}

		public void Stop()
		{
			isStopped = true;
			speed = 0f;
		}

		/// <summary>
		/// The onArrive callback is left in place.
		/// </summary>
		public void ClearPath()
		{
			path.Clear();
			order = null;
		}

		public void AddNode(Waypoint point)
		{
			path.Enqueue(point);
		}

		public delegate bool OnApproach(Waypoint wp);

		public void AddPathNode(Waypoint point, Action<Waypoint> onArrive = null, OnApproach onApproach = null)
		{
			AddNode(point);
			// A null argument still replaces an earlier callback.
			this.onArrive = onArrive;
		}

		public void AppendPath(List<Waypoint> points, Action<Waypoint> onArrive = null, OnApproach onApproach = null)
		{
			for (int i = 0; i < points.Count; i++)
			{
				Waypoint p = points[i];
				AddNode(p);
			}

			this.onArrive = onArrive;
		}

		/// <summary>
		/// Resolves at once when the waypoint is null or already current. Otherwise the saved speed
		/// settings, the Stand activity and the resolution all happen in the arrival callback. If
		/// the pathfinder returns nothing, the NPC walks straight to the waypoint.
		/// </summary>
		public Promises.IPromise<NPCHumanoid> RunToWaypoint(Waypoint waypoint, bool straight = true, bool run = true)
		{
			var defer = new Promises.Deferred<NPCHumanoid>();

			if(waypoint == null || CurrentWaypoint == waypoint)
			{
				isStopped = true;
				defer.Resolve(humanoid);
			}
			else
			{
				ClearPath();

				var tmpSpeed = speed;
				var tmpMaxSpeed = MaxSpeed;
				var tmpLimitedSpeed = MaxPossibleSpeed;
				var tmpAcceleration = acceleration;
			
				if(run)
				{	
					MaxSpeed = MaxPossibleSpeed = 15.0f;
					acceleration = 15.0f;
					humanoid.Activity = Activity.Run;
				}
				else
					humanoid.Activity = Activity.Walk;

				Action<Waypoint> action = (wp) => {
					speed = tmpSpeed;
					MaxSpeed = tmpMaxSpeed;
					MaxPossibleSpeed = tmpLimitedSpeed;
					acceleration = tmpAcceleration;
					humanoid.Activity = Activity.Stand;
					defer.Resolve(humanoid);
				};

				if(straight)
				{	
					AddPathNode(waypoint, action);
				}
				else
				{
					var path = Pathfinder.Search(transform.position, waypoint.position, WaypointsLayerCode.Pedestrian, WaypointType.None, WaypointType.None);

					if(path == null || path.Count == 0)
						AddPathNode(waypoint, action);
					else
						AppendPath(path, action);
				}

				Go();
			}

			return defer;
		}

		/// <summary>
		/// Same flow as RunToWaypoint, but animations are driven through PlayAnimation instead of
		/// the Activity property.
		/// </summary>
		public Promises.IPromise<NPCHumanoid> RunToWaypointNew(Waypoint waypoint, bool sraight = true, bool run = true)
		{
			var defer = new Promises.Deferred<NPCHumanoid>();

			if(waypoint == null || CurrentWaypoint == waypoint)
			{
				isStopped = true;
				defer.Resolve(humanoid);
			}
			else
			{
				ClearPath();

				var tmpSpeed = speed;
				var tmpMaxSpeed = MaxSpeed;
				var tmpLimitedSpeed = MaxPossibleSpeed;
				var tmpAcceleration = acceleration;
				
				
				if(run)
				{	
					MaxSpeed = MaxPossibleSpeed = 15.0f;
					acceleration = 15.0f;

					humanoid.PlayAnimation("run", "idle");
				}
				else
					humanoid.PlayAnimation("walk", "idle");

				Action<Waypoint> action = (wp) => {
					speed = tmpSpeed;
					MaxSpeed = tmpMaxSpeed;
					MaxPossibleSpeed = tmpLimitedSpeed;
					acceleration = tmpAcceleration;
					
					humanoid.PlayAnimation("idle","idle");
					defer.Resolve(humanoid);
					
				};

				if(sraight)
				{	
		
					AddPathNode(waypoint, action);
				}
				else
				{
					var path = Pathfinder.Search(transform.position, waypoint.position, WaypointsLayerCode.Pedestrian, WaypointType.None, WaypointType.None);

					if(path == null || path.Count == 0)
						AddPathNode(waypoint, action);
					else
					{
						AppendPath(path, action);
					}
				}

				Go();
			}

			return defer;
		}

		/// <summary>
		/// Disposing restores the four values captured at this call. Nested uses must therefore be
		/// disposed in reverse order, or older limits come back.
		/// </summary>
		public IDisposable SetSpeedAndAcceleration(float newSpeed, float newAcceleration)
		{
			var tmpSpeed = speed;
			var tmpMaxSpeed = MaxSpeed;
			var tmpLimitedSpeed = MaxPossibleSpeed;
			var tmpAcceleration = acceleration;

			MaxSpeed = MaxPossibleSpeed = newSpeed;
			acceleration = newAcceleration;
			
			var disp = new BRARIMEX.DisposableObject();
			disp.Disposing += (source, disposing) => {
				if(disposing)
				{				
					speed = tmpSpeed;
					MaxSpeed = tmpMaxSpeed;
					MaxPossibleSpeed = tmpLimitedSpeed;
					acceleration = tmpAcceleration;
				}
			};

			return disp;
		}
		
    public void LookAt(Transform to)
    {
			if (this == null) return;
      // The height is pinned to this transform's y, so the root turns only about the vertical
      // axis.
      transform.root.LookAt(new Vector3(to.position.x, transform.position.y, to.position.z));
    }

    private enum ArriveType
		{
			Undefined = 0,
			Proximity = 1,
			Exact = 2
		}
	}
}
