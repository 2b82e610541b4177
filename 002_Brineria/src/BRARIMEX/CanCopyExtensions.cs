/*
 * Creates a new instance, either with the parameterless constructor or with the supplied factory,
 * and fills it from the source through its Copy method.
 */
using System;

namespace BRARIMEX
{
	public static class CanCopyExtensions
	{
		public static T CreateCopy<T>( this T value )
			where T : ICanCopy<T>, new()
		{
			var copy = new T();

			copy.Copy( value );

			return copy;
		}


		public static T CreateCopy<T>( this T value, Func<T> factory )
			where T : ICanCopy<T>
		{
			var copy = factory();

			copy.Copy( value );

			return copy;
		}
	}
}
