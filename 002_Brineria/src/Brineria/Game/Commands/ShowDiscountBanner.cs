/*
 * Shows a promotional banner for a player discount through the shared window queue at priority 1.
 * The banner is filled with the discount's cooldown timer, banner image and localized title and
 * description. The queue entry completes when the banner window closes, and the banner button
 * routes through ProcessOkClick.
 */
using Brineria.Collections;
using Project.Game.UI.uGUI.Windows.InfoBanner;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;

namespace Brineria.Game.Commands
{
    public class ShowDiscountBanner : EventCommand<PlayerDiscount>
    {
        static ShowDiscountBanner()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ShowDiscountBanner), () => new ShowDiscountBanner());
            #endregion
        }

        public override void Execute(IEvent evt, PlayerDiscount discount)
        {
            // Discounts without a banner icon produce no banner at all.
            if (discount == null || discount.Entity.bannerIcon.IsEmpty)
                return;

            WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
            {
                Priority = 1,
                Context = WindowService.InfoBannerWindow,
                Func = x =>
                {
                    var ui = WindowService.InfoBannerWindow;
                    ui.SetData(new InfoBannerData()
                    {
                        timer = discount.CooldownTimer,
                        banner = discount.Entity.bannerIcon,
                        buttonLabel = TextService.Common.Continue,
                        promoLabel = TextService.GetText(discount.Entity.bannerDescription),
                        title = TextService.GetText(discount.Entity.bannerTitle),
                        onButtonClick = () => { ProcessOkClick(discount); }
                    }).Open(true).ToFront();

                    // Closing the banner is the only shown path that completes this queue entry.
                    ui.Events.AddEvent(uGUIObject.EVENT_CLOSE, (uGUIObject d) =>
                    {
                        x.Complete();
                    }, EventList.Extra.YOLO);
                }
            });
        }

        private void ProcessOkClick(PlayerDiscount discount)
        {
            // Only coin discounts have a button action, which opens the bank window for coins; for
            // any other type the button does nothing here.
            switch(discount.Type)
            {
                case DiscountType.Coins:
                    WindowService.OpenBankWindow(CurrencyType.Coins);
                    break;
            }
        }
    }
}
