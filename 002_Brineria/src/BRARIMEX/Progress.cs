/*
 * Broadcasts each reported value to the subscribed actions in subscription order.
 */
using System;

namespace BRARIMEX
{
	public class Progress<T> : IProgress<T>
	{
		protected ArraySize<object> subscribers;


		public Progress() {}


		public void Subscribe( Action<T> action )
		{
			Arrays.Add( ref subscribers.array, ref subscribers.size, (object)action );
		}


		public bool Unsubscribe( object instance )
		{
			return Arrays.Remove( subscribers.array, ref subscribers.size, instance );
		}


		public void Report( T value )
		{
			for( var i = 0; i < subscribers.size; i++ )
			{
				var subscriber = subscribers.array[ i ];

				var action = subscriber as Action<T>;

				// An entry that is not an Action<T>, which only a subclass writing subscribers
				// could add, throws and stops the remaining calls.
				if( action != null ) action( value );
				else throw new NotSupportedException( "Unknown callback type: " + subscriber );
			}
		}
	}
}
