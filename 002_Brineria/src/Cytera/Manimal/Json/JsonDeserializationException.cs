/*
 * Thrown by JsonParser.Parse when the text is not valid JSON.
 */
using System;

namespace Cytera.Manimal.Json
{
	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
