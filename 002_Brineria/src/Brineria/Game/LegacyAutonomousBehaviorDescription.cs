/*
 * Moves a wandering NPC between waypoints. On each tick, LegacyTick either pauses for idleTime
 * seconds or picks a next waypoint and marks it as the travel target. GetNextWaypoint first tries
 * an unvisited neighbour of the current target. Failing that, it picks at random among qualifying
 * waypoints nearest the NPC on other placed buildings, then on any placed building. As a last
 * resort it goes back to the latest history entry. Building candidates must pass WaypointTest,
 * which chains a grid path check, an angle check against the current building and a conflict check
 * against other NPCs on this behavior. ArrivedToWaypoint ends a trip and may hand the NPC to a
 * decor job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
	public class LegacyAutonomousBehaviorDescription : BehaviorActionDescription
	{
		#region LEGACY

		public float idleTime = 5.0f;

		/// <summary>
		/// These are building entity IDs that IntersectTest treats as walkable, so paths may cross
		/// their cells.
		/// </summary>
		public static List<int> passableTroughBuildings = new List<int>()
		{
			1044,
			1148,
			1048
		};

		[HideInInspector] public RuntimeNpc runtimeNpc;
		public AutomationBehaviorSettings behaviorSettings;
		public AutomationTravelSettings travelSettings;
		public Waypoint travelingFrom;
		public Waypoint travelingTo;
		public Waypoint CurrentWaypoint;

		/// <summary>
		/// Holds the last five waypoints chosen, oldest first, so recent ones are not picked again.
		/// </summary>
		public List<Waypoint> waypointHistory;

		public bool travelingToNextWaypoint;
		public float timeCanWander;
		public bool isRunning;
		/// <summary>
		/// The field is static, so random idle stops are switched on or off for every NPC using
		/// this behavior at once.
		/// </summary>
		public static bool CanStop = true;

		[ViewField]
		public override NpcBehaviorState State
		{
			get { return NpcBehaviorState.Autonomous; }
		}

		[ViewField]
		[HideInInspector]
		public override object ActionTarget
		{
			get { return this; }
		}

		public bool CanGoToNextWaypoint
		{
			get
			{

				// A new choice is blocked while teleporting, while a trip is in progress, or when
				// the settings forbid walking.
				return
					!runtimeNpc.engine.isTeleporting &&
					!travelingToNextWaypoint &&
					this.behaviorSettings.canWalk;
			}
		}

		public LegacyAutonomousBehaviorDescription(RuntimeNpc runtimeNpc)
		{
			this.runtimeNpc = runtimeNpc;

			waypointHistory = new List<Waypoint>();
		}

		public void LegacyTick(RuntimeNpc runtimeNpc)
		{
			if (travelingToNextWaypoint)
			{
				return;
			}
			// timeCanWander is the Time.time at which a pause ends. For example, a stop at 12.0
			// with idleTime 5 blocks new moves until 17.0.
			if (timeCanWander > Time.time)
			{
				return;
			}
			if (!CanGoToNextWaypoint)
			{
				return;
			}

			// When CanStop allows it, an eligible tick pauses instead of moving about one time in
			// five.
			bool stopAndWander = (UnityEngine.Random.value < 0.2f) && CanStop;

			// The search runs even after a stop was rolled, so its history fallback can still
			// change waypointHistory.
			Waypoint wp=GetNextWaypoint(runtimeNpc);
			
			bool hasNextWaypoint = wp != null;
			// With no reachable waypoint a pause is forced, and the choice is retried after
			// idleTime.
			if (!stopAndWander && !hasNextWaypoint)
			{
				stopAndWander = true;
			}
                  

			if (stopAndWander)
			{
				timeCanWander = Time.time + idleTime;

				// The NPC turns toward a heading made from the camera's current Euler angles plus
				// a fixed offset.
				Vector3 euler = CameraControl.Mono.transform.eulerAngles + new Vector3(180, 140, 180);
				runtimeNpc.GameObject.transform.SetHorizontalEuler(euler, 0.3f).AsPromise();
			}
			else
			{
				GoToNextWaypoint(runtimeNpc, wp);
			}
		}

		public void GoToNextWaypoint(RuntimeNpc runtimeNpc, Waypoint wp)
		{
			AddToWaypointHistory(wp);

			// Targets more than 20 units away make the NPC run; nearer ones make it walk.
			if (Vector3.Magnitude(wp.position - runtimeNpc.GameObject.transform.position) > 20)
			{
				runtimeNpc.npcComponent.isRunning = true;
			}
			else
			{
				runtimeNpc.npcComponent.isRunning = false;
			}
			// The flag stays true until ArrivedToWaypoint clears it, which keeps LegacyTick from
			// choosing again mid-trip.
			travelingToNextWaypoint = true;
			// Shifts the current target into travelingFrom, so travelingFrom holds the waypoint
			// being left.
			travelingFrom = travelingTo;
			travelingTo = wp;
		}

		void AddToWaypointHistory(Waypoint waypoint)
		{
			waypointHistory.Add(waypoint);

			// The front of the list is trimmed so only the five most recent entries remain.
			while (waypointHistory.Count > 5)
			{
				waypointHistory.RemoveAt(0);
			}
		}

		void ArrivedToWaypoint(Waypoint wp)
		{
			travelingToNextWaypoint = false;

			// A waypoint with no interaction, or whose job cannot run now, just ends the trip.
			if (wp.Interaction == null)
			{
				return;
			}
			bool isFree = DecorManager.Mono.CanExecuteJobNow(wp, runtimeNpc);
			if (!isFree)
			{
				return;
			}

			var job = DecorManager.Mono.GetJob(wp, runtimeNpc);
			if (job != null)
			{
				float probability = 0;

				var jobGeneratorDescriptions = job.playerJob.JobEntity.generatorDescriptions;
				if (jobGeneratorDescriptions.Count > 0)
				{
					// The first generator's probability is a percentage. A value of 30 becomes
					// 0.3, so Random.value <= 0.3 starts the job about 30% of the time. With no
					// generators, probability stays 0.
					probability = jobGeneratorDescriptions[0].probability/100f;
				}

				float random = UnityEngine.Random.value;
				bool needsFirst= (random <= probability);
				if (needsFirst)
				{
					var jobBehavior = new JobBehaviorDescription(job, JobInitiator.Wandering);
					// The job behavior is queued and applied at once, replacing this wandering
					// behavior.
					runtimeNpc.BehaviorController.SetNextBehavior(jobBehavior);
					runtimeNpc.BehaviorController.ApplyNextBehavior();
				}

                return;
            }          
            
		}

		public Waypoint GetNextWaypoint(RuntimeNpc runtimeNpc)
		{
			var agentPosition = runtimeNpc.GameObject.transform.position;
			var currentAgentPosition = runtimeNpc.GameObject.transform.position;

			Waypoint wp = null;

			// The search starts from the current target, not from the NPC's position. With no
			// target yet, the NPC takes the nearest waypoint allowed by the travel settings' layer
			// and masks.
			Waypoint from = travelingTo;

			if (from == null)
			{
				wp = WaypointManager.Mono.FindNearestWaypoint(agentPosition,
															  travelSettings.waypointsLayer,
															  travelSettings.allowedWaypointMask,
															  travelSettings.prohibitedWaypointMask);
			}
			else
			{
				List<Waypoint> availableWaypoints = WaypointManager.Mono.GetAdjancentWaypoints(from);
				// Neighbours still in waypointHistory are excluded; a null result falls through to
				// the building search.
				wp = availableWaypoints.GetRandom(x => { return !waypointHistory.Contains(x); });

				if (wp != null)
				{
					return wp;
				}

				IPlacingBuilding currentBuilding = from.Building;

				IBuildingManager buildingManager = Services.Get<IBuildingManager>();

				// For each placed building other than the current one, this takes the waypoint
				// nearest the NPC that passes WaypointTest. Buildings that yield none are dropped.
				List<Waypoint> availableBuildings=buildingManager.PlacedBuildings
				                                                 .Where(x=>x!=currentBuilding)
				                                                 .Select(x => WaypointManager.Mono.FindNearestWaypoint(x,
																														currentAgentPosition,
																														travelSettings.waypointsLayer,
																														travelSettings.allowedWaypointMask,
																														travelSettings.prohibitedWaypointMask,
				                                                                                                        
				                                                                                                        candidate=>WaypointTest(candidate,runtimeNpc)))
				                                                 .Where(x=>x!=null)
				                                                 .ToList();
				if (availableBuildings.IsNullOrEmpty())
				{
					// This second attempt repeats the search with the current building included.
					availableBuildings=buildingManager.PlacedBuildings
					                                  .Select(x => WaypointManager.Mono.FindNearestWaypoint(x,
					                                                                                        currentAgentPosition,
					                                                                                        travelSettings.waypointsLayer,
					                                                                                        travelSettings.allowedWaypointMask,
					                                                                                        travelSettings.prohibitedWaypointMask,
					                                                                                        candidate=>WaypointTest(candidate,runtimeNpc)))
					                                  .Where(x=>x!=null)
					                                  .ToList();					
				}
				
				wp = availableBuildings.GetRandom();
				
				if (wp == null)
				{
					//In case there are no available candidates, return last waypoint in history.
					Waypoint lastWaypointInHistory = waypointHistory.LastOrDefault();
					if (lastWaypointInHistory != null)
					{
						// The entry is removed before testing because WaypointTest rejects
						// anything still in waypointHistory. If it passes, the NPC turns back and
						// the waypoint being left is recorded instead.
						waypointHistory.Remove(lastWaypointInHistory);
						if (WaypointTest(lastWaypointInHistory, runtimeNpc))
						{
							waypointHistory.Add(from);
							wp = lastWaypointInHistory;
						}
					}

				}
			}
			return wp;
		}

		public bool IntersectTest(Vector3 a, Vector3 b, IPlacingBuilding first, IPlacingBuilding second)
		{
			// The check walks from a toward b in one-unit steps and examines each newly visited
			// grid cell. For a distance of 3.5, points at 0, 1, 2 and 3 units are sampled, so b
			// itself may not be.
			Vector3 direction = (b - a).normalized;
			float distance = Vector3.Magnitude(b - a);

			HashSet<GridCell> cells = HashSetPool<GridCell>.Lazy.Get();
			bool passTest = true;
			for (int i = 0; i < distance; i++)
			{
				GridCell cell = GridCell.FromPosition(a);
				if (cells.Add(cell))
				{
					IPlacingBuilding building = GridCellManager.Mono.confirmedBuildings.TryGet(cell);

					// A confirmed building on the path fails the test unless it is one of the two
					// endpoint buildings or its ID is in passableTroughBuildings.
					if (building != null && building != first && building != second)
					{
						if (!passableTroughBuildings.Contains(building.BuildingEntity.ID))
						{
							passTest = false;
							break;
						}
						
					}
				}
				a += direction;
			}
			// The pooled set goes back to the pool on both outcomes, since break only leaves the
			// loop.
			HashSetPool<GridCell>.Lazy.Return(cells);
			return passTest;
		}

		public bool IntersectTest(Waypoint a, Waypoint b)
		{
			return IntersectTest(a.position, b.position, a.Building, b.Building);
		}

		public bool WaypointTest(Waypoint waypoint, RuntimeNpc runtimeNpc)
		{
			if (waypoint == runtimeNpc.engine.CurrentWaypoint)
			{
				return false;
			}
			if (waypointHistory.Contains(waypoint))
			{
				return false;
			}

			// IntersectTest returns true when the path from the current waypoint is clear, so
			// false here means the way is blocked.
			bool intersectsBuilding = IntersectTest(waypoint, runtimeNpc.engine.CurrentWaypoint);
			if (!intersectsBuilding)
			{
				return false;
			}
			bool passFirstTest = PassThroughFirstTest(waypoint, runtimeNpc);
			if (!passFirstTest)
			{
				return false;
			}
			bool collisionPreventionTest = CollisionPreventionTest(waypoint);
			if (!collisionPreventionTest)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Rejects moves that head into the current waypoint's own building: the angle to the
		/// building centre must exceed atan(longer side / shorter side). For a 2x4 building,
		/// atan(2) is about 63.4 degrees, so only moves more than 63.4 degrees away from the centre
		/// pass.
		/// </summary>
		public bool PassThroughFirstTest(Waypoint b, RuntimeNpc runtimeNpc)
		{
			Waypoint a = runtimeNpc.engine.CurrentWaypoint;


			IPlacingBuilding building = a.Building;
			Vector3 buildingCenter = building.BuildingMovementResult.CenterPoint;

			float agentDirectionAngle = Vector3.Angle(b.position - a.position, buildingCenter - a.position);
			float maxSize = Mathf.Max(building.BuildingEntity.SizeX, building.BuildingEntity.SizeY);
			float minSize = Mathf.Min(building.BuildingEntity.SizeX, building.BuildingEntity.SizeY);
			float buildingAngle = Mathf.Atan(maxSize / minSize) / Mathf.Deg2Rad;
			return buildingAngle < agentDirectionAngle;
		}
		/// <summary>
		/// Fails when another NPC is already heading to b, or is coming from b toward this NPC's
		/// current waypoint, which would put the two on the same segment in opposite directions.
		/// </summary>
		public bool CollisionPreventionTest(Waypoint b)
		{
			for (int i = 0; i < NPCBehaviorManager.Mono.Agents.Count; i++)
			{
				RuntimeNpc item = NPCBehaviorManager.Mono.Agents[i];
				if (item == runtimeNpc)
				{
					continue;
				}

                LegacyAutonomousBehaviorDescription otherNpcBehaviour = item.BehaviorController.CurrentBehavior as LegacyAutonomousBehaviorDescription;
				// NPCs on any other behavior are ignored.
				if (otherNpcBehaviour == null)
				{
					continue;
				}
				if (otherNpcBehaviour.travelingFrom == b && otherNpcBehaviour.travelingTo == runtimeNpc.engine.CurrentWaypoint)
				{
					return false;
				}
				if (otherNpcBehaviour.travelingTo == b)
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
