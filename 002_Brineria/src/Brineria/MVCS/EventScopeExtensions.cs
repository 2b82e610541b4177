using System.Runtime.CompilerServices;

namespace Brineria.MVCS
{
	public static class EventScopeExtensions
	{
		/// <summary>
		/// Without a name, the event is named after the member it initializes.
		/// </summary>
		public static EventID Require(this IEventScope scope, [CallerMemberName] string eventName = null)
		{
			return scope.Require(eventName);
		}

		public static EventTemplate<T> Require<T>(this IEventScope scope, string eventName)
		{
			return scope.Require(eventName);
		}

		public static EventTemplate<T1, T2> Require<T1, T2>(this IEventScope scope, string eventName)
		{
			return scope.Require(eventName);
		}
	}
}
