/*
 * A view factory specialized for CraftHoverGroupView, adding no members.
 */
namespace Brineria.Game.UI.Views
{
    public class CraftHoverGroupFactory : UViewFactory<CraftHoverGroupView>
    {
    }
}
