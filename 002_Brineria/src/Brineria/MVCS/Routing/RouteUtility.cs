/*
 * Formats templates against route values. It adapts an IRouteValues store to the IPackReadOnly
 * shape that PackFormat reads. Each Format overload puts the store into one static adapter,
 * formats, and then sets the adapter's store back to null.
 */
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.MVCS.Routing
{
	public static class RouteUtility
	{
		/// <summary>
		/// Maps each PackKey to a RouteKey built from its name. Keys throws NotSupportedException,
		/// so the adapter serves only key lookups.
		/// </summary>
		private class RouteValueAsPackObject : IPackInfo, IPackReadOnly
		{
			public readonly static RouteValueAsPackObject Default = new RouteValueAsPackObject();
			
			public IRouteValues proxy;

			public int Count
			{
				get { return proxy.Count; }
			}
			
			public System.Collections.Generic.IEnumerable<PackKey> Keys
			{
				get { throw new System.NotSupportedException(); }
			}
			
			public PackValue this[PackKey key]
			{
				get { return proxy[new RouteKey(key.name)]; }
			}

			public bool ContainsKey(PackKey key)
			{
				return proxy.Has(new RouteKey(key.name));
			}

			public bool TryGetValue(PackKey key, out PackValue value)
			{
				return proxy.Get(new RouteKey(key.name), out value);
			}
		}
		
		public static string Format(this RouteKey format, IRouteValues tokens)
		{
			return Format(format.value, tokens);
		}
		
		public static string Format(this string format, IRouteValues tokens)
		{
			RouteValueAsPackObject.Default.proxy = tokens;
			string text = PackFormat.Format(format, RouteValueAsPackObject.Default);
			RouteValueAsPackObject.Default.proxy = null;
			return text;
		}

		public static string Format(this BRARIMEX.FormatEntry[] format, IRouteValues tokens)
		{
			using (MemoryWriter writer = MemoryWriter.Get())
			{
				Format(format, tokens, writer);
				// This returns the text as written. Unlike RouteAttribute.Format, it does not
				// lowercase the result.
				return writer.ToString();
			}
		}
		
		public static void Format(BRARIMEX.FormatEntry[] format, IRouteValues tokens, ITextWriter writer)
		{
			RouteValueAsPackObject.Default.proxy = tokens;
			PackFormat.Format(format, RouteValueAsPackObject.Default, writer);
			RouteValueAsPackObject.Default.proxy = null;
		}
	}
}
