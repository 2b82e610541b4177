namespace Brineria.MVCS
{
	public static class EventIdentityExtensions
	{
		/// <summary>Emit the event with empty data object in the application domain.</summary>
		public static void Emit(this EventID identity)
		{
			Domain.App.Dispatch(identity, null, DispatchPolicy.Hierarchy);
		}

		/// <summary>Emit the event with data object in the application domain.</summary>
		public static void EmitData(this EventID identity, object eventData)
		{
			Domain.App.Dispatch(identity, eventData, DispatchPolicy.Hierarchy);
		}

		/// <summary>Emit the event with empty data object in the dispatcher.</summary>
		public static void Emit(this EventID identity, IEventDispatcher dispatcher)
		{
			dispatcher.Dispatch(identity, null, DispatchPolicy.Hierarchy);
		}

		/// <summary>Emit the event with data object in the dispatcher.</summary>
		public static void Emit(this EventID eventID, IEventDispatcher dispatcher, object eventData)
		{
			// An ID without a type takes the payload's runtime type and keeps its name, so
			// type-keyed handlers still receive it.
			if (eventID.type == null && eventData != null)
			{
				eventID = new EventID(eventData.GetType(), eventID.name);
			}
			dispatcher.Dispatch(eventID, eventData, DispatchPolicy.Hierarchy);
		}
	}
}
