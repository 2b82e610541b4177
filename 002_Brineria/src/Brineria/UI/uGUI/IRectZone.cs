/*
 * A rect zone with an ID, a Rect, an active flag and activation tickets.
 */
using UnityEngine;

namespace Brineria.UI.uGUI
{
    public interface IRectZone
    {
        string ZoneID {get; set; }
        Rect Rect {get;}
        bool Active {get;}
        Tickets ForceActivation {get;}
    }
}
