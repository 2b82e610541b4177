using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

#if UNITY_5_5_OR_NEWER

using UnityEngine;

#endif

namespace BRARIMEX
{
	public static class Factory
	{
		public struct FactoryEntry
		{
			public Func<object> fn;


			public bool isTypeInitialized;


			public FactoryEntry( Func<object> fn )
			{
				this.fn = fn;

				this.isTypeInitialized = false;
			}
		}


		public static readonly Dictionary<int, FactoryEntry> Factories = new Dictionary<int, FactoryEntry>( Int32Comparer.Default );


		public static void Initialize<T>( Func<T> factory )
		{
			Initialize( typeof( T ), () => factory() );
		}


		#region CreateMethods
		/// <summary>
		/// Activate instance of given type if can; return default value for value types.
		/// </summary>
		/// <typeparam name="T">The type to create.</typeparam>
		/// <returns>Created instance.</returns>
		public static T Create<T>()
		{
			return typeof( T ).IsValueType
				? default( T )
				: (T)Create( typeof( T ), true );
		}


		public static bool TryCreate<T>( ref T instnace )
		{
			if( instnace != null ) return false;

			instnace = (T)Factory.Create( typeof( T ), true );

			return true;
		}


		/// <summary>
		/// Activate instance of given type if can.
		/// </summary>
		/// <typeparam name="T">The type to create.</typeparam>
		/// <returns>Created instance.</returns>
		public static T Create<T>( bool initializeType )
			where T : class
		{
			return Create( typeof( T ), initializeType ) as T;
		}


		public static void Initialize( Type type, Func<object> req )
		{
			Factories[ type.GetHashCode() ] = new FactoryEntry( req );
		}


		/// <summary>
		/// Activate instance of given type if can.
		/// </summary>
		/// <param name="type">The type to create.</param>
		/// <returns>Created instance.</returns>
		public static object Create( Type type )
		{
			return Create( type, false );
		}


		/// <summary> 
		/// Create instance of given type. </summary>
		/// <param name="type"> Product type. </param>
		/// <returns> Created instance of given type. </returns>
		public static object Create( Type type, bool initializeType )
		{
			FactoryEntry factoryEntry;

			var typeKey = type.GetHashCode();

			if( Factories.TryGetValue( typeKey, out factoryEntry ) && factoryEntry.fn != null )
			{
				return factoryEntry.fn();
			}

			if( initializeType && !factoryEntry.isTypeInitialized )
			{
				RuntimeHelpers.RunClassConstructor( type.TypeHandle );

				if( Factories.TryGetValue( typeKey, out factoryEntry ) && factoryEntry.fn != null )
				{
					return factoryEntry.fn();
				}

				factoryEntry.isTypeInitialized = true;

				Factories[ typeKey ] = factoryEntry;
			}

			return Activator.CreateInstance( type, true );
		}


		[Conditional( "UNITY_EDITOR" )]
		public static void NotifyNoConstructor( Type type )
		{
			
		}
		#endregion
	}
}
