/*
 * World map dialog kinds; None comes last with value 3, not 0.
 */
namespace Brineria.Game.UI.uGUI.Windows.WorldMap
{
    public enum WorldMapDialogType
    {
        Visit,
        Lock,
        Buy,
        None
    }
}
