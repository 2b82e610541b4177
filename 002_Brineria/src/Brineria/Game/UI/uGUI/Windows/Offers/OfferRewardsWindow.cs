/*
 * Runs the offer rewards popup for one offer. FillByOffer stores the offer, sets up the mediator
 * if it is not set up yet, and renders it, and opening renders it again. A close request from the
 * view plays the resource-collect animations and detaches the window from UI focus, and losing
 * focus is what closes the window.
 */
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Offers
{
    public class OfferRewardsWindow : UIMediator<OfferRewardsWindowView>
    {
        protected OfferEntity offer;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            view.Dispatcher.Subscribe(UIEvents.CLOSE).To(CloseHandler);

        }
        private void CloseHandler()
        {
            view.ShowRecouceAnimations();
            FocusService.Mono.UI.Detach(this);
        }
        protected override void OnOpened()
        {
            base.OnOpened();
            view.Render(offer);
        }
        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);
            this.Close(true);
        }
        public void FillByOffer(OfferEntity data)
        {
            offer = data;
            // Lets FillByOffer be called before the window was ever opened, so the view exists
            // when rendering.
            if (!initialized)
                Initialize();
            // The offer becomes OfferRewardsWindowData through its implicit conversion.
            view.Render(offer);
        }
    }
}
