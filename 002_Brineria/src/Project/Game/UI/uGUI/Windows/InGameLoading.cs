/*
 * Loading window with no behavior beyond its uGUIWindow base.
 */
namespace Project.Game.UI.uGUI.Windows
{
    public class InGameLoading : Brineria.UI.uGUI.uGUIWindow
    {
    }
}
