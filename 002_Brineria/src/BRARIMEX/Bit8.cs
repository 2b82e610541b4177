/*
 * Packs eight boolean flags into one byte: bit i is tested or changed with the mask 1 << i, and
 * the struct converts implicitly from byte and explicitly back to byte. Set and Clear report
 * whether the byte actually changed, while the Unsafe variants skip that comparison.
 */
using System;
using System.Diagnostics;

namespace BRARIMEX
{
	/// <summary>
	/// Simple set of eight bit flags stored in a byte.
	/// </summary>
	[Serializable]
	public struct Bit8
	{
		public byte value;


		public Bit8( byte value )
		{
			this.value = value;
		}


		public bool this[ int i ] 
		{
			get { return ( value & ( 1 << i ) ) != 0; }
			set
			{
				if( value )
				{
					this.value = (byte)( this.value | ( 1 << i ) );
				}
				else
				{
					this.value = (byte)( this.value & ~( 1 << i ) );
				}
			}
		}


		public bool GetUnsafe( int i )
		{
			return ( value & ( 1 << i ) ) != 0;
		}


		/// <summary>
		/// Returns true only if bit i was clear before; e.g. value 0b0100 with Set(2) leaves the
		/// byte as it was and returns false.
		/// </summary>
		public bool Set( int i )
		{
			byte v = value;

			value |= (byte)( 1 << i );

			return v != value;
		}


		public void SetUnsafe( int i )
		{
			value |= (byte)( 1 << i );
		}


		public bool Clear( int i )
		{
			byte v = value;

			value &= (byte)( ~( 1 << i ) );

			return v != value;
		}


		public void ClearUnsafe( int i )
		{
			value &= (byte)( ~( 1 << i ) );
		}


		public override string ToString()
		{
			return value.ToString();
		}


		[Conditional( "UNITY_EDITOR" )]
		static void CheckIndex( int index )
		{
			if( index < 0 || index >= 8 ) throw new ArgumentOutOfRangeException( "index" );
		}


		public static explicit operator byte( Bit8 value )
		{
			return value.value;
		}


		public static implicit operator Bit8( byte value )
		{
			return new Bit8( value );
		}
	}
}
