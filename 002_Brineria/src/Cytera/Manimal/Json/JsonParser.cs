/*
 * Parses JSON text with JsonDocument and converts the root element recursively into plain values,
 * disposing the document before returning. A JsonException from parsing is rethrown as
 * JsonDeserializationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Cytera.Manimal.Json
{
	/// <summary>
	/// Reads JSON text into plain values: objects become Dictionary&lt;string, object&gt;,
	/// arrays List&lt;object&gt;, numbers long or double, and true/false/null themselves.
	/// </summary>
	public class JsonParser
	{
		readonly string text;

		public JsonParser(string text)
		{
			this.text = text;
		}

		public object Parse()
		{
			try
			{
				// Null text is parsed as empty text, which fails as invalid JSON and is rethrown
				// wrapped below.
				using (var document = JsonDocument.Parse(text ?? string.Empty))
					return ToValue(document.RootElement);
			}
			catch (JsonException e)
			{
				throw new JsonDeserializationException(e.Message, e);
			}
		}

		static object ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new Dictionary<string, object>();
					// Assigning by key means a name repeated in one object keeps its last value.
					foreach (var property in element.EnumerateObject())
						obj[property.Name] = ToValue(property.Value);
					return obj;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in element.EnumerateArray())
						list.Add(ToValue(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					// Whole numbers that fit in a long come back as long, others as double: 42
					// gives 42L, while 4.2 or 1e20 give doubles.
					if (element.TryGetInt64(out whole)) return whole;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
