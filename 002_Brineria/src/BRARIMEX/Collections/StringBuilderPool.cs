/*
 * Shared pool of StringBuilder instances, reached through the static Lazy field.
 */
using System;
using System.Text;

namespace BRARIMEX.Collections
{
	public sealed class StringBuilderPool: NativeObjectPool<StringBuilder>
	{
		#region variables
		public static readonly StringBuilderPool Lazy;
		#endregion variables



		#region constructor
		static StringBuilderPool()
		{
			Lazy = new StringBuilderPool();

			Lazy = new StringBuilderPool();

			// Builders handed back have their Length set to 0, so the next user gets an empty
			// builder.
			NativeObjectPool<StringBuilder>.onReturnGlobal = x => { x.Length = 0; };
			Factory.Initialize( () => new StringBuilder() );
		}
		#endregion constructor



		/// <summary>
		/// Copies the text out before the builder goes back to the pool, where another caller may
		/// reuse it.
		/// </summary>
		public string GetTextBeforeReturn( StringBuilder instance )
		{
			var result = instance.ToString();
			Return( instance );
			return result;
		}
		
	}
}
