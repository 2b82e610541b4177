/*
 * Runs a tutorial-style prompt that makes a building blink and optionally points a tutorial finger
 * or a harvest gesture at it until the player taps. Every running instance registers in a shared
 * static list. When any one of them ends, it empties that list, stops all registered flows and
 * marks them finished, so a single tap ends every concurrent prompt. Clicks received through
 * DoReceiveClick set the finished state, which ends the polling loop, and can also collect the
 * building's money. While a tutorial is active, focus is only given up to another building that
 * has its own running instance of this flow.
 */
using Brineria.Collections;
using Brineria.UI;
using Brineria.Motion;
using Promises;
using System;
using System.Collections;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using UnityEngine.UI;

using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI;
using CityBuilder.Buildings.Data;

namespace Brineria.Game.AI
{
	public class FlowMultipleFocusToBuildingAssist : FlowFocusObject
	{
		private readonly bool _collectMoney;
		private readonly bool _showFinger;

		/// <summary>
		/// Shared by all instances. It is created by the first flow to start and reset to null by
		/// the first flow to finish, which also returns the array to the pool.
		/// </summary>
		private static DynamicArray<FlowMultipleFocusToBuildingAssist> Flows;

		private uGUITutorialFinger finger;
		/// <summary>
		/// Assigned externally; the multi-building harvest gesture is used only when this holds
		/// more than one building.
		/// </summary>
		public DynamicArray<PlayerBuilding> allBuildings;
		private HarvestGesture harvestGesture;

		public FlowMultipleFocusToBuildingAssist(CityBuilder.Buildings.Data.IPlacingBuilding placing, bool collectMoney, bool showFinger)
			:base(placing.PlayerBuildingEntity)
		{
			_collectMoney = collectMoney;
			_showFinger = showFinger;
		}

		public override string GetName()
		{
			return Names.FlowMultipleFocusToBuildingAssist;
		}

		protected override IPromise DoInitialize()
		{
			return
			Promises.PromiseHelpers.AsPromise(TryInitialize())
			.Then(() => Promises.PromiseHelpers.StatementCheck(()=>!Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			yield break;
		}

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		private IEnumerator ExecuteFlow()
		{

			if (Flows == null)
			{
				Flows = DynamicArray<FlowMultipleFocusToBuildingAssist>.Lazy.Get();
			}
			Flows.Add(this);
			FlowState = FlowState.Running;

			// Captured before the wait so that the same focus object is refreshed once the flow
			// ends.
			var constructionFocus = placingBuilding.Focuser();

			yield return new WaitForSeconds(0.2f);

			ShowFinger();

			// Polls once per frame. The loop ends when a click sets Finished, when logic is
			// stopped, or when visuals stop outside the primary tutorial.
			while (FlowState != FlowState.Finished && !LogicStopped)
			{
				if (!GameService.ActivePlayer.Tutorial.IsPrimaryTutorial() && VisualsStopped)
				{
					break;
				}
				yield return null;
			}
			HideFinger();
			FlowState = FlowState.Finished;
			var tempFlows = Flows;
			if (tempFlows != null)
			{
				// The static field is cleared before the loop, so a flow stopped here finds no
				// list when it reaches this point, and no flow is stopped twice. The loop includes
				// this flow too.
				Flows = null;
				for (int i = 0; i < tempFlows.size; i++)
				{
					var flow = tempFlows.array[i];
					flow.Stop();
					flow.FlowState = FlowState.Finished;
				}
				DynamicArray<FlowMultipleFocusToBuildingAssist>.Lazy.Return(ref tempFlows);
			}
			constructionFocus.UpdateUI();
		}

		private void ShowFinger()
		{
			placingWrapper.SetBlinking(true);
			// Reset first so that HideFinger does nothing with the finger when the prompt is
			// disabled or the registry returns no finger.
			finger = null;
			if (_showFinger)
			{
				finger = uGUIRegistry.Get<uGUITutorialFinger>();
				if (finger == null)
				{
					return;
				}
				finger.owner = this;

				if (allBuildings != null && allBuildings.size > 1)
				{
					harvestGesture = new HarvestGesture();
					harvestGesture.Start(allBuildings,null,null);
				}
				else
				{
					// Single-building case: a pulsing finger whose tap is forwarded to the
					// building icon. Its position is recomputed from the icon's attach point
					// projected to screen space through the camera.
					finger.SetFinger(FingerType.PulseSmall);
					finger.onClick = () =>
					{
						placingBuilding.BuildingIconManager.OnUIClick();
					};
					var position = new FunctionValue<Vector2>(() => camera.camera.WorldToScreenPoint(placingBuilding.BuildingIconManager.hoverControl.AttachPoint.position - new Vector3(0, 0f, 0)));
					finger.SetPosition(position);
					finger.Open();
				}
			}
		}

		private void HideFinger()
		{
			placingWrapper.SetBlinking(false);
			harvestGesture.TryDispose();
			harvestGesture = null;
			if (finger != null)
			{
				// The registry finger can be taken over by another flow, so it is closed only if
				// this flow still owns it.
				if (finger.owner == this)
				{
					finger.Close();
					finger.owner = null;
				}
				finger = null;
			}
		}

		public override void DoReceiveClick()
		{
			base.DoReceiveClick();
			// Setting Finished ends the polling loop in ExecuteFlow on its next frame, which then
			// shuts down every registered flow.
			FlowState = FlowState.Finished;
			placingWrapper.PlayTapEffect(true);
			if (_collectMoney)
			{
				placingBuilding.BuildingIconManager.CollectMoney(false);
			}
		}

		protected override void GotFocus(FocusScope scope)
		{
			base.GotFocus(scope);

			var uiFocusOld = placingBuilding.Focuser();
			uiFocusOld.DefaultFollow();
			// Moves the camera to the building only when no enabled construction follow exists
			// after DefaultFollow.
			if (uiFocusOld.FollowConstruction == null || !uiFocusOld.FollowConstruction.Enabled)
			{
				CameraControl.Mono.FocusToConstructionByZone(placingBuilding, 0.1f, 1f);
			}
		}

		public override bool CanLoseFocus(FocusScope scope, object other)
		{
			// Outside the tutorial focus can always move on. Inside it, focus passes only to a
			// construction focus whose building has a running flow of this type; anything else
			// keeps focus here.
			if (!HUDWindow.Mono.IsTutorial)
			{
				return true;
			}

			var uiFocus = other as UIConstructionFocus;
			if (uiFocus == null)
			{
				return false;
			}

			var view = uiFocus.View;
			if (view == null)
			{
				return false;
			}
			var asFlow = view.BuildingObject.FlowFocusObject as FlowMultipleFocusToBuildingAssist;
			return asFlow != null && asFlow.IsRunning();

		}
	}
}
