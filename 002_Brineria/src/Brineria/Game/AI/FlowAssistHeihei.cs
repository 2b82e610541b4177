/*
 * Focus flow that keeps showing a player building, its bound professional and the contract window
 * until a contract has been started there. Initialization fails when no bound professional with a
 * view exists. Starting runs the loop as a cancelable coroutine while a low-priority queue object
 * sits in the window queue, completed when the loop ends.
 */
using System;
using System.Collections;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Collections;
using Brineria.UI;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using BRARIMEX.Extensions;
using Brineria.Game.UI;
using Promises;
using UnityEngine;
using BuildingEntity = Brineria.Game.BuildingEntity;

namespace Brineria.Game.AI
{
	public class FlowAssistHeihei : FlowFocusObject
	{
		protected GameQueueObject queueObject;
		private RuntimeNpc runtimeNpc;

		public FlowAssistHeihei(PlayerBuilding playerBuilding) : base(playerBuilding)
		{

		}

		public override string GetName()
		{
			return Names.FlowAssistHeihei;
		}

		protected override IPromise DoInitialize()
		{
			return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			runtimeNpc = npcManager.GetBoundProfessional(playerBuilding);
			if (runtimeNpc == null || !runtimeNpc.HasView)
			{
				Fail("NO_BOUND_NPC");
				yield break;
			}
		}

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		private IEnumerator ExecuteFlow()
		{
			// Priority -1000 with a no-op Func keeps this entry in the window queue for the whole
			// run.
			queueObject = new GameQueueObject
			{
				Context = this,
				Priority = -1000,
				Func = a => { }
			};
			Brineria.UI.WindowSystem.Mono.Queue.Enqueue(queueObject);
			FlowState = FlowState.Running;
			var planted = false;
			do
			{
				placingBuilding.Focuser().Focus();
				runtimeNpc.peopleView.Follow(true);
				yield return new WaitForSeconds(1);
				camera.Unfollow();
				var constructionContext = WindowService.ContractWindow;
				constructionContext.Data.Construction = playerBuilding;
				constructionContext.SetVisible(true);
				var dragToolManager = DragToolManager.Mono;
				// When the drag tool is inactive, waits until it reports activity and then clears
				// that flag so the next pass waits for a fresh activation; otherwise waits a
				// single frame.
				if (!dragToolManager.IsActive)
				{
					while (!dragToolManager.wasActiveLastFrame)
					{
						yield return null;
					}
					dragToolManager.wasActiveLastFrame = false;
				}
				else
				{
					yield return null;
				}
				int value;
				var hasKey = playerBuilding.Counter.values.TryGetValue(ConstructionCounter.LaunchContract(null), out value);
				// Done once the building has a contract or its LaunchContract counter is above
				// zero; otherwise the loop focuses and opens the window again.
				planted = playerBuilding.Contract != null || (hasKey && value > 0);
			} while (!planted);
			FlowState = FlowState.Finished;
			CompleteQueueObject();
		}

		public override bool CanLoseFocus(FocusScope scope, object other)
		{
			// Refuses every request to take focus away while this flow holds it.
			return false;
		}

		private void CompleteQueueObject()
		{
			if (queueObject == null)
			{
				return;
			}
			queueObject.Complete();
			queueObject = null;
		}
	}
}
