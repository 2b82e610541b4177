/*
 * Stages a scripted scene in which the first professional NPC that IsHeiHei reports is placed on a
 * fixed spawn point of a fixed building while the camera frames the construction. Initialization
 * fails if no such NPC exists, if it has no view, or if it is not a RuntimeProfessional. On start,
 * the flow enqueues a window-queue object and disables every Animator under the placed building.
 * It then assigns the NPC to the spawn point and moves the camera. Afterwards it zeroes the NPC's
 * building and spawn IDs, completes the queue object and advances the quest assist. A delayed
 * callback re-enables the animators, unassigns the spawn point and rebuilds the NPC's view.
 */
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Collections;
using Brineria.Data;
using Brineria.Game;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using S = Brineria.GameService;
using UI = UnityEngine.UI;
using View = Brineria.Game.UI.View;

namespace Brineria.Game.AI
{
	public class FlowHungryGuySetHeiheiOnTree : FlowFocusObject
	{
		public FlowHungryGuySetHeiheiOnTree(PlayerBuilding playerBuilding)
			: base(playerBuilding)
		{ }

		#region Variables
		protected GameQueueObject queueObject;

		/// <summary>
		/// Set only by TryInitialize, and DoInitialize rejects on any failure there, so ExecuteFlow
		/// can use it without a null check.
		/// </summary>
		private RuntimeProfessional heihei;

		/// <summary>
		/// Public and static, so other code can change which building and spawn point FindSpawn
		/// looks up.
		/// </summary>
		public static int treeBuilding = 436;
		public static int treeSpawn = 11542;
		#endregion

		#region Abstract Members Implementation
		public override string GetName() => Names.FlowHungryGuySetHeiheiOnTree;

		/// <summary>
		/// Runs the initialization coroutine as a promise, then rejects with FailureReason if any
		/// Fail call happened along the way.
		/// </summary>
		protected override IPromise DoInitialize()
			=> TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));

		protected IEnumerator TryInitialize()
		{
			var runtimeNpc =
				npcManager.GetProfessionals().FirstOrDefault(x => x.IsHeiHei());

			if (runtimeNpc == null)
			{
				Fail("NO_runtimeNpc_FOUND");
				yield break;
			}

			if (!runtimeNpc.HasView)
			{
				Fail("runtimeNpc_HAS_NO_VIEW");
				yield break;
			}

			// The as cast yields null instead of throwing when the found NPC is not a
			// RuntimeProfessional, which the next check turns into a failure.
			heihei = runtimeNpc as RuntimeProfessional;

			if (heihei == null)
			{
				Fail("HEIHEI IS NOT PROF");
				yield break;
			}
			yield break;
		}

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		private IEnumerator ExecuteFlow()
		{
			queueObject = new GameQueueObject
			{
				Context = this,
				Priority = -1000,
				Func = delegate
				{
					return;
				},
			};

			Brineria.UI.WindowSystem.Mono.Queue.Enqueue(queueObject);

			// The animators stay disabled while the NPC is placed; they are re-enabled either on
			// the missing-spawn failure path or in the delayed callback.
			var animators = placingWrapper.RootGameObject.GetComponentsInChildren<Animator>();

			foreach (var animator in animators)
			{
				animator.enabled = false;
			}


			FlowState = FlowState.Running;
			// If FindSpawn returns null, the animators and the queue slot are restored before failing.
			var spawnPoint = SpawnPointManager.Mono.FindSpawn(treeBuilding, treeSpawn);
			if (spawnPoint == null)
			{
				foreach (var animator in animators)
				{
					animator.enabled = true;
				}
				CompleteQueueObject();
				Fail("NO_spawnPoint_FOUND");
				yield break;
			}
			spawnPoint.AssignCreature(heihei);
			heihei.SetFlow(this);

			// Bounds are read once and passed to UseConstant, so the camera frames a fixed box
			// rather than tracking later changes.
			var bounds = uiConstructionFocus.View.GetBoundsForCamera();

			var followConstruction = CameraPointViewByLiveBounds.Get();
			followConstruction.UseZoneUI = false;
			followConstruction.Enabled = true;
			followConstruction.Direction = null;

			followConstruction.bounds.UseConstant(bounds);
			followConstruction.SetMinMaxSize(0.9f, 1f);
			followConstruction.ForceZoneUI = true;

			yield return ViewTo(followConstruction);

			FlowState = FlowState.Finished;

			heihei.model.buildingID = 0;
			heihei.model.spawnPointID = 0;
		

			// The restore runs later and is not awaited, so it null-checks each animator, which in
			// Unity also catches destroyed objects.
			PromiseHelpers.Delay(10).Done(() =>
			{
				for (var i = 0; i < animators.Length; i++)
				{
					var animator = animators[i];
					if (animator != null)
					{
						animator.enabled = true;
					}
				}

				if (spawnPoint != null)
				{
					spawnPoint.UnAssignCreature(heihei);
				}

				if (heihei != null)
				{
					// Despawning and then silently respawning rebuilds the view after the creature
					// leaves the spawn point.
					heihei.TryDespawnView();
					heihei.TrySilentSpawnView();
				}
			});

			

			// The queue slot is released immediately, without waiting for the delayed restore.
			CompleteQueueObject();

			QuestService.NextQuestAssist();
		}

		/// <summary>
		/// Nulls the field after completing it, so a second call does nothing.
		/// </summary>
		private void CompleteQueueObject()
		{
			if (queueObject == null) return;
			queueObject.Complete();
			queueObject = null;
		}
		#endregion
	}
}
