/*
 * Reverses any comparer by swapping its arguments. A null instance falls back to
 * Comparer<T>.Default. The public proxy field can be replaced after construction.
 */
using System.Collections.Generic;

namespace BRARIMEX.Collections
{

	public sealed class ReverseProxyComparer< T >: IComparer< T >
	{
		public IComparer< T > proxy;

		public ReverseProxyComparer()
		{
			this.proxy = Comparer< T >.Default;
		}

		public ReverseProxyComparer( IComparer<T> instance )
		{
			proxy = instance ?? Comparer< T >.Default;
		}


		public int Compare( T x , T y )
		{ 	
			return proxy.Compare( y , x );
		}
	}
}
