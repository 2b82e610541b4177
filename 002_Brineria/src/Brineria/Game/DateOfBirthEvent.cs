using Brineria.MVCS;

namespace Brineria.Game
{
	/// <summary>
	/// Age gate: INITIALIZE starts the check, SUBMIT carries the form, VERIFY_SUCCESS follows an
	/// accepted age.
	/// </summary>
	public struct DateOfBirthEvent
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(DateOfBirthEvent), null);

		public static readonly EventTemplate INITIALIZE = events.Require("INITIALIZE");
		public static readonly EventTemplate<DateOfBirthForm> SUBMIT = (EventTemplate<DateOfBirthForm>)events.Require("SUBMIT");
		public static readonly EventTemplate SUBMITTED = events.Require("SUBMITTED");
		public static readonly EventTemplate VERIFY_SUCCESS = events.Require("VERIFY_SUCCESS");
	}
}
