using Brineria.MVCS;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
	/// <summary>
	/// A/B test changes; each carries the test's attributes with "control" set to "1" or "0".
	/// </summary>
	public struct ABTestingEvent
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(ABTestingEvent), null);

		public static readonly EventTemplate<IPackObject> APPLY = (EventTemplate<IPackObject>)events.Require("APPLY");
		public static readonly EventTemplate<IPackObject> SWITCH = (EventTemplate<IPackObject>)events.Require("SWITCH");
		public static readonly EventTemplate<IPackObject> CANCEL = (EventTemplate<IPackObject>)events.Require("CANCEL");
	}
}
