using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using Brineria.Game;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine.EventSystems;

namespace Project.Game.UI.uGUI.Windows.BankWindow
{
	/// <summary>
	/// A coin or money pack: its first reward as an entity count, the pack's icon and a buy button
	/// priced from the store once its products are fetched. Buying emits the payment on the view's
	/// dispatcher.
	/// </summary>
	public class BankWindowBountyItemView : EntityCountItemRendererBase<BankWindowElementData>
	{
		public class BuyLinks : UILinksStore
		{
			public ColorBurnButton BuyButton { get { return RequireLinks<ColorBurnButton>("buy-button"); } }
			public ButtonLinks LoadingButton { get { return RequireLinks<ButtonLinks>("loading-button"); } }
		}

		public readonly BuyLinks __ = new BuyLinks();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			UILinks.InitLinks(__, gameObject);
			__.BuyButton.Events.AddEvent(EventTriggerType.PointerClick, Click);
		}

		private void Click(uGUIEventListener source)
		{
			Dispatcher.Emit(new BankItemSelectedEvent { item = Data.payment });
		}

		public override void SetData(BankWindowElementData data)
		{
			var payment = data.payment;
			item = payment.rewards != null && payment.rewards.size > 0 ? payment.rewards.array[0].item : GameEntityCount.Void;
			entity = item.entity;

			base.SetData(data);

			GameResources.NextOverrideSprite(_.Icon, payment);

			var coinable = payment.coinsCost > 0;
			var fetched = coinable || BankWindowData.fetched;
			__.BuyButton.GameObject.SetActive(fetched);
			__.LoadingButton.GameObject.SetActive(!fetched);
			__.BuyButton.Icon.Activate(coinable);

			var product = data.product;
			__.BuyButton.Value.SetText(product != null
				? product.FormattedPrice
				: coinable ? TextService.Formatters.Numeric(payment.coinsCost) : TextService.Formatters.Price(payment.realCost));
		}
	}
}
