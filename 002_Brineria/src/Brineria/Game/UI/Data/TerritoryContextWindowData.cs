
/*
 * Window model keeping a TerritoryEntity in the keyed property store.
 */
namespace Brineria.Game.UI.Data
{
  public class TerritoryContextWindowData : UIViewData
  {
    public static readonly string TerritoryProperty = "Territory";

    public TerritoryEntity Territory
    {
      get { return this[TerritoryProperty] as TerritoryEntity; }
      set { this[TerritoryProperty] = value; }
    }
  }
}
