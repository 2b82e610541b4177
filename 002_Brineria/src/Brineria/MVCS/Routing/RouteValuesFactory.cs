using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
	/// <summary>
	/// Creates route value stores: pooled ones from Get, new ones from Create.
	/// </summary>
	public class RouteValuesFactory
	{
		/// <summary>
		/// An implementation of the <see cref="IRouteValues"/> interface that acts as a empty and
		/// nothing happens on all operations.
		/// </summary>
		public readonly static IRouteValues Empty = new EmptyRouteValues();
		
		/// <summary>
		/// Resolves an instance of a route value store from the internal pool of storage types.
		/// </summary>
		/// <returns>
		/// An <see cref="IRouteValues"/> instance retrieved from storage.
		/// </returns>
		public static IRouteValues Get()
		{
			return RouteValuesList.Get();
		}
		
		/// <summary>
		/// Initializes a new <see cref="IRouteValues"/> instance that uses one of the systems provisioned storage objects.
		/// </summary>
		public static IRouteValues Create()
		{
			return new RouteValuesList();
		}

		/// <summary>
		/// Represents a <see cref="IRouteValues"/> instance that does nothing on all operations, reads and writes.
		/// </summary>
		private sealed class EmptyRouteValues : IRouteValues, IDisposable
		{
			public int Count
			{
				get { return 0; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public IEnumerable<RouteKey> Keys
			{
				get { return Enumerable.Empty<RouteKey>(); }
			}

			public PackValue this[RouteKey key]
			{
				get { return new PackValue(); }
				// Writes throw rather than being dropped silently.
				set { throw new System.NotSupportedException(); }
			}
			
			public bool Has(RouteKey key)
			{
				return false;
			}

			public bool Get(RouteKey key, out PackValue value)
			{
				value = new PackValue();
				return false;
			}

			public void CopyTo(IRouteValues other, RouteValuesCopyPolicy policy)
			{
				
			}

			public void CopyKeysTo(RouteKey[] buffer, int offset)
			{
				
			}

			public void CopyValuesTo(PackValue[] buffer, int offset)
			{
				
			}

			public void Set(RouteKey key, PackValue value, bool overwrite)
			{
				throw new System.NotSupportedException();
			}

			public bool Remove(RouteKey key)
			{
				return false;
			}

			public void Replace(RouteKey[] keys, PackValue[] values, int offset, int count)
			{
				throw new System.NotSupportedException();
			}

			public void TrimExcess()
			{
				
			}

			public void Clear()
			{
				
			}

			/// <summary>
			/// Does nothing, so disposing the shared instance leaves it usable.
			/// </summary>
			public void Dispose()
			{
				
			}
		}
	}
}
