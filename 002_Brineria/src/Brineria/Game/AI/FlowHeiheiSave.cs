/*
 * Runs a one-shot scripted sequence that removes a building together with the professional NPC
 * bound to it. Initialization looks up that NPC and fails the flow if there is none or it has no
 * view. Once started, the flow blocks the window queue and plays the NPC's fly and the building's
 * break animations. It then despawns the NPC, detaches it from its spawn point and clears its
 * building and spawn IDs. Finally it releases the queue, respawns the NPC and, four seconds later,
 * disposes and destroys the building.
 */
using System.Collections;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI.Runtime;
using Promises;
using UnityEngine;
using Brineria.Collections;
using Brineria.Motion;
using Brineria.UI;
using BRARIMEX;

namespace Brineria.Game.AI
{
	public class FlowHeiheiSave : FlowFocusObject
	{
	    /// <summary>
	    /// Kept between the start of ExecuteFlow and CompleteQueueObject so the queue entry can be
	    /// completed exactly once.
	    /// </summary>
	    protected GameQueueObject queueObject;
		private RuntimeNpc runtimeNpc;

		public FlowHeiheiSave(PlayerBuilding playerBuilding)
			: base(playerBuilding)
		{
		}

		public override string GetName()
		{
			return Names.FlowHeiheiSave;
		}

		protected override Promises.IPromise DoInitialize()
		{
			// The coroutine only records a failure through Fail; the follow-up StatementCheck is
			// what turns that flag into a rejected promise carrying FailureReason.
			return
			Promises.PromiseHelpers.AsPromise(TryInitialize())
			.Then(() => Promises.PromiseHelpers.StatementCheck(()=>!Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			runtimeNpc = npcManager.GetBoundProfessional(playerBuilding);
			if (runtimeNpc == null || !runtimeNpc.HasView)
			{
				Fail("NO_BOUND_NPC");
			}
			yield break;
		}

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		private IEnumerator ExecuteFlow()
		{
		    // A queue entry with a very low priority and an empty callback, held in the window
		    // queue for the length of the sequence.
		    queueObject = new GameQueueObject
		    {
		        Context = this,
		        Priority = -1000,
		        Func = a => { }
		    };
		    WindowSystem.Mono.Queue.Enqueue(queueObject);
            FlowState = FlowState.Running;

            var runtimePlayer = runtimeNpc.animationPlayer;
			var heiheiFlight = runtimePlayer.Play(new MecanimPlaybackParams{actionType = "fly",forceInstant = true,waitFor="idle"}).AsPromise();

			var animator = placingWrapper.RootGameObject.transform.GetComponentInChildren<Animator>();
			Promises.IPromise destroy = null;
			if (animator != null)
			{
				var info = MecanimAnimationPlayer.Get(animator.gameObject).Play(new MecanimPlaybackParams { actionType = "broke", forceInstant = true });
				destroy = info.AsPromise();
			}
			placingBuilding.BuildingIconManager.CollectMoney(true);
			WindowService.ContractWindow.Close(true);

			// Targets a point one unit ahead along the camera's current view direction, and makes
			// the move last 1.2 seconds with a sine ease-out.
			camera.ViewToPoint(camera.transform.position + camera.transform.forward, camera.transform.forward, 90f, false);
			camera.moveTimeline.Duration = 1.2f;
			camera.defaultMove.easing = new SineEase{EaseMode = EasingMode.EaseOut};

			yield return new WaitForSeconds(1f);
			runtimeNpc.TryDespawnView();
			yield return new WaitForSeconds(1f);
			var asProf = runtimeNpc as RuntimeProfessional;
			// The lookup needs the model's building and spawn point IDs, so it has to run before
			// those IDs are reset to 0 below.
			var spawnPoint = SpawnPointManager.Mono.FindSpawn(asProf.model.buildingID,asProf.model.spawnPointID);
			if (spawnPoint != null)
			{
				spawnPoint.UnAssignCreature(runtimeNpc);
			}
			asProf.model.spawnPointID = 0;
			asProf.model.buildingID = 0;

		    // The queue entry is released and the state set to Finished before the respawn and the
		    // 4-second wait, so the building is still present for a while after the flow reports
		    // it is done.
		    CompleteQueueObject();
			FocusService.Mono.UI.Blur(true);
			FlowState = FlowState.Finished;


			// revive hei hei
			runtimeNpc.TrySilentSpawnView();
			yield return new WaitForSeconds(4f);


			// destroy building
			placingBuilding.Dispose();
			// Disposes the placed scene object first, then removes the player building from the
			// game state.
			GameState.DestroyBuilding(playerBuilding, false);

			yield break;
		}

	    private void CompleteQueueObject()
	    {
	        // Returns early on a second call, and clearing the field afterwards means Complete
	        // never runs twice on the same entry.
	        if (queueObject == null)
	        {
	            return;
	        }
	        queueObject.Complete();
	        queueObject = null;
	    }
	}
}
