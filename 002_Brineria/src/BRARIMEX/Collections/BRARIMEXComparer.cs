/*
 * Orders null against non-null for comparers, with null placed before any object.
 */
namespace BRARIMEX.Collections
{
	/// <summary>
	/// Реализует поддержку сравнения позиционных обьектов.
	/// </summary>
	public class BRARIMEXComparer
	{
		#region Public
		public static bool IsAnyNull( object x , object y , out int compare )
		{
			if ( x == null )
			{
				// Both null compares equal (0). Only x null gives -1. Only y null gives 1. The
				// method returns false only when neither is null.
				compare = ( y == null ) ? 0 : -1;
				return true;
			}

			if ( y == null )
			{
				compare = 1;
				return true;
			}

			compare = 0;
			return false;
		}
		#endregion Public
	}
}
