/*
 * Mediates the offer popup: on open it hides the HUD and widgets, renders the offer at its
 * configured price, then shows a loading state while the store fetches the product. A fetched
 * product re-renders with the store's formatted price; a failed fetch renders the configured price
 * again, which also leaves the loading state. Accept emits a buy event for the offer and the bank
 * button opens the bank's offers tab; both close the window, as do back, click-out and focus loss.
 * ShowOffer(PlayerOffer) has to run before opening so that playerOffer is set.
 */
using Brineria.Automation;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.IAP;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Offers
{
    public class OfferWindow : UIMediator<OfferWindowView>, IBackTouchReceiver, IRenderer
    {
        protected PlayerOffer playerOffer;
        protected IStoreService store;
        protected Tickets.Ticket.Lazy notVisibleWidgets = Project.Game.UI.uGUI.Windows.HUD.ContextWidgetHUD.NotVisibleAll.GetLazy();
        protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();
        
        /// <summary>
        /// Returns the current offer as this renderer's data.
        /// </summary>
        public object GetData()
        {
            return playerOffer;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            view.Dispatcher.Subscribe(UIEvents.CLOSE).To(CloseHandler);
            view.Dispatcher.Tie(OfferWindeoViewEvent.ACCEPT_OFFER, AcceptOfferHandler);
            view.Dispatcher.Tie(OfferWindeoViewEvent.CHECK_BANK_OFFERS, CheckBankOffersHandler);
        }

        public void Inject(IContext context)
        {
            context.AutoWire(ref store);
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.None);
            notVisibleHud.IsActive = notVisibleWidgets.IsActive = true;
            // Renders once immediately so the view has content; SetLoading(true) right after hides
            // the action button until the store answers.
            FallbackInit();
            view.SetLoading(true);
            store
                .FetchProductByID(playerOffer.Entity.sku)
                .Tap(ProductsLoaded)
                .Catch(err =>
                {
                    // Falls back to the configured real price; FallbackInit goes through
                    // ShowOffer(string), which turns the loading state off.
                    FallbackInit();
                });
        }

        private void FallbackInit()
        {
            ShowOffer(TextService.Formatters.Price(playerOffer.Entity.realPrice));
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
            notVisibleHud.IsActive = notVisibleWidgets.IsActive = false;
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);
            this.Close(true);
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            CloseHandler();
        }

        private void CloseHandler()
        {
            this.Close(true);
        }

        private void AcceptOfferHandler()
        {
            // Emits before closing, so handlers receive the offer while the window is still open.
            OfferEvent.BUY_INVOKE.Emit(playerOffer);
            CloseHandler();
        }
        private void CheckBankOffersHandler()
        {
            WindowService.OpenBankWindow(BankTabId.Offers);
            CloseHandler();
        }

        /// <summary>
        /// Only stores the offer and initializes the mediator if needed; drawing happens in
        /// OnOpened.
        /// </summary>
        public void ShowOffer(PlayerOffer offer)
        {
            if (!initialized)
            {
                Initialize();
            }
            playerOffer = offer;
        }
        protected void ProductsLoaded(IStoreProduct product)
        {
            ShowOffer(product.FormattedPrice);
        }

        private void ShowOffer(string formattedPrice)
        {
            view.SetLoading(false);
            view.ShowOffer(playerOffer, formattedPrice, GameService.ActivePlayer.Age);
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // Waits until the window is visible and not animating, clicks the close button, then
            // finishes once that click stops running.
            var result = PromiseHelpers
                .WhenFunc(() => Visible && !IsVisibilityTransition)
                .Then(() =>
                {
                    var click = windowUnit.concreteButtonClick.UseButton(view.@_.XButton.GameObject);
                    click
                        .Execute(actor);

                    return PromiseHelpers
                        .WhenFunc(() => click.State != UnitActionState.Running);
                });

            return new PromiseUnitAction(result);
        }

        public void OnBackTouched()
        {
            CloseHandler();
        }
    }
}
