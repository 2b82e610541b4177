/*
 * Binds ItemEntity values to CommunityFaleItem views and adds no members.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar.Elements
{
  public class CommunityFaleDataGroup : DataGroup<CommunityFaleItem, ItemEntity>
  {
  }
}
