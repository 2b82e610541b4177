/*
 * Draws one bank offer from its BankWindowElementData and reports clicks on its buy button.
 * SetData stores the data and repaints. Repaint reads the payment and the optional store product
 * to choose the background, amount, price text and icon. A click on the buy button emits a
 * BankItemSelectedEvent that carries the payment.
 */
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
	using Brineria.MVCS;
	using UnityEngine.EventSystems;

	public class BankWindowElementItem : ItemRenderer<BankWindowElementData>
	{
		/// <summary>
		/// Child-object lookups, bound to this GameObject in OnInitialize before the click handler
		/// is attached.
		/// </summary>
		public readonly Links @_ = new Links();

		public static EventID SelectItem = "SelectBankItem";

		protected override void OnInitialize()
		{
			base.OnInitialize();
			UILinks.InitLinks(@_, gameObject);
			@_.BuyButton.Events.AddEvent(EventTriggerType.PointerClick, Click);
		}

		private void Click(uGUIEventListener source)
		{
			Dispatcher.Emit(new BankItemSelectedEvent()
			{
				item = Data.payment
			});
		}

		protected void Repaint()
		{
			var payment = Data.payment;
			var product = Data.product;
			// Exactly one background is active: the rare one when the payment is highlighted, the
			// normal one otherwise.
			@_.NormalBack.Activate(!payment.highlight);
			@_.RareBack.Activate(payment.highlight);
			@_.Title.SetText(payment.Localize());

			// Only the first reward is shown, so the payment needs at least one reward. A count of
			// 1 leaves the amount blank, while 500 shows the formatted number.
			var item = payment.rewards[0];
			var itemAmount = item.item.count;
			@_.AmountText.SetText(itemAmount > 1 ? TextService.Formatters.Numeric(itemAmount) : string.Empty);

			var coinable = payment.coinsCost > 0;
			
			// Coin payments can be bought at once. Other payments show the loading button until
			// BankWindowData.fetched is set.
			var fetched = coinable || BankWindowData.fetched;
			@_.BuyButton.GameObject.Activate(fetched);
			@_.LoadingButton.GameObject.Activate(!fetched);

			@_.BuyButton.Icon.Activate(coinable);
			// The price text comes from the store product's formatted price if there is a product,
			// otherwise from the coin cost as a number, otherwise from the real cost formatted as
			// a price.
			var buyText = product != null
				? product.FormattedPrice
				: coinable ? TextService.Formatters.Numeric(payment.coinsCost) : TextService.Formatters.Price(payment.realCost);
			@_.BuyButton.Value.SetText(buyText);
			GameResources.NextOverrideSprite(@_.Icon, payment);
		}

		public override void SetData(BankWindowElementData data)
		{
			base.SetData(data);
			Repaint();
		}

		public class Links : UILinksStore
		{
			public IUIText AmountText
			{
				get { return RequireCacheByObject<IUIText>("amount-text", UIFactory.GetTextFunc); }
			}

			public ImageQuick Icon
			{
				get { return GetComponentByObject<ImageQuick>("icon"); }
			}

			public ColorBurnButton BuyButton
			{
				get { return RequireLinks<ColorBurnButton>("buy-button"); }
			}

			public ButtonLinks LoadingButton
			{
				get { return RequireLinks<ButtonLinks>("loading-button"); }
			}

			public GameObject NormalBack
			{
				get { return this["normal-back"]; }
			}

			public GameObject RareBack
			{
				get { return this["rare-back"]; }
			}

			public IUIText Title
			{
				get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
			}
		}
	}
}
