using System;
using Brineria.Game.UI;

namespace Brineria.Game.Pathfinding
{
	/// <summary>
	/// Where a transport reports the building it arrived at; one listener at a time, a new one
	/// replaces the last.
	/// </summary>
	public static class TransportEventPropagator
	{
		public static Action<UIBuildingControl> WaitForTransportArrival;
	}
}
