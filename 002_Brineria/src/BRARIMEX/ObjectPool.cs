/*
 * Routes pooled objects to one container per exact runtime Type, creating each container on its
 * first request. The Get paths return default for value types without touching the pool.
 */
using System;
using System.Collections.Generic;


namespace BRARIMEX
{
	public static class ObjectPool
	{
		public const int OK = 0;

		public const int NULL_VALUE_ERROR = -1;


		public const int WRONG_TYPE_VALUE_ERROR = -2;


		public const int REPOSITORY_CAPACITY_ERROR = -3;


		static readonly Dictionary<Type, Collections.ObjectPoolContainer> containers;


		#region Constructors
		static ObjectPool()
		{
			containers = new Dictionary<Type, Collections.ObjectPoolContainer>( ReferenceEquality<Type>.Default );
		}
		#endregion


		#region Methods
		public static object Get( Type type )
		{
			return RequireContainer( type ).Get();
		}


		public static bool Return( object value )
		{
			if( value == null ) return false;

			Collections.ObjectPoolContainer container;

			// Finds the container by the value's exact runtime type and returns false if none has
			// been created yet, for example when no Get for that type has run.
			if( !containers.TryGetValue( value.GetType(), out container ) ) return false;

			return container.Return( value );
		}


		public static T Get<T>()
		{
			if( typeof( T ).IsValueType ) return default( T );

			return (T)RequireContainer( typeof( T ) ).Get();
		}


		/// <summary>
		/// Fills the field only while it is still null, so an existing instance is kept.
		/// </summary>
		public static void Get<T>( ref T field )
		{
			if( typeof( T ).IsValueType ) return;

			if( field != null ) return;

			field = (T)RequireContainer( typeof( T ) ).Get();
		}


		public static bool Return<T>( ref T value )
		{
			if( typeof( T ).IsValueType ) return false;

			// The caller's variable is cleared only when the container accepted the object.
			if( !Return( value ) ) return false;

			value = default( T );

			return true;
		}


		public static Collections.ObjectPoolContainer RequireContainer( Type type )
		{
			Collections.ObjectPoolContainer container;

			if( containers.TryGetValue( type, out container ) ) return container;

			container = new Collections.ObjectPoolContainer( type );

			containers[ type ] = container;

			return container;
		}
		#endregion
	}
}
