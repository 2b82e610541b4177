/*
 * Exposes four text elements of the sell button, looked up by key and cached. They hold the "sell
 * for" label and money value and the time label and value, which TradingBoatsUI fills in on
 * repaint.
 */
using Brineria.UI;
using Brineria.Motion;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Elements
{
    public class SellButton : AnimatedButton
    {
        public IUIText SellForLabel { get { return RequireCacheByObject<IUIText>("SALE-FOR-LABEL", UIFactory.GetTextFunc); } }
        public IUIText SellForValue { get { return RequireCacheByObject<IUIText>("SALE-FOR-VALUE", UIFactory.GetTextFunc); } }

        public IUIText TimeLabel { get { return RequireCacheByObject<IUIText>("TIME-LABEL", UIFactory.GetTextFunc); } }
        public IUIText TimeValue { get { return RequireCacheByObject<IUIText>("TIME-VALUE", UIFactory.GetTextFunc); } }
    }
}
