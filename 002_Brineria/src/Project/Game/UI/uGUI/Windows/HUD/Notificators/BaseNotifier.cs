/*
 * Base for HUD notice widgets that NotificatorsController shows one at a time. Links finds the
 * texts, icon, ready marker, progress bar, claim button, badge and animator by name. Clicks on the
 * whole widget and on the claim button both call OpenRelatedWindow, which subclasses override.
 * Show raises the animator's "show" flag and starts a 5-second delay. When it resolves, the flag
 * is cleared, and 0.2 seconds later CompleteHandler emits COMPLETE so the controller can show the
 * next notice. Subclasses that override CompleteHandler call base so COMPLETE is still emitted.
 */
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Elements;
using Promises;
using System;
using Project.Game.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public class BaseNotifier : View<BaseNotifier.Links>, IDisposable, IStaticRenderer, IView, IVisibilitySwitch, INotifier
	{
		public class Links : UILinksStore
		{
			public IUIText ObjectiveText
			{
				get
				{
					return RequireCacheByObject("objective-text", UIFactory.GetTextFunc);
				}
			}

			public IUIText TitleText
			{
				get
				{
					return RequireCacheByObject("title-text", UIFactory.GetTextFunc);
				}
			}

			public ImageQuick Icon
			{
				get
				{
					return GetComponentByObject<ImageQuick>("icon");
				}
			}

			public GameObject Ready
			{
				get
				{
					return this["ready"];
				}
			}

			public FilledProgressBar Progress
			{
				get
				{
					return RequireLinks<FilledProgressBar>("progress", null);
				}
			}

			public AnimatedButton ClaimRewardButton
			{
				get
				{
					return RequireLinks<AnimatedButton>("claim-reward-button", null);
				}
			}

			public ButtonLinks ReadyBadge
			{
				get
				{
					return RequireLinks<ButtonLinks>("ready-badge", null);
				}
			}

			public Animator Animator
			{
				get
				{
					return RequireComponentByObject<Animator>("animator", null);
				}
			}
		}

		/// <summary>
		/// The pending 5-second hide timer, or null when none is running.
		/// </summary>
		protected IPromise showPromice;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			@_.Animator.TryInitialize();
			EventListener.SubscribeClick(delegate(uGUIEventListener e)
			{
				OpenRelatedWindow();
			});
			@_.ClaimRewardButton.SubscribeClick(new System.Action(OpenRelatedWindow));
			UICreationTools.SetupButtonWithColorBurn(gameObject, true);
		}

		protected virtual void OpenRelatedWindow()
		{
		}

		public void Show()
		{
			@_.Animator.TrySetBool("show", true);
			// Calling Show while already shown rejects the old timer and restarts the full 5
			// seconds.
			ResetPromice();
		}

		private void ResetPromice()
		{
			DesrtoyPromice();
			CreatePromice();
		}

		private void DesrtoyPromice()
		{
			bool hasPromise = showPromice != null;
			if (hasPromise)
			{
				// The pending timer is rejected before its reference is dropped.
				PromiseHelpers.RejectClear((Deferred)(object)showPromice);
			}
			showPromice = null;
		}

		private void CreatePromice()
		{
			showPromice = PromiseHelpers.Delay(5f);
			showPromice.Done(new Action(HideWidgetHandler));
		}

		private void HideWidgetHandler()
		{
			@_.Animator.TrySetBool("show", false);
			DesrtoyPromice();
			// COMPLETE is raised 0.2 seconds after the show flag is cleared, not at the same
			// moment.
			PromiseHelpers.Delay(0.200f).Done(new Action(CompleteHandler));
		}

		protected virtual void CompleteHandler()
		{
			NotifierEvents.COMPLETE.Emit<INotifier>(this, Dispatcher, null);
			// The icon sprite is cleared after COMPLETE is emitted. Subclasses set it again in
			// their own update before the next show.
			@_.Icon.ClearSprite();
		}

		public virtual void RenderStatic()
		{
			@_.Progress.Label.SetText(TextService.AchievementsUI.ProgressLabel);
			@_.ClaimRewardButton.Label.SetText(TextService.AchievementsUI.AchievementWidgetClaimButton);
			@_.ReadyBadge.Label.SetText(TextService.AchievementsUI.ReadyLabel);
		}
	}
}
