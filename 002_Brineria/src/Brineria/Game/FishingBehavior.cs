/*
 * Runs a fishing NPC's loop as Behave tree leaf actions. It picks a water spot within 40 units,
 * rejects spots closer than 40 units to the water edge, and computes a Water-area path stored in
 * navMeshPath. It then moves the agent along that path until within blockRadius. At the spot it
 * shows a pooled effect offset to one side of the heading, plays the work animation for 10
 * seconds, and releases the effect. TickFindSpotAction must run before TickCalculatePathAction and
 * TickStartMovementAction, and TickBlockSpotAction before TickFinishFishingAction.
 */
using System;
using Behave.Runtime;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Jobs;
using Promises;
using BRARIMEX;
using UnityEngine;
using Tree = Behave.Runtime.Tree;



namespace Brineria.Game
{
    public class FishingBehavior : BABrineriaBehaviorCollection_Fishing, IBehaviorAgent
    {
		 private RuntimeNpc npc;

		 private Vector3 destination;



		 private NavMeshPath navMeshPath;

        public float blockRadius;
        /// <summary>
        /// Static, so one offset is shared by every fishing NPC. It also sets the minimum shore
        /// distance of twice its value.
        /// </summary>
        protected static float fishOffsetFromBoat = 20f;

		 
		public RuntimePeopleItem fishFx;

		public float timeStop;
           
		public void Initialize(RuntimeNpc npc, object settings)
		{
			this.npc = npc;
		}

		/// <summary>
		/// The tap callback places the effect 20 units from the destination, along the heading from
		/// the boat to the spot rotated 270 degrees about the vertical axis.
		/// </summary>
		public override BehaveResult TickBlockSpotAction (Tree sender)
		{
			var fxEntity = GameData.PeopleItems.GetItemById(352);
			fishFx = RuntimePeopleItemPool.Mono.Get(fxEntity);
			fishFx.Promise().Tap(x => 
			{
				var fwd = (destination - npc.GameObject.transform.position);

				var offsetRot = Quaternion.LookRotation(fwd) * Quaternion.Euler(new Vector3(0,270,0));

				var wPos = destination + offsetRot*Vector3.forward*fishOffsetFromBoat;

				x.GameObject.transform.position = wPos;
			});
			fishFx.Load();
			// The base action supplies the returned result.
			return base.TickBlockSpotAction (sender);
		}

		public override BehaveResult TickFindSpotAction (Tree sender)
		{
			var bPos = npc.GameObject.transform.position;
			// Picks a point within 40 units on the XZ plane. The y value stays at the boat's
			// height before it is sampled.
			var nPos = UnityEngine.Random.insideUnitCircle*40;
				destination = bPos + new Vector3(nPos.x,0,nPos.y);
			NavMeshHit hit;
			// Snaps the point to the Water area within 5 units. If that fails, the unsnapped point
			// is kept for the edge check.
			var success = NavMesh.SamplePosition(destination, out hit, 5, 1 << NavMesh.GetAreaFromName("Water"));

			if (success)
			{
				this.destination = hit.position;
			}


			var findsClosestEdge= NavMesh.FindClosestEdge(this.destination,out hit,1 << NavMesh.GetAreaFromName("Water"));

			if (findsClosestEdge)
			{
                float distanceFromArgetToClosestShoreLine = (hit.position - destination).magnitude;
                
				// With an offset of 20, spots less than 40 units from the nearest edge are
				// rejected.
				if (distanceFromArgetToClosestShoreLine < fishOffsetFromBoat*2)
					return BehaveResult.Failure;
			}

			// A fresh path object is created on each search, even one that then fails.
			navMeshPath = new NavMeshPath();
			
			if (!success)
				return BehaveResult.Failure;

			var calcPath = NavMesh.CalculatePath(
				bPos,
				destination, 
				1 << NavMesh.GetAreaFromName("Water"), 
				navMeshPath);

			if (!calcPath)
				return BehaveResult.Failure;


			return BehaveResult.Success;
		}

		public override BehaveResult TickCalculatePathAction (Tree sender)
		{
			if (navMeshPath.status != NavMeshPathStatus.PathComplete)
			{
				return BehaveResult.Failure;
			}

			return BehaveResult.Success;
		}

		public override BehaveResult TickFinishFishingAction (Tree sender)
		{
			// Needs the effect obtained in TickBlockSpotAction.
			this.fishFx.Release();
			this.fishFx = null;
			return BehaveResult.Success;
		}

		public override BehaveResult TickStartFishingAction (Tree sender)
		{
			// Fishing ends 10 seconds after this call.
			this.timeStop = Time.time + 10;
			npc.animationPlayer.Play("work","idle").AsPromise();
			return BehaveResult.Success;
		}

		public override BehaveResult TickFishAction (Tree sender)
		{
			return timeStop < Time.time ? BehaveResult.Success : BehaveResult.Active;
		}
   
		public override BehaveResult TickStartMovementAction (Tree sender)
		{
			var success = npc.navMeshAgent.SetPath(navMeshPath);

			if (!success)
				return BehaveResult.Failure;

			npc.navMeshAgent.Resume();
			
			return BehaveResult.Success;
		}

		public override BehaveResult TickMoveAction (Tree sender)
		{
			if (npc.navMeshAgent.pathPending)
				return BehaveResult.Active;
				
			if (npc.navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete)
			{
				return BehaveResult.Failure;
			}

			// Arrival counts once the agent is within blockRadius of the end of the path.
			if (npc.navMeshAgent.remainingDistance > blockRadius)
				return BehaveResult.Active;

			return BehaveResult.Success;
		}
	}
}
