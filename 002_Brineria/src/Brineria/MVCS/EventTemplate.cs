/*
 * Wraps an EventID in a typed handle that converts implicitly from an EventID, so a scope's
 * Require result can be assigned straight to a typed field. The type parameters carry no data and
 * only label the handle's declared type.
 */
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.MVCS
{
	public class EventTemplate
	{
		public readonly EventID key;

		protected EventTemplate() { }

		public EventTemplate(EventID key)
		{
			this.key = key;
		}

		static public implicit operator EventTemplate(EventID x) { return new EventTemplate(x); }
		/// <summary>
		/// Explicit conversion back to the raw ID, as Context uses when clearing the launch event.
		/// </summary>
		static public explicit operator EventID(EventTemplate x) { return x.key; }
	}

	public sealed class EventTemplate<T> : EventTemplate
	{
		public EventTemplate(EventID key) : base(key) { }


		static public implicit operator EventTemplate<T>(EventID x) { return new EventTemplate<T>(x); }
	}

	public sealed class EventTemplate<T1, T2> : EventTemplate
	{
		public EventTemplate(EventID key) : base(key) { }

		static public implicit operator EventTemplate<T1, T2>(EventID x) { return new EventTemplate<T1, T2>(x); }
	}
}
