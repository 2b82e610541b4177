/*
 * When a discount starts, only LuckyAmulet raises the show-banner view event; Coins banners come
 * from the session-start handler.
 */
using Brineria.Collections;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows.HUD.Events;

namespace Brineria.Game.Commands
{
    public class HandleDiscoutStartCommand : EventCommand<PlayerDiscount>
    {
        static HandleDiscoutStartCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(HandleDiscoutStartCommand), () => new HandleDiscoutStartCommand());
        }

	    public override void Execute(IEvent evt, PlayerDiscount discount)
        {
            switch (discount.Type)
            {
                // Other discount types leave this command without effect.
                case DiscountType.LuckyAmulet:
                    DiscountViewEvents.SHOW_DISCOUNT_BANNER.Emit(discount);
                    break;
            }
        }
    }
}
