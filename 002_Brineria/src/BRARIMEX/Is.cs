/*
 * A Nullable holding no value boxes to null, so Null reports true for it.
 */
using System;

namespace BRARIMEX
{
	public static class Is
	{
		public static bool Null<T>( T value )
		{
			return !( value is ValueType ) && value == null;
		}


		public static bool NotNull<T>( T value )
		{
			return value is ValueType || value != null;
		}
	}
}
