/*
 * Repaints entirely from the model, and confirm submits a coins-for-resources exchange to the
 * exchange manager instead of paying directly. Only the exchange's success callback grants the
 * resources, closes the window and then runs the model's action. onCancel is swapped for a no-op
 * before that close and again on disable, so a paid purchase or a disabled window does not report
 * a cancel.
 */
using System;
using Brineria.Game.Actions;
using Brineria.Game.Commands;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.ResourcesWindow
{
	/// <summary>
	/// Offers the missing resources for coins. Buying runs the model's success action; closing
	/// without buying runs onCancel.
	/// </summary>
	public class uGUINotEnoughResourcesWindow : uGUIBaseResourcesWindow
	{
		public Action onCancel = () => { };

		public NotEnoughResourcesViewModel model = new NotEnoughResourcesViewModel();

		public void UpdateViews()
		{
			SetDirty();
			Repaint();
		}

		protected override void OnRepaint()
		{
			view.SetState(uGUIRequireResourcesWindowView.State.Resources);
			view.SetupTitle(TextService.NotEnoughResources.Title);
			view.SetupSubTitle(TextService.NotEnoughResources.SubTitle);
			view.SetupItemsData(model.missingResources);
			view.SetupConfirmButton(new GameEntityCount(GameEntity.Coins, model.CoinsCost), TextService.NotEnoughResources.ConfirmButtonText);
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
			var deal = new Deal();
			deal.Price(new GameEntityCount(GameEntity.Coins, model.CoinsCost));
			deal.Reward(model.missingResources);

			var exchange = new Exchange<BuyResourcesAction>();
			exchange
				.Deal(deal)
				.Context(new BuyResourcesAction(GameService.ActivePlayer.Inventory, deal))
				.AllowOverflow(model.AllowOverflow)
				.Success(x =>
				{
					// The transfer array is disposed when the block ends; deal.GetReward fills it
					// and the active player service applies it.
					using (var reward = DynamicArray<GameEntityTransfer>.Get())
					{
						deal.GetReward(reward);
						GameService.ActivePlayerService.MakeExchange(reward, true);
					}

					// The success action is taken from the model before closing, and onCancel is
					// emptied first so nothing that runs on close treats the paid purchase as a
					// cancel.
					var success = model.OnSuccess;
					onCancel = () => { };
					this.Close();
					success?.Invoke();
				});

			ExchangeManager.Mono.AddSubResolve(exchange);
		}

		protected override void OnDisable()
		{
			onCancel = () => { };

			base.OnDisable();
		}
	}
}
