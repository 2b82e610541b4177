/*
 * Extension shortcuts that read the trader's profession entity and proficiency from a
 * PlayerTraderPresence.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader;



public static class PlayerTraderLocationExt
{
    public static ItemEntity GetProf(this PlayerTraderPresence traderPresence)
    {
        return traderPresence.Trader.Prof.Entity;
    }

    public static Proficiency GetProficiency(this PlayerTraderPresence traderPresence)
    {
        return traderPresence.Trader.Prof.Proficiency;
    }
}
