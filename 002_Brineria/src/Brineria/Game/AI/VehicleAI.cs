/*
 * Drives one vehicle each frame on top of its VehicleEngine: it throttles obstacle analysis, holds
 * the vehicle at cell borders that traffic control refuses, and picks a random waypoint route when
 * the vehicle is idle. Trigger contacts fill the obstacles list, and FindSlowestObstacle turns
 * that list into the engine's speed limit and the blocked and jammed flags. A vehicle that stays
 * jammed for TimeToStandInJam seconds is teleported. Start polls the service locator once per
 * frame until the waypoint manager and traffic control exist; until then Wander does nothing, and
 * CheckCrossing acts only when ignoreCrossRoads is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Grid;
using Brineria.Game.Pathfinding;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

using UGUI = Brineria.UI.uGUI.uGUIBackRaycaster;

namespace Brineria.Game.AI
{
	public class VehicleAI : MonoBehaviour
	{
		/// <summary>
		/// Seconds between two obstacle re-evaluations in AnalyzeObstacles.
		/// </summary>
		private const float ObstacleFrequence = 0.3f;
		private const float KeepDistance = 1.5f;
		/// <summary>
		/// Bumper gap, in world units, below which a newly entered obstacle makes the engine brake
		/// to zero. It is negative, so the bumpers must overlap by more than 0.25 before braking.
		/// </summary>
		private const float AllowedPenetration = -0.25f;
		/// <summary>
		/// Seconds a vehicle must stay jammed before AnalyzeObstacles teleports it.
		/// </summary>
		private const float TimeToStandInJam = 10.0f;

		protected Transform _transform;
		private BoxCollider _collider;

		protected VehicleEngine engine;

		protected WaypointManager wpman;
		TrafficControlService trafficControl;

		/// <summary>
		/// Half the box collider's length along z, which is the distance from the centre to the
		/// bumper. It stays 0 when there is no BoxCollider.
		/// </summary>
		float distanceToBumper;

		/// <summary>
		/// Waypoints reached most recently, capped at five by TrailAdd. The list is passed to
		/// FindNearestEntrance.
		/// </summary>
		public List<Waypoint> trail = new List<Waypoint>();

		public bool wandering;
		public bool moving;
		public bool blocked;
		public bool jammed;
		/// <summary>
		/// Time.time after which a jammed vehicle is teleported. It is set once, when jammed turns
		/// true.
		/// </summary>
		float jamTeleportTime;

		/// <summary>
		/// Next Time.time at which AnalyzeObstacles does its work. Awake seeds it with a random
		/// value in [0,1], so vehicles start their ticks at different offsets.
		/// </summary>
		float obstacleUpdateTime;

		LayerMask trackingMask;

		/// <summary>
		/// Vehicles ahead of this one whose triggers overlap it. OnTriggerEnter adds them,
		/// OnTriggerExit removes them, and FindSlowestObstacle drops entries that have been
		/// destroyed.
		/// </summary>
		public List<VehicleAI> obstacles = new List<VehicleAI>();

		public event EventHandler OnDestruction = (a,b) => {};

		/// <summary>
		/// Removes from the front, so only the five newest waypoints remain; a sixth add drops the
		/// oldest.
		/// </summary>
		void TrailAdd(Waypoint wp)
		{
			trail.Add(wp);
			while(trail.Count > 5)
				trail.RemoveAt(0);
		}

		protected virtual void Awake()
		{
			_transform = transform;
			engine = this.GetComponentQuick<VehicleEngine>();
			obstacleUpdateTime = UnityEngine.Random.value;
			trackingMask = 1 << LayerMask.NameToLayer("Vehicles") | 1 << LayerMask.NameToLayer("Ignore Raycast");
		}

		/// <summary>
		/// Runs as a coroutine and yields one frame per failed lookup. trafficControl is looked up
		/// only after wpman is found.
		/// </summary>
		IEnumerator Start()
		{
			_collider = GetComponent<BoxCollider>();
			// Without a BoxCollider, this vehicle's half-length counts as 0 in the bumper-gap sum.
			if(_collider)
				distanceToBumper = _collider.size.z/2;

			while((wpman = Services.Get<WaypointManager>()) == null)
				yield return null;

			while((trafficControl = Services.Get<TrafficControlService>()) == null)
				yield return null;
		}

		void OnDestroy()
		{
			this.OnDestruction.Invoke(this, System.EventArgs.Empty);
		}

		public bool ignoreCrossRoads;

		/// <summary>
		/// Called from VehicleEngine.Teleport. It leaves the vehicle wandering but not moving, so
		/// the next Wander call picks a fresh route.
		/// </summary>
		public virtual void Reset()
		{
			engine.Reset();
			obstacles.Clear();

			jammed = false;
			wandering = true;
			moving = false;
		}
		
		public void StartWander()
		{
			wandering = true;
		}
		
		/// <summary>
		/// Per-frame order: obstacle analysis may change speedLimit or start a teleport, the
		/// crossing check then calls Go or Stop, and only after that is a new route chosen.
		/// </summary>
		protected virtual void Update()
		{
			AnalyzeObstacles();
			CheckCrossing();
			Wander();
		}

		protected virtual void Wander()
		{
			// Only one route runs at a time; moving returns to false through PathFinished or
			// Reset.
			if(!wandering || moving)
				return;
			if(engine.isTeleporting)
				return;
			if(wpman == null)
				return;
			
			Waypoint randomTarget = wpman.FindNearestWaypoint(_transform.position, engine.travelLayer, WaypointType.None, WaypointType.None);
			if(randomTarget == null)
				return;

			// moving is set before the path is handed over and is cleared only by PathFinished or
			// Reset.
			moving = true;
			// Asks Pathfinder for a random sequence starting at the nearest waypoint, with 5 as
			// the length argument.
			List<Waypoint> seq = Pathfinder.GetRandomWaypointSequence(randomTarget, engine.travelLayer, 5, WaypointType.None, WaypointType.None);
			if(seq.Count > 0)
			{
				engine.SetPath(seq, WpReached, PathFinished);
			}
			else if(randomTarget.IsExit)
			{
				// When an exit waypoint yields no sequence, the vehicle is routed to the nearest
				// entrance, and the recent trail is passed along.
				randomTarget = wpman.FindNearestEntrance(randomTarget, trail, engine.travelLayer);
				if(randomTarget != null)
					engine.SetPath(randomTarget, WpReached, PathFinished);
			}
		}

		protected virtual void WpReached(Waypoint wp)
		{
			TrailAdd(wp);
		}

		protected virtual void PathFinished(Waypoint wp)
		{
			moving = false;
			
		}

		/// <summary>
		/// Looks 3 units ahead. Only when that point falls in a different grid cell does traffic
		/// control choose between Go and Stop; inside one cell the engine's moving state is left as
		/// it is.
		/// </summary>
		void CheckCrossing()
		{
			if(ignoreCrossRoads)
			{
				// Forces the engine on every frame, which also undoes any earlier Stop.
				engine.Go();
				return;
			}
			if(trafficControl == null)
				return;

			var p1 = _transform.position;
			var cell = GridCell.FromPosition(p1);
			
			var p3 = _transform.position + _transform.forward * 3;
			var cell3 = GridCell.FromPosition(p3);
			if(cell3.Equals(cell))
				return;

			if(trafficControl.CanPass(cell3, cell))
			{
				engine.Go();
			}
			else
			{
				engine.Stop();
			}

		}

		void OnTriggerEnter(Collider other) 
		{
			// A destroyed Unity object compares false here even though the reference is not null.
			if(!this)
				return;
				
			if(other == null)
				return;
			
			if(engine == null)
				return;

			var ai = other.GetComponentQuick<VehicleAI>();
			if(ai == null || obstacles != null && obstacles.Contains(ai))
				return;
			var oe = ai.engine;
			if(oe == null)
				return;

			if(_collider == null)
				_collider = this.GetComponentQuick<BoxCollider>();

			Bounds bounds1 = _collider ? _collider.bounds: new Bounds(transform.position, Vector3.zero);
			Bounds bounds2 = other.bounds;
			
			Vector3 pos1 = bounds1.center;
			Vector3 pos2 = bounds2.center;

			Vector3 diff = pos2 - pos1;

			// Only the vehicle whose heading points more directly at the other records it as an
			// obstacle. If this car faces the other at 10° and the other faces back at 170°, this
			// car records it (10 ≤ 170) and the other car skips this one. With equal angles, both
			// record each other.
			var pAngle = Vector3.Angle(engine.dir, diff);
			var oAngle = Vector3.Angle(ai.engine.dir, -diff);
			if(pAngle > oAngle)
				return;
			
			if(obstacles == null)
				obstacles = new List<VehicleAI>();
			
			obstacles.Add(ai);

			// Centre distance minus both half-lengths. Centres 4 apart with half-lengths 2 and
			// 2.25 give -0.25, which is not below AllowedPenetration, so the engine does not
			// brake.
			float dist = Vector3.Distance(pos1, pos2) - distanceToBumper - ai.distanceToBumper;
			if(dist < AllowedPenetration)
			{
				engine.Brake();
			}

			// Recomputed at once, without waiting for the next AnalyzeObstacles tick.
			FindSlowestObstacle();
		}

		void OnTriggerExit(Collider other) 
		{
			if(other == null)
				return;
			var ai = other.GetComponent<VehicleAI>();
			if(ai == null)
				return;
			if(!obstacles.Contains(ai))
				return;
			// The speed limit is recomputed only at the next AnalyzeObstacles tick.
			obstacles.Remove(ai);
		}


		/// <summary>
		/// Sets engine.speedLimit to the slowest obstacle's speed, or to 0 when any obstacle
		/// crosses this vehicle's path. An empty list restores maxSpeed and clears blocked and
		/// jammed.
		/// </summary>
		void FindSlowestObstacle()
		{
			if(obstacles.Count == 0)
			{
				engine.speedLimit = engine.maxSpeed;
				blocked = false;
				jammed = false;
				return;
			}
			
			Vector3 dir = engine.dir;
			
			float limit = float.MaxValue;
			// Iterates backwards, so RemoveAt on a destroyed entry skips no element.
			for(int i=obstacles.Count-1; i>=0; i--)
			{
				VehicleAI obstacle = obstacles[i];
				
				if(!obstacle)
				{
					obstacles.RemoveAt(i);
					continue;
				}
				
				Vector3 obsDir	= obstacle.engine.dir;
				// The obstacle's heading is turned 90° in the horizontal plane, once each way. If
				// this heading lies within 45° of either result, the obstacle is crossing ahead.
				// For an obstacle heading (1,0,0), the normals are (0,0,-1) and (0,0,1), and a car
				// heading (0,0,1) matches the second at 0°.
				Vector3 obsNorm = new Vector3(obsDir.z, 0, -obsDir.x);
				
				float diff = Vector3.Angle(dir, obsNorm);
				
				if(diff < 45)
				{
					limit = 0;
					break;
				}
				
				obsNorm = new Vector3(-obsDir.z, 0, obsDir.x);
				
				diff = Vector3.Angle(dir, obsNorm);
				
				if(diff < 45)
				{
					limit = 0;
					break;
				}
		
				var obsSpeed = obstacle.engine.speed;
				if(obsSpeed < limit)
					limit = obsSpeed;
			}

			engine.speedLimit = limit;
			blocked = true;

			if(limit > 0)
			{
				jammed = false;
			}
			else
			{
				// jam detection
				if(!jammed)
				{
					// A jam is declared only when this vehicle is held at zero and at least one
					// obstacle is itself blocked. The deadline is set once and is not pushed back
					// while jammed stays true.
					bool jam = obstacles.Exists(o => o.blocked);
					if(jam)
					{
						jamTeleportTime = Time.time + TimeToStandInJam;
						jammed = true;
					}
				}
			}
		}

		void AnalyzeObstacles()
		{
			float time = Time.time;

			if(time < obstacleUpdateTime)
				return;

			obstacleUpdateTime = time + ObstacleFrequence;

			FindSlowestObstacle();

			if(jammed && time > jamTeleportTime)
			{
				// This is requested on every tick past the deadline until jammed is cleared;
				// VehicleAI.Reset clears it when the teleport lands.
				engine.TeleportToRandomPlace();
			}
		}

	}
}
