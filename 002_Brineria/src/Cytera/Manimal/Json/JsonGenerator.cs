/*
 * Turns a tree of plain values into JSON text by recursing through Write with one shared
 * StringBuilder. Dictionaries become objects with stringified keys, other enumerables become
 * arrays, formattable values such as numbers are written in the invariant culture, and anything
 * else is written as its quoted ToString.
 */
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Cytera.Manimal.Json
{
	/// <summary>
	/// Writes plain values (dictionaries, lists, strings, numbers, booleans, null) as JSON text.
	/// </summary>
	public class JsonGenerator
	{
		public string Generate(object value)
		{
			var builder = new StringBuilder();
			Write(builder, value);
			return builder.ToString();
		}

		static void Write(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string || value is char)
			{
				builder.Append(JsonSerializer.Serialize(value.ToString()));
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first) builder.Append(',');
					first = false;
					builder.Append(JsonSerializer.Serialize(entry.Key.ToString()));
					builder.Append(':');
					Write(builder, entry.Value);
				}
				builder.Append('}');
			}
			else if (value is IEnumerable)
			{
				builder.Append('[');
				bool first = true;
				foreach (var item in (IEnumerable)value)
				{
					if (!first) builder.Append(',');
					first = false;
					Write(builder, item);
				}
				builder.Append(']');
			}
			else if (value is System.IFormattable)
			{
				// The invariant culture keeps the decimal point, so 1.5 is written 1.5 under any
				// locale.
				builder.Append(((System.IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else
			{
				builder.Append(JsonSerializer.Serialize(value.ToString()));
			}
		}
	}
}
