/*
 * Buys one more slot in a contract queue. Unless the primary tutorial is running, it prices the
 * unlock and runs it as an exchange. On success it unlocks the next slot and marks the craft
 * window dirty.
 */
namespace Brineria.Game.UI.uGUI.Windows {
	using BRARIMEX;
	using UnityEngine;

	using Brineria.Game.Commands;


	public class CraftContextBuySlotCommand: ReactiveCommand {
		public ILiveValue<int> indexRef;
		public ILiveValue<PlayerContractQueue> queueRef;
		public ILiveValue<CraftContextWindow> mainRef;

		protected override void DoExecute() {

			if(GameService.ActivePlayer.Tutorial.IsPrimaryTutorial()) {
				return;
			}

			ConfirmBuySlot();
		}

		private void ConfirmBuySlot() {
			var queue = queueRef.Value;
			if (queue == null) {
				return;
			}

			var dealCost = queue.GetUnlockCost();
			var deal = Deal.PriceOnly(dealCost);

			new Exchange<Deal>()
				.Deal(deal)
				.Context(deal)
				.Success(context => {
					// This runs only after the exchange succeeds. A negative result is an error
					// code, which is logged, and the window is marked dirty either way.
					var result = queue.UnlockNext();
					if (result < 0) {
						Debug.LogError("Can't unlock next contract capacity, error: " + result);
					}

					mainRef.Value.SetDirty();
				})
				.ResolveNew();
		}


		/// <summary>
		/// The command is enabled only while a queue is available and it has not reached maximum
		/// capacity.
		/// </summary>
		public override bool CanExecute() {

			var queue = this.queueRef.GetValue(null);
			if (queue == null) {
				return false;
			}

			return !queue.HasMaxCapacity;
		}
	}
}
