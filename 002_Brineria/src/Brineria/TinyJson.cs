/*
 * Extension helpers that serialize any object to JSON with Newtonsoft.Json, compact by default or
 * indented when pretty is true.
 */
using UnityEngine;

namespace Brineria
{
	public static class TinyJson
	{
		public static string ToJson(this object instance)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(instance);
		}

		public static string ToJson(this object instance, bool pretty)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(instance, pretty ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		}
	}
}
