/*
 * Data group binding GameEntityCount values to CollectionRequirementItem views, with no members of
 * its own.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Collections.Elements
{
  public class RequirementsDataGroup : ConstDataGroup<CollectionRequirementItem, GameEntityCount>
  {
  }
}
