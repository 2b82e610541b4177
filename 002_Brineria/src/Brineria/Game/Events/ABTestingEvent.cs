using Brineria.MVCS;
using BRARIMEX.Serialization;

namespace Brineria.Game.Events
{
	/// <summary>
	/// A/B test changes, each carrying the test's attributes: APPLY for a new test, SWITCH when the
	/// player's group changes, CANCEL for a test that is gone.
	/// </summary>
	public struct ABTestingEvent
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(ABTestingEvent), null);

		public static readonly EventTemplate<IPackObject> APPLY = (EventTemplate<IPackObject>)events.Require("APPLY");
		public static readonly EventTemplate<IPackObject> SWITCH = (EventTemplate<IPackObject>)events.Require("SWITCH");
		public static readonly EventTemplate<IPackObject> CANCEL = (EventTemplate<IPackObject>)events.Require("CANCEL");
	}
}
