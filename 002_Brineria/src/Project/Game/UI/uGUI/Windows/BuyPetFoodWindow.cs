/*
 * Mediator for a window that lists pet-food offers. On initialize it listens for the bank data
 * fetch and for close and item-selected events from the view. On open it builds the offer list and
 * the owned pet-food widget, and it refreshes the widget after each completed purchase. Listing
 * takes the payments of the player's active offers that are enabled and tagged pet food, sorts
 * them by descending sortId, pairs each with its product from Data, and gives the result to the
 * view's data group. Selecting an item emits a purchase request only when the player can accept
 * that offer.
 */
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using Brineria;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.Commands;
using Project.Game.UI.uGUI.Windows.BankWindow;
using System.Collections.Generic;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Project.Game.UI.uGUI.Windows
{
	public class BuyPetFoodWindow : UIMediator<BuyPetFoodWindowView>, IBackTouchReceiver, IComparer<PaymentBountyEntity>
	{
		protected bool lockInteractions;

		/// <summary>
		/// View data read lazily as BankWindowData. It supplies both the fetchComplete event and
		/// the product lookup used when building list elements.
		/// </summary>
		public BankWindowData Data
		{
			get
			{
				return GetLazyViewDataAs<BankWindowData>();
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// The list is rebuilt whenever the bank data finishes fetching, so Data.GetProduct
			// results are read again.
			Data.fetchComplete += new System.Action(OnPaymentsDataLoaded);
			view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
			view.Dispatcher.Tie<BankItemSelectedEvent>(ItemClickHandler);
		}

		private void CloseHandler()
		{
			this.Close(true);
		}

		private void OnPaymentsDataLoaded()
		{
			UpdateOffersList();
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			UpdateOffersList();
			UpdatePetFoodWidget();
			// The tie is handed to disposer, which owns its release.
			disposer.Add(Context.Game.Tie(PaymentEvents.OFFER_PURCHASE_COMPLETE, new System.Action(OnPurchaseComplete)));
		}

		private void OnPurchaseComplete()
		{
			UpdatePetFoodWidget();
		}

		private void UpdatePetFoodWidget()
		{
			GameEntity entity = GameConstants.PET_FOOD;
			// Pairs the pet-food entity with the count the player currently has.
			GameEntityCount entityCount = new GameEntityCount(GameConstants.PET_FOOD, ResourceDataExt.HaveCount(entity));
			view.UpdatePetFeeding(entityCount);
		}

		private void ItemClickHandler(BankItemSelectedEvent evt)
		{
			PlayerOffers offers = GameService.ActivePlayer.Offers;
			PlayerOffer activeOffer = offers.GetActiveOffer(evt.item.relatedOffer);
			// A negative code means the offer cannot be accepted, and the click is dropped. Zero
			// or above goes on to the purchase.
			int code = offers.CanAcceptOffer(activeOffer);
			bool flag = code < 0;
			if (flag)
			{
				return;
			}
			// The purchase is routed as an Offers-tab payment.
			PaymentEvents.DO_PURCHASE.Emit(new PaymentEvents
			{
				payment = evt.item,
				paymentType = BankTabId.Offers
			}, null);
		}

		private void UpdateOffersList()
		{
			// Both buffers are borrowed from the Lazy pool and given back at the end of this
			// method.
			DynamicArray<PaymentBountyEntity> payments = DynamicArray<PaymentBountyEntity>.Lazy.Get();
			CollectData(payments);
			DynamicArray<BankWindowElementData> elements = DynamicArray<BankWindowElementData>.Lazy.Get();
			payments.Map(elements, (PaymentBountyEntity payment) => new BankWindowElementData(payment, Data.GetProduct(payment)));
			view.@_.ItemsDataGroup.SetData(elements);
			DynamicArray<BankWindowElementData>.Lazy.Return(ref elements);
			DynamicArray<PaymentBountyEntity>.Lazy.Return(ref payments);
		}

		private void CollectData(DynamicArray<PaymentBountyEntity> buffer)
		{
			Player activePlayer = GameService.ActivePlayer;
			foreach (PlayerOffer activeOffer in activePlayer.Offers.ActiveOffers)
			{
				OfferEntity entity = activeOffer.Entity;
				bool flag = !entity.Enabled || !entity.HasTag(GameTags.PET_FOOD);
				if (!flag)
				{
					buffer.Add(entity.OfferPayment);
				}
			}
			// Sorts with this window as the comparer; see Compare.
			buffer.Sort(this);
		}

		/// <summary>
		/// The arguments are swapped to give descending order. For sortId 5 against 2,
		/// 2.CompareTo(5) is negative, so the entry with 5 comes first.
		/// </summary>
		public int Compare(PaymentBountyEntity x, PaymentBountyEntity y)
		{
			return y.sortId.CompareTo(x.sortId);
		}

		/// <summary>
		/// The back gesture closes the window the same way the close button does.
		/// </summary>
		public void OnBackTouched()
		{
			CloseHandler();
		}
	}
}
