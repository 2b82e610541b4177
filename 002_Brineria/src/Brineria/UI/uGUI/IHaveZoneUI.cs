/*
 * Exposes a rect zone for UI.
 */
namespace Brineria.UI.uGUI
{
    public interface IHaveZoneUI
    {
        IRectZone ZoneUI{get;}
    }
}
