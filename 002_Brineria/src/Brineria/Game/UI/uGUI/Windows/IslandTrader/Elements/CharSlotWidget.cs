/*
 * Button-link widget that also exposes the Slider found on its child object named "slider".
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader.Elements;

using Game.UI.Symbols;
using UnityEngine.UI;


public class CharSlotWidget : ButtonLinks
{
    public CharSlotWidget()
    {
    }
    
    public Slider Slider => GetComponentByObject<Slider>("slider");
}
