/*
 * A tab that carries the numeric inventory id it stands for.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{ 
  using Brineria.UI;
  using Brineria.Game.UI.uGUI.UIComponents;
  using UnityEngine.UI;

  public class InventoryTab : StaticTab
  {
    public int invetoryId;
   }
}
