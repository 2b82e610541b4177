/*
 * At discount session start, Coins and LuckyAmulet discounts raise the show-banner view event with
 * the discount; any other type does nothing.
 */
using Brineria.MVCS;
using Project.Game.UI.uGUI.Windows.HUD.Events;
using Brineria.UI.uGUI;

namespace Brineria.Game.Commands
{
    public class HandleDiscoutSessionStartCommand : EventCommand<PlayerDiscount>
    {
        static HandleDiscoutSessionStartCommand()
        {
            BRARIMEX.Factory.Initialize(typeof(HandleDiscoutSessionStartCommand), () => new HandleDiscoutSessionStartCommand());
        }

	    public override void Execute(IEvent evt, PlayerDiscount discount)
        {
		    switch(discount.Type)
            {
                // Both labels fall through to one branch.
                case DiscountType.Coins:
                case DiscountType.LuckyAmulet:
                    DiscountViewEvents.SHOW_DISCOUNT_BANNER.Emit(discount);
			        break;
            }
		}
	}
}
