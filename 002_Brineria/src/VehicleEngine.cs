/*
 * Moves a vehicle along a queue of waypoints in straight segments, setting position from the
 * distance travelled and turning smoothly toward each segment's heading. Speed eases toward the
 * lower of maxSpeed and speedLimit, which VehicleAI sets from its obstacles, and Go, Stop and
 * Brake let the AI hold or release the vehicle. onVisit fires as each waypoint is reached and
 * onArrive fires when the queue runs out. Teleporting fades the vehicle out, moves it to a random
 * spawn waypoint and fades it back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Game.Waypoints;
using Brineria.Game.Components;
using Scripts;
using UnityEngine;
using UnityEngine.EventSystems;

using UGUI = Brineria.UI.uGUI.uGUIBackRaycaster;
using Brineria.Game.AI;

public class VehicleEngine : MonoBehaviour, IEngine
{
	/// <summary>
	/// GetOrder skips segments shorter than this.
	/// </summary>
	private const float MinDistance = 0.5f;


	public float startingMinSpeed = 5.0f;
	public float startingMaxSpeed = 7.0f;
	public float acceleration = 2.0f;
	public float deceleration = 20.0f;
	public float maxSpeed = 10.0f;

	/// <summary>
	/// VehicleAI sets this on each obstacle tick; the cap actually used is min(maxSpeed,
	/// speedLimit).
	/// </summary>
	public float speedLimit = 10.0f;


	public float turnSpeed = 1.0f;

	public float speed;

	[Space(10)]
	[EnumFlags]
	[SerializeField]
	public WaypointsLayerCode travelLayer = WaypointsLayerCode.Vehicle;



	public Vector3 dir;

	public bool moving;
	public bool isTeleporting;

	Transform _transform;


	VehicleAI ai;

	Waypoint order;

	Queue<Waypoint> path = new Queue<Waypoint>();

	Action<Waypoint> onVisit;
	Action<Waypoint> onArrive;

	Vector3 from;
	Vector3 to;
	Quaternion toRotation;
	float segmentSize;
	float segmentProgress;

	void Awake()
	{
		_transform = GetComponent<Transform>();
		ai = GetComponent<VehicleAI>();

		// Each vehicle gets its own top speed between startingMinSpeed and startingMaxSpeed,
		// replacing the serialized maxSpeed.
		maxSpeed = UnityEngine.Random.Range(startingMinSpeed, startingMaxSpeed);
	}

	public void Reset()
	{
		this.moving = false;
		this.isTeleporting = false;
		order = null;
		ClearPath();
		Stop();
	}

	public void ClearPath()
	{
		path.Clear();
	}

	/// <summary>
	/// Appends to any waypoints still queued and replaces both callbacks. A segment starts at once
	/// only when no order is active.
	/// </summary>
	public void SetPath(List<Waypoint> points, Action<Waypoint> onVisit, Action<Waypoint> onArrive)
	{
		this.onVisit = onVisit;
		this.onArrive = onArrive;

		for(int i=0; i<points.Count; ++i)
		{
			var point = points[i];
			AppendPath(point);
		}

		if(order == null)
			GetOrder();
		
		moving = true;
	}

	public void SetPath(Waypoint point, Action<Waypoint> onVisit, Action<Waypoint> onArrive)
	{
		this.onVisit = onVisit;
		this.onArrive = onArrive;

		AppendPath(point);
		
		if(order == null)
			GetOrder();
		
		moving = true;
	}

	void AppendPath(Waypoint point)
	{
		path.Enqueue(point);
	}

	public void Go()
	{
		moving = true;
	}

	public void Stop()
	{
		moving = false;
		speed = 0.0f;
	}

	public void Brake()
	{
		speed = 0;
	}
	
	void Update()
	{
		if(!moving)
			return;
	
		if(order == null)
			GetOrder();

		Move(Time.deltaTime);
	}

	/// <summary>
	/// Pops the next waypoint and sets up a segment from the current position. With the queue
	/// empty, it stops, reports the last order to onArrive and clears it. Segments under
	/// MinDistance are skipped by recursing, so several close waypoints are consumed in one call,
	/// and onVisit never fires for the skipped ones.
	/// </summary>
	void GetOrder()
	{
		if(path.Count < 1)
		{
			moving = false;
			if(onArrive != null && order != null)
				onArrive(order);
			order = null;
			return;
		}

		Waypoint nextOrder = path.Dequeue();
		from = _transform.position;
		to = nextOrder.position;
		Vector3 fromTo = to - from;
		dir = fromTo.normalized;
		segmentSize = fromTo.magnitude;
		segmentProgress = 0.0f;
		this.order = nextOrder;
		
		if(segmentSize < MinDistance)
		{
			GetOrder();
			return;
		}

		toRotation = Quaternion.LookRotation(dir);
	}

	void Move(float dt)
	{
		if(!moving)
			return;

		// Starting from speed 0 with limit 10 and acceleration 2, speed reaches 2 after one
		// second. Above the limit, speed drops by 20 per second but never below the limit.
		float limit = Math.Min(maxSpeed, speedLimit);
		if(speed > limit)
		{
			speed = Math.Max(speed - deceleration * dt, limit);
		}
		else if(speed < limit)
		{
			speed = Math.Min(speed + acceleration * dt, limit);
		}

		var delta = speed * dt;
		// After Brake, or with a zero limit, the vehicle holds its position while moving stays
		// true.
		if(delta <= 0)
			return;

		segmentProgress += delta;
		if(segmentProgress >= segmentSize) 
		{
			if(onVisit != null && order != null)
				 onVisit(order);
			GetOrder();				
			if(order == null) 
			{
				_transform.position = to;
			    return;
			}
			// from is the position left by the previous frame, so this frame's whole step is
			// applied along the new segment.
			segmentProgress = delta;
		}

		// Lerp clamps c to [0,1], so a step longer than the segment stops at its end.
		float c = segmentProgress / segmentSize;
		_transform.position = Vector3.Lerp(from, to, c);

		// Below speed 0.5 the heading snaps to the segment direction; at higher speed it slerps by
		// a factor of turnSpeed × speed × dt.
		_transform.rotation = speed < 0.5f ? toRotation : Quaternion.Slerp(_transform.rotation, toRotation, turnSpeed * speed * dt);		
	}

	/// <summary>
	/// Resets the AI, and through it this engine, before moving, so the vehicle arrives idle and
	/// wandering.
	/// </summary>
	public void Teleport(Waypoint wp)
	{
		ai.Reset();
		this.transform.position = wp.position;
	}

	public void TeleportToRandomPlace(Predicate<Waypoint> match = null)
	{
		var newPoint = GetRandomSpawnWaypoint(match);
		if(newPoint == null)
			return;

		StartCoroutine(RandomTeleportRoutine(newPoint));
	}

	/// <summary>
	/// Resets first, so the vehicle stands still during the 0.3 s fade-out. isTeleporting keeps
	/// Wander from starting a route meanwhile and is cleared by the Reset inside Teleport.
	/// </summary>
	IEnumerator RandomTeleportRoutine(Waypoint point, bool stop = true)
	{
		if(stop)
			this.Reset();

		this.isTeleporting = true;

		AlphaComponent.Fade(this.gameObject, 1, 0, .3f, null, false);

		yield return new WaitForSeconds(.3f);

		Teleport(point);

		AlphaComponent.Fade(this.gameObject, 0, 1, .3f, null, false);
	}

	/// <summary>
	/// Returns null when there is no Spawner instance, in which case TeleportToRandomPlace does
	/// nothing.
	/// </summary>
	protected virtual Waypoint GetRandomSpawnWaypoint(Predicate<Waypoint> match = null)
	{
		var spawner = Spawner.Mono;
		return (spawner == null) ? null : spawner.GetRandomCarSpawnPoint(match);
	}
}
