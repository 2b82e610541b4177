/*
 * Mediates the achievements window. On initialize it links the view's close and claim events to
 * AchievementsViewModel and listens for the model's change event. Each opening rebuilds the list,
 * then scrolls to a preselected achievement or to the first entry. A claim goes to the model,
 * whose change event flies the reward to the HUD and rebuilds the list again. Closing advances the
 * open-achievements quest step, restores the full HUD and clears the preselection.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows.Achievements.Elements;
using Brineria.UI;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.Controllers;
using Brineria.ResourceSystem;
using Brineria.Game.Data;
using Brineria.Automation;
using Brineria.Game.Automation;
using System.Linq;

namespace Brineria.Game.UI.uGUI.Windows.Achievements
{
	public class AchievementsUI : UIMediator<AchievementsUIView>, IBackTouchReceiver
	{
		/// <summary>
		/// Achievement to scroll to on the next opening; set it before opening, and it is cleared
		/// whether or not it was found.
		/// </summary>
		public AchievementEntity selected;
		protected AchievementsViewModel model;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			model = Context.Game.Get<AchievementsViewModel>();

			view.onClose += OnCloseHandler;

			view.onClaimReard += (AchievementsData data) =>
			{
				model.ClaimReward(data);
			};

			model.onAchievementsChanged += AchievementsClaimedHandler;
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			// Only player values stay on the HUD while this window is open; OnClosed puts back all
			// elements.
			WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);

			RebuildAll();

			if(selected != null)
			{
				SelectSpecifiedItem();
			}
			else
			{
				// Assumes the rebuilt list holds at least one entry.
				view.SelectItem(model.achievements[0]);
			}
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			QuestService.Advance(UIAdvanceData.OpenAchievements(GameService.ActivePlayer.City));
			WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);

			selected = null;
		}

		private void OnCloseHandler()
		{
			this.Close();
			// Also closes the contract window and drops UI focus; OnLostFocus skips these steps
			// and only closes this window.
			WindowService.ContractWindow.Close();
			FocusService.Mono.UI.Blur(null);
		}

		protected override void OnClickOut(uGUIEventListener source)
		{
			base.OnClickOut(source);

			OnCloseHandler();
		}

		private void AchievementsClaimedHandler(AchievementsData achievement)
		{
			// The item view is looked up before RebuildAll, because rebuilding refills and
			// re-sorts the entries the item views show.
			var taskView = view._.TasksDataGroup.GetViewBy(achievement);
			taskView._.Reward.FlyToHUD();

			RebuildAll();
		}

		void SelectSpecifiedItem()
		{
			var q = ListUtils.Find(model.achievements, (item) => item.achievement == selected);

			if(q != null)
				view.SelectItem(q);

			selected = null;
		}

		protected void RebuildAll()
		{
			model.UpdateData();
			view.SetAchievements(model.achievements);
		}

		protected override void OnLostFocus(FocusScope scope)
		{
			this.Close();
		}

		public void OnBackTouched()
		{
			OnCloseHandler();
		}

		public override bool IsAutomationAvailable()
		{
			return enabled;
		}

		protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
		{
			// The first row with a visible claim button is claimed by returning its click
			// unexecuted; only when no row has one is the close click executed and returned.
			foreach(var taskData in view._.TasksDataGroup.itemViews)
			{
				bool activeClaimButton = taskData._.ReadyState.GameObject.GetActive();
				if(activeClaimButton)
				{
					return windowUnit.concreteButtonClick.UseButton(taskData._.ReadyState.GameObject);
				}
			}

			var button = windowUnit.concreteButtonClick.UseButton(view._.XBtn.GameObject);
			button.Execute(actor);

			return button;
		}
	}
}
