/*
 * View for the locked territory popup: a title, a description, a close button and an optional buy
 * button with a price. Close clicks go out through NotifyClose and buy clicks go out as
 * BUY_BUTTON_CLICK on the view's dispatcher, where the mediator handles them.
 */
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Expand.Territory;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Territory
{
	public class LockedTerritoryView : View
	{
		public static readonly EventID BUY_BUTTON_CLICK = (EventID) "BUY_BUTTON_CLICK";

		public readonly Links @_ = new Links();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(@_, gameObject);

			@_.XButton.SubscribeClick(NotifyClose);
			@_.BuyButton.SubscribeClick(() => Dispatcher.EmitID(BUY_BUTTON_CLICK));
		}

		public void UpdateView(TrritoryLockedViewData data)
		{
			// When hasButton is false the button is hidden, and its label and price keep their old
			// values.
			@_.BuyButton.GameObject.Activate(data.hasButton);
			if (data.hasButton)
			{
				SetupButton(data.buttonLabel, data.cost);
			}

			@_.TitleText.SetText(data.title);
			@_.DescriptionText.SetText(data.description);
		}

		public void SetupButton(string label, GameEntityCount cost)
		{
			// True when the cost is not void; only then are the price icon and amount shown and
			// filled in.
			var isVoid = !cost.IsVoid;

			@_.BuyButton.Icon.Activate(isVoid);
			@_.BuyButton.Value.Activate(isVoid);
			@_.BuyButton.Label.SetText(label);

			if (isVoid)
			{
				@_.BuyButton.Icon.NextOverrideSprite(cost.entity.AsObject() as IHaveIcon);
				// The amount goes through the numeric formatter, with the cost entity's icon next
				// to it.
				@_.BuyButton.Value.SetText(TextService.Formatters.Numeric(cost.count));
			}
		}

		public class Links : UILinksStore
		{
			public IUIText TitleText
			{
				get { return this.RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
			}

			public IUIText DescriptionText
			{
				get { return this.RequireCacheByObject<IUIText>("description-text", UIFactory.GetTextFunc); }
			}

			public AnimatedButton BuyButton
			{
				get { return this.RequireLinks<AnimatedButton>("buy-button"); }
			}


			public AnimatedButton XButton
			{
				get { return this.RequireLinks<AnimatedButton>("x-button"); }
			}
		}
	}
}
