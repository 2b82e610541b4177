/*
 * Declares the opt-in view's two signals and binds its buttons to them. RenderStatic fills in the
 * localized title, prompt and button texts, and Links looks up the child elements by name.
 */
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using UnityEngine.UI;

namespace Assets.Project.Game.UI.uGUI.Windows.NotificationsWindow
{
	public class NotificationsWindowView : View<NotificationsWindowView.Links>, IStaticRenderer
	{
		/// <summary>
		/// Readonly, so the mediator's listeners stay attached for the whole life of the view.
		/// </summary>
		public readonly Signal onConfirm = new Signal();
		public readonly Signal onCancel = new Signal();
		


		protected override void OnInitialize()
		{
			base.OnInitialize();

			// The X button and the Later button both send onCancel, so the mediator cannot tell
			// them apart.
			@_.XButton.SubscribeClick(onCancel.Dispatch);
			@_.LaterButton.SubscribeClick(onCancel.Dispatch);
			@_.YesButton.SubscribeClick(onConfirm.Dispatch);
		}

		public void RenderStatic()
		{
			// Only fixed localized strings are set here; nothing depends on runtime state.
			@_.TitleLabel.SetText(GameLang.GET_NOTIFIED);
			@_.PromoWidget.Label.SetText(GameLang.NOTIFICATION_SOFT_PROMPT);
			@_.LaterButton.Label.SetText(GameLang.BUTTON_LATER);
			@_.YesButton.Label.SetText(GameLang.YES);
		}





		public class Links : UILinksStore
		{
			public IUIText TitleLabel
			{
				// The title text lookup is cached by object name and is required to exist.
				get { return this.RequireCacheByObject("title-label", UIFactory.GetTextFunc); }
			}

			public ImageQuick BannerIcon
			{
				// The banner icon is fetched without a require check and is not used in this
				// view's own code.
				get { return this.GetComponentByObject<ImageQuick>("banner-icon"); }
			}

			public ButtonLinks PromoWidget
			{
				get { return this.RequireLinks<ButtonLinks>("promo-widget"); }
			}
			
			public ColorBurnButton XButton
			{
				get { return this.RequireLinks<AnimatedButton>("x-button"); }
			}

			public ColorBurnButton YesButton
			{
				get { return this.RequireLinks<AnimatedButton>("yes-button"); }
			}

			public ColorBurnButton LaterButton
			{
				get { return this.RequireLinks<AnimatedButton>("later-button"); }
			}


		}

		
	}
}
