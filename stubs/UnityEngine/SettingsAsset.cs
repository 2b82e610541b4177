// Stand-in for the Unity engine (UnityEngine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	// A settings asset here is JSON: "m_Script" names the ScriptableObject type, the other keys its
	// serialized fields, and a field that holds a Unity object is given as the Resources path of it.
	static class SettingsAsset
	{
		public static ScriptableObject Read(string file, Type requested)
		{
			JObject json = JObject.Parse(File.ReadAllText(file));
			Type type = FindType((string)json["m_Script"]);
			if (type == null || !requested.IsAssignableFrom(type) || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			ScriptableObject instance = ScriptableObject.CreateInstance(type);
			json.Remove("m_Script");
			var serializer = JsonSerializer.Create(new JsonSerializerSettings
			{
				ContractResolver = new FieldResolver(),
				Converters = { new ObjectPathConverter() },
			});
			using (JsonReader reader = json.CreateReader()) serializer.Populate(reader, instance);
			return instance;
		}

		static Type FindType(string name)
		{
			if (name == null) return null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name);
				if (type != null) return type;
			}
			return null;
		}

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Every public instance field is taken, even one marked NonSerialized or
						// readonly, both of which Unity leaves out of serialization.
						if (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) members.Add(field);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Writable = true;
				property.Readable = true;
				return property;
			}
		}

		class ObjectPathConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return reader.TokenType == JsonToken.String ? Resources.Load((string)reader.Value, objectType) : null;
			}

			public override bool CanWrite { get { return false; } }

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { }
		}
	}
}
