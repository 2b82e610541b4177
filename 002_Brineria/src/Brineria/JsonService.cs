/*
 * Installs project-wide Json.NET defaults when the service initializes. After AfterPropertiesSet,
 * every JsonConvert call made without explicit settings uses the converters and loop handling
 * built by CreateDefaultSettings.
 */
using Brineria.MVCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.ComponentModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria
{
    public class JsonService : IInitializingService, IService
    {
        public JsonService() { }

        private static JsonSerializerSettings CreateDefaultSettings()
        {
            var settings = new JsonSerializerSettings();

            settings.Converters.Add(new TypeConverterFactory());
            settings.Converters.Add(new StringEnumConverter());
            settings.Converters.Add(new UnityObjectConverter());
            settings.Converters.Add(PackJson.Default);

            // A reference that loops back to an object already being written is left out instead
            // of raising an error.
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

            return settings;
        }

        public void AfterPropertiesSet(IContext context)
        {
            // The factory method is assigned rather than one settings instance, so each
            // JsonConvert call receives a freshly built settings object.
            JsonConvert.DefaultSettings = CreateDefaultSettings;
        }

        private sealed class TypeConverterFactory : CustomCreationConverter<TypeConverter>
        {
            public TypeConverterFactory()
            {

            }

            /// <summary>
            /// Values typed as TypeConverter are read by creating a plain TypeConverter and
            /// populating it from the JSON.
            /// </summary>
            public override TypeConverter Create(Type objectType) => new TypeConverter();
        }

        private class UnityObjectConverter : JsonConverter
        {
            public UnityObjectConverter() { }

            public override bool CanConvert(Type objectType)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value == null)
                    writer.WriteNull();
                else
                    writer.WriteValue((value as UnityEngine.Object).name);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object value, JsonSerializer serializer)
            {
                // Skips over the value so the reader stays in step; the value passed in is returned
                // unchanged, which is null when there is no existing object.
                reader.Skip();
                return value;
            }
        }
    }
}
