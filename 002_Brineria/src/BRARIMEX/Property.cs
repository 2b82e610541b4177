/*
 * Assigns a value to a field by reference only when it differs and returns true on a change, so
 * callers can fire notifications only for real changes.
 */
using System.Collections.Generic;

namespace BRARIMEX
{
	public static class Property
	{
		public static bool Set<T>( ref T field, T value )
		{
			if( EqualityComparer<T>.Default.Equals( field, value ) ) return false;

			field = value;

			return true;
		}


		/// <summary>
		/// Taking value by ref avoids copying large structs into the call.
		/// </summary>
		public static bool Set<T>( ref T field, ref T value )
		{
			if( EqualityComparer<T>.Default.Equals( field, value ) ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref object field, object value )
		{
			// object.Equals treats two nulls as equal and otherwise calls the field's virtual
			// Equals.
			if( object.Equals( field, value ) ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref byte field, byte value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref sbyte field, sbyte value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref bool field, bool value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref int field, int value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref uint field, uint value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref float field, float value )
		{
			// With ==, NaN never equals itself, so a NaN on either side always counts as a change,
			// while -0 and 0 count as equal.
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref long field, long value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}


		public static bool Set( ref ulong field, ulong value )
		{
			if( field == value ) return false;

			field = value;

			return true;
		}
	}
}
