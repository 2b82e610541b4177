/*
 * Reuses the whole collections window mediator unchanged and declares no members.
 */
namespace Brineria.Game.UI.uGUI.Windows.Collections
{
  public class PetCollectionsUI : TuiCollectionsUI
  {
  }
}
