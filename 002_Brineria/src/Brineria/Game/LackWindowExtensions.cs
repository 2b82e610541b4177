/*
 * Fills a lack window's data with a currency and a base building. A null window passes through as
 * null, and the window is returned for chaining.
 */
using Brineria.Game.UI;

namespace Brineria.Game
{
    public static class LackWindowExtensions
    {
        public static ILackWindow SetRequire(this ILackWindow window, BuildingEntity entity, CurrencyType currency)
        {
            if(window == null)
                return null;
            window.Data.Currency = currency;
            window.Data.BaseConstruction = entity;
            return window;
        }
    }
}
