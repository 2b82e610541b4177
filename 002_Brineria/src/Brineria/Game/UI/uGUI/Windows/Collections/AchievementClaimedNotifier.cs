/*
 * Slides in a widget when an achievement is completed outside the primary tutorial, showing its
 * icon and name for five seconds before hiding. A new completion restarts the timer. The claim
 * button opens collections only while the widget is showing.
 */
using Brineria.Game;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI.uGUI;
using Brineria.UI;
using Brineria.Game.UI.Symbols;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
	using Promises;
	using BRARIMEX;
	using BRARIMEX.Utility;
	using UnityEngine.Events;

	public class AchievementClaimedNotifier : View<AchievementClaimedNotifier.Links>, IStaticRenderer
	{
		protected Brineria.Game.UI.uGUI.Windows.Achievements.AchievementsData collection;

		public static EventID OpenCollections = "OpenCollections";

		protected Vector2 hidePos;
		protected IPromise showPromice;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			@_.ClaimRewardButton.SubscribeClick(WidgetClickHandler);

			// The starting position is the hidden position that Hide restores.
			hidePos = RectTransform.anchoredPosition;

			Context.Game.Tie<QuestData>(AchievementEvent.ACHIEVEMENT_DONE, AchievementCompleteHandler);
		}

		private void WidgetClickHandler()
		{
			if (showPromice == null)
			{
				return;
			}
			
			Dispatcher.EmitID(OpenCollections);
		}

		public void RenderStatic()
		{
			@_.ClaimRewardButton.Label.SetText(TextService.AchievementsUI.AchievementWidgetClaimButton);
		}

		private void AchievementCompleteHandler(QuestData quest)
		{
			if(GameService.IsPrimaryTutorial())
				return;

			var item = quest.QuestEntity;
			GameResources.NextOverrideSprite(@_.Icon, item.IconPath);
			@_.Label.SetText(TextService.GetText(item.Name));
			AppearWidget();
		}

		public void Hide()
		{
			ClearPromise();
			RectTransform.anchoredPosition = hidePos;
			GameResources.NextOverrideSprite(@_.Icon, (IHaveIcon)null);
		}

		private void AppearWidget()
		{
			// Only y changes: the widget moves to y 0 and keeps its x.
			RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, 0f);
			ClearPromise();
			showPromice = PromiseHelpers.Delay(5f);
			// Done runs Hide after the delay. Hide clears this promise, which disables clicks
			// until the next completion.
			showPromice.Done(Hide);
		}

		private void ClearPromise()
		{
			if (showPromice != null)
			{
				((Deferred)showPromice).Clear();
			}
			showPromice = null;
		}

		public class Links : ButtonLinks
		{
			public ColorBurnButton ClaimRewardButton
			{
				get { return RequireLinks<ColorBurnButton>("claim-reward-button"); }
			}
		}
	}
}
