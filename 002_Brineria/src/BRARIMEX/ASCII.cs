/*
 * Builds three 128-entry lookup tables for the 7-bit character range and answers case mapping and
 * range checks from them. The static constructor fills the identity table first, then makes the
 * two case tables as copies of it with only the 26 letters replaced.
 */
using System;
using UnityEngine;

namespace BRARIMEX
{
	public static class ASCII
	{
		#region variables
		public static readonly char[] Table;
		public static readonly char[] Lower;
		public static readonly char[] Upper;

		#endregion variables



		#region constructor
		static ASCII()
		{
			Table = new char[128];
			Lower = new char[128];
			Upper = new char[128];

			for ( char symbol = '\0' ; symbol < 128 ; symbol++ )
				Table[ (int)symbol ] = symbol;

			Array.Copy( Table , 0 , Lower , 0 , 128 ); //старые значения
			Array.Copy( Table , 0 , Upper , 0 , 128 ); //старые значения


			// Copies 'a' to 'z' over the slots 'A' to 'Z', so Lower['A'] is 'a'. The next line
			// does the reverse for Upper. All other slots keep their identity values.
			Array.Copy( Table , (int)'a' , Lower , (int)'A' , 26 ); //заменить верхние буквы на нижние
			Array.Copy( Table , (int)'A' , Upper , (int)'a' , 26 ); //заменить нижние буквы на верхние
		}
		#endregion constructor



		#region methods
		/// <summary>
		/// The character is used directly as an index, so c must be below 128.
		/// </summary>
		public static char ToLower( char c )
		{
			return Lower[ (int)c ];
		}

		public static char ToUpper( char c )
		{
			return Upper[ (int)c ];
		}



		public static bool IsASCII( string text )
		{
			// A null string counts as ASCII, as does an empty one.
			if ( text == null )
				return true;

			var count = text.Length;
			for ( var order = 0 ; order < count ; order++ )
			{
				if ( text[ order ] > 127 )
					return false;
			}
			return true;
		}
		#endregion methods
	}
}
