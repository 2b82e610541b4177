/*
 * Keeps the currency and base building for a shortage window in the view's keyed property store.
 */
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.Data
{
    public class LackWindowData : PlayerDisplayData
    {
      public static readonly string CurrencyProperty = "Currency";
      public static readonly string BaseConstructionProperty = "BaseConstruction";

      public CurrencyType Currency
      {
        get { return this.GetValue<CurrencyType>(CurrencyProperty); }
        set { this[CurrencyProperty] = value; }
      }

      public BuildingEntity BaseConstruction
      {
        get { return this[BaseConstructionProperty] as BuildingEntity; }
        set { this[BaseConstructionProperty] = value; }
      }

      /// <summary>
      /// Recomputed on every read from BuildingCalc, using the stored building and currency and the
      /// active player.
      /// </summary>
      public int Price { get { return BuildingCalc.GetPrice(this.BaseConstruction, this.Player, this.Currency); } }
    }
}
