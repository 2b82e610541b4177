/*
 * Named popup events drawn from one scope tied to this struct's type: BUY and VISIT carry a
 * MapPartData payload, and CLOSE carries none.
 */
using Brineria.MVCS;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.WorldMap {
  public struct WorldMapPopupEvents {
    private static readonly IEventScope events = EventScopeFactory.OfType(typeof(WorldMapPopupEvents));

    public static readonly EventTemplate<MapPartData> BUY = (EventTemplate<MapPartData>)events.Require("BUY");
    public static readonly EventTemplate<MapPartData> VISIT = (EventTemplate<MapPartData>)events.Require("VISIT");
    public static readonly EventTemplate CLOSE = (EventTemplate)events.Require("CLOSE");
  }
}
