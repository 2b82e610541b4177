/*
 * Runs a HUD button for the player's active offers. It listens for offer activation, deactivation,
 * purchase and expiry. On each of these events it shows the first active offer by sliding to x =
 * 0, or slides back to its starting position when there are none. The component's enabled flag
 * does two jobs: it gates clicks and it turns the per-frame timer update on and off, so the
 * countdown runs only while an offer is shown. A click emits a request to show the selected offer.
 */
using Brineria.Motion;
using Brineria.Game.Commands;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Offers;
using Brineria.Game.UI.Symbols;
namespace Brineria.Game.UI.uGUI.Windows.HUD
{
    public class OfferButtonWidget : View
    {
        /// <summary>
        /// Starting position from the scene, used for hiding. showPos keeps the same y but moves x
        /// to 0.
        /// </summary>
        protected Vector2 hidePos;
        protected Vector2 showPos;
        protected PlayerOffer selectedOffer;
        protected bool isAdultPlayer;
        protected ColorBurnButton _ = new ColorBurnButton();
        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);
            hidePos = RectTransform.anchoredPosition;
            showPos = new Vector2(0, RectTransform.anchoredPosition.y);

            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, (uGUIEventListener e) => ClickHandler());

            Context.Game.Tie(OfferEvent.ACTIVE, OfferChangedHandler);
            Context.Game.Tie(OfferEvent.INACTIVE, OfferChangedHandler);
            Context.Game.Tie(OfferEvent.BUY_SUCCESS, OfferChangedHandler);
            Context.Game.Tie(OfferEvent.EXPIRE, OfferChangedHandler);
            // Starts disabled so LateUpdate does not run before an offer is picked. The next call
            // turns it on when offers exist.
            enabled = false;

            OfferChangedHandler();
        }
        private void OfferChangedHandler()
        {
            var actives = GameService.ActivePlayer.Offers.ActiveOffers;
            bool hasOffers = actives.Count > 0;
            // Age is read again on every offer change. The countdown text appears only for adult
            // players on temporal offers.
            isAdultPlayer = GameService.ActivePlayer.Age == PlayerAge.Adult;
            if (hasOffers)
            {
                // Only the first entry of the active offers list is shown.
                Show(actives[0]);
            }
            else
            {
                Hide();
            }
        }

        private void ClickHandler()
        {
            if (!enabled) return;
            OfferEvent.SHOW_INVOKE.Emit(selectedOffer);
        }
        private void Show(PlayerOffer offer)
        {
            enabled = true;
            selectedOffer = offer;
            _.Label.SetText(TextService.GetText(offer.Entity.title));
            _.Icon.NextOverrideSprite(offer.Entity.image);
            // The countdown label is visible only when LateUpdate will also keep filling it in.
            _.Value.Activate(selectedOffer.IsTemporal() && isAdultPlayer);
            RectTransform.anchoredPosition = showPos;
        }

        protected void LateUpdate()
        {
            // Runs only while the component is enabled, which Show guarantees after setting
            // selectedOffer.
            if (selectedOffer.IsTemporal() && isAdultPlayer)
            {
                var offerTime = selectedOffer.CooldownTimer.TimeLeft;
                string time = TextService.Formatters.GetTimeLeft(offerTime, false);
                _.Value.SetText(time);
            }
        }

        private void Hide()
        {
            RectTransform.anchoredPosition = hidePos;
            _.Icon.NextOverrideSprite((IHaveIcon)null);
            // Disabling stops LateUpdate and makes ClickHandler ignore clicks.
            enabled = false;
        }
    }
}
