/*
 * Holds one event template, SHOW_DISCOUNT_BANNER, which carries a PlayerDiscount. It is required
 * by name from an event scope made for this struct, and DiscountEventWidget emits it when a
 * lucky-amulet discount is clicked.
 */
namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
    #region

    using global::Brineria.Game.UI;

    #endregion

    public struct DiscountViewEvents
    {
        #region Constants and Fields

        private static readonly global::Brineria.MVCS.IEventScope events = global::Brineria.MVCS.EventScopeFactory.OfType(typeof(DiscountViewEvents));

        public static readonly global::Brineria.MVCS.EventTemplate<global::Brineria.Game.PlayerDiscount> SHOW_DISCOUNT_BANNER =
            (global::Brineria.MVCS.EventTemplate<global::Brineria.Game.PlayerDiscount>)events.Require("SHOW_DISCOUNT_BANNER");

        #endregion
    }
}
