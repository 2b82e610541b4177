/*
 * Notifier for OceanFest challenge trades. It listens for third-stage trade-advance events.
 * Outside the primary tutorial, an event whose challenge is OceanFest stores that challenge, fills
 * the widget and asks to be shown. The objective formats the current trade's caption with the
 * localized name of the first price entity. Progress compares the player's owned count of that
 * entity with the required count. Clicking focuses the OceanFest window, and completion drops the
 * stored challenge.
 */
using Brineria;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.Windows.OceanFest;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.OceanFest;
using System;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD;
using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public class GiftByTheSeaNorifier : BaseNotifier
	{
		protected PlayerChallenge challenge;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			Context.Game.Tie<PlayerChallengeEvent>(PlayerChallengeEvent.TASK_TRADE_ADVANCE_THIRD, ResolveState);
		}

		private void ResolveState(PlayerChallengeEvent evt)
		{
			bool isPrimaryTutorial = GameService.IsPrimaryTutorial();
			if (!isPrimaryTutorial)
			{
				// Events for any other challenge type are ignored and leave the stored challenge
				// unchanged.
				bool notOceanFest = evt.challenge.Type != ChallengeType.OceanFest;
				if (!notOceanFest)
				{
					challenge = evt.challenge;
					UpdateData();
					NotifierEvents.REQUIRE.Emit<INotifier>(this, Dispatcher, null);
				}
			}
		}

		private void UpdateData()
		{
			JobEntity currentTrade = challenge.GetCurrentTrade();
			// Only the first entry of the trade price is shown, so price must hold at least one
			// entry.
			GameEntityCount gameEntityCount = currentTrade.price[0];
			string captionFormat = TextService.GetText(currentTrade.caption);
			// The caption text is used as a format string, with the entity name as argument {0}.
			string objective = string.Format(captionFormat, gameEntityCount.entity.Localize());
			@_.ObjectiveText.SetText(objective);
			ItemEntity assignedProfEntity = challenge.Behaviour.GetAssignedProfEntity();
			@_.Icon.NextOverrideSprite(assignedProfEntity.GetProfCircleIcon());
			int haveCount = gameEntityCount.entity.HaveCount();
			// With 3 owned of 5 required, the bar shows 3/5 and the ready marker is hidden. With 5
			// or more, the marker shows and the bar is hidden.
			bool isReady = haveCount >= gameEntityCount.count;
			@_.Progress.SetProgress(haveCount, gameEntityCount.count);
			@_.Progress.SetVisible(!isReady);
			UnityTools.Activate(@_.Ready, isReady);
		}

		protected override void CompleteHandler()
		{
			base.CompleteHandler();
			challenge = null;
		}

		protected override void OpenRelatedWindow()
		{
			WindowService.OceanFestWindow.Focus(true);
		}

		public override void RenderStatic()
		{
			base.RenderStatic();
			@_.TitleText.SetText(TextService.OceanFest.WidgetTitle);
		}
	}
}
