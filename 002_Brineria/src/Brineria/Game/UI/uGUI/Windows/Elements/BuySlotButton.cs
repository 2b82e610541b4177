/*
 * A two-step purchase button. Clicking the buy state swaps the view to the confirm state, which
 * shows the price. Reset returns the button to the buy state and refreshes the sale badges from
 * the active player's factory-slot discount.
 */
namespace Brineria.Game.UI.uGUI.Windows.Elements {
	using UnityEngine;
	using UnityEngine.UI;
	using BRARIMEX.Utility;
	using Brineria.UI;
	using Brineria.Assertions;
	using Brineria.Game;
	using Brineria.Game.UI;
	using Brineria.Game.UI.Symbols;

	public class BuySlotButton : AnimatedButton {

		public BuySlotState BuyState { get { return RequireLinks<BuySlotState>("buy-state"); } }
		public BuySlotState ConfirmState { get { return RequireLinks<BuySlotState>("confirm-state"); } }

		public override void Initialize() {
			base.Initialize();
			// Only the swap to confirm is wired here. CraftContextSlotView attaches the actual
			// purchase command to ConfirmState.
			BuyState.SubscribeClick(() => SetState(true));
		}

		public void Reset(int buyCost) {

			// Reset always drops back to the buy state, so a pending confirmation does not survive
			// a repaint.
			SetState(false);

			UpdateSale();

			// Both the plain label and the sale label get the same buyCost, and UpdateSale decides
			// which of the two is visible.
			ConfirmState.Value.SetText(TextService.Formatters.Numeric(buyCost));
			ConfirmState.Sale.Value.SetText(TextService.Formatters.Numeric(buyCost));

		}

		private void UpdateSale() {

			var saleDiscount = GameService.ActivePlayer.Discounts.GetActiveDiscount(DiscountType.FactorySlots);
			var haveSale = !(saleDiscount == null);

			// While a discount is active, the plain value is hidden and only the sale group's copy
			// of the price stays visible.
			ConfirmState.Value.Activate(!haveSale);

			BuyState.Sale.SetVisible(haveSale);
			ConfirmState.Sale.SetVisible(haveSale);

			if (haveSale) {
				BuyState.Sale.Label.SetText(TextService.GetText(saleDiscount.Entity.bonusText));
				ConfirmState.Sale.Label.SetText(TextService.GetText(saleDiscount.Entity.bonusText));
			}
		}

		private void SetState(bool isConfirm) {

			BuyState.GameObject.Activate(!isConfirm);
			ConfirmState.GameObject.Activate(isConfirm);
		}

		public class BuySlotState : ButtonLinks {

			public ButtonLinks Sale { get { return RequireLinks<ButtonLinks>("sale"); } }
		}
	}
}
