/*
 * Turns an untyped event into a typed call: value-type data goes through Unbox, while anything
 * else is cast, which throws InvalidCastException when the data has another type.
 */
namespace Brineria.MVCS
{
	public abstract class EventCommand<TData> : IEventCommand, IEventCommand<TData>
	{
		private static readonly bool isValueTypeData;

		static EventCommand()
		{
			isValueTypeData = typeof(TData).IsValueType;
		}

		public void Execute(IEvent e)
		{
			if(isValueTypeData)
			{
				Execute(e, e.Unbox<TData>());
			}
			else
			{
				Execute(e, (TData)e.Data);
			}
		}

		public abstract void Execute(IEvent e, TData data);

	}
}
