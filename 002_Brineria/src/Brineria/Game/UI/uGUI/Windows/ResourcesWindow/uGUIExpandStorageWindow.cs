/*
 * Confirmation window for enlarging a storage type. OnRepaint fills the title, item list, subtitle
 * and confirm button from the StorageExpandViewModel, which the caller must initialize first.
 * Confirming starts a price-only exchange. On success the storage is resized, onSuccess runs and
 * the window closes; closing the window or clicking outside it runs onCancel.
 */
using Brineria.Game.Commands;
using Brineria.Game.Routing;
using Brineria.Game.UI.uGUI.Windows.Expand.Storage;
using Brineria.UI.uGUI;
using Project.Game.Commands;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.ResourcesWindow
{
	public class uGUIExpandStorageWindow : uGUIBaseResourcesWindow
	{
		/// <summary>
		/// Callbacks set by the caller for one opening; OnDisable restores them to no-ops.
		/// </summary>
		public Action onSuccess = () => { };
		public Action onCancel = () => { };

		public StorageExpandViewModel model = new StorageExpandViewModel();

		protected override void OnRepaint()
		{
			view.SetState(uGUIRequireResourcesWindowView.State.Resources);

			var storageName = TextService.InventoryWindow.GetStorageName(model.StorageType);

			view.SetupTitle(string.Format(TextService.ExpandStorage.Title, storageName));
			view.SetupItemsData(model.ItemCost);
			view.SetupSubTitle(TextService.ExpandStorage.SubTitle);
			view.SetupConfirmButton(model.CurrencyCost, TextService.ExpandStorage.ConfirmButtonText);
		}

		protected override void CloseHandler()
		{
			onCancel?.Invoke();

			base.CloseHandler();
		}

		protected override void OnClickOut(uGUIEventListener source)
		{
			onCancel?.Invoke();

			base.OnClickOut(source);
		}

		protected override void ConfirmClickHandler()
		{
			var playerService = GameService.ActivePlayerService;

			// Pooled buffer, handed back in the success or the cancel callback, whichever the
			// exchange fires.
			DynamicArray<GameEntityCount> price = DynamicArray<GameEntityCount>.Lazy.Get();

			// The price is fetched again from the player service here; the model's split costs are
			// not reused.
			playerService.ResizeStorageCost(model.StorageType, price);

			var expandResourceCommand = new Exchange<int>();
			expandResourceCommand
			  .Deal(Deal.PriceOnly(price))
			  .Context(model.StorageType)
			  .Success(x =>
			  {
				CheckSuccessHandler(x, expandResourceCommand);

				DynamicArray<GameEntityCount>.Lazy.Return(ref price);
			   })
			   .Cancel((x) =>
			   {
				 DynamicArray<GameEntityCount>.Lazy.Return(ref price);
			   });

			ExchangeManager.Mono.AddSubResolve(expandResourceCommand);
		}

		private void CheckSuccessHandler(int storageType, Exchange<int> exchange)
		{
			using (IPackObject extraData = PackFactory.Create())
			{
				// Marks the resize as paid whenever the exchange reports a nonzero DeltaHC.
				extraData[GameTokens.PAID.value] = !(exchange.DeltaHC == 0);

				var playerService = GameService.ActivePlayerService;
				playerService.ResizeStorage(storageType, extraData);
			}

			onSuccess();
			this.Close();
		}

		protected override void OnDisable()
		{
			// Resetting keeps a previous caller's handlers from running on the next opening.
			onSuccess = () => { };
			onCancel = () => { };

			base.OnDisable();
		}
	}
}
