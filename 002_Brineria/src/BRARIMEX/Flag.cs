/*
 * Tests whether every bit set in flag is also set in value, for each integer width; e.g. value
 * 0b0110 with flag 0b0010 gives true, with flag 0b0011 gives false, and a zero flag always gives
 * true.
 */
namespace BRARIMEX
{
	public static class Flag
	{
		#region Methods
		public static bool HasFlag( this byte value, byte flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this sbyte value, sbyte flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this short value, short flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this ushort value, ushort flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this int value, int flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this uint value, uint flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this long value, long flag )
		{
			return ( value & flag ) == flag;
		}


		public static bool HasFlag( this ulong value, ulong flag )
		{
			return ( value & flag ) == flag;
		}
		#endregion
	}
}
