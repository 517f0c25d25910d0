/*
 * Stores typed settings objects in one JSON file, each under a camel-cased section named after its
 * type minus the suffix, all nested under a camel-cased suffix key. Load returns a new instance
 * when the file, the group or the section is missing. Save rereads the whole file, replaces only
 * its own section and rewrites it, so other sections survive. Modify chains the two.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Xml;

namespace Hub.Common
{
    public class SettingsReader : ISettingsReader
    {
        private readonly string configPath;
        private readonly string suffix;

        public SettingsReader(string configPath, string suffix = "Settings")
        {
            this.configPath = configPath;
            this.suffix = suffix;
        }

        public T Load<T>() where T : class, new()
        {
            var setting = TypeToSectionname<T>();

            // A missing file, group key or section each yields null here, which the return below
            // turns into new T().
            dynamic obj = ReadJsonObjectFromFile() is { } json
                ? json[ToCamelCase(suffix)] is { } appSection && appSection[setting] is { } typeData
                    ? typeData.ToObject<T>()
                    : default
                : default;

            return obj ?? new T();
        }

        private static readonly JsonSerializer jsonSerializer = new JsonSerializer()
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new LowercaseContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Newtonsoft.Json.Formatting.Indented,
        };

        public class LowercaseContractResolver : DefaultContractResolver
        {
            protected override string ResolvePropertyName(string propertyName)
            {
                return ToCamelCase(propertyName);
            }
            private static string ToCamelCase(string text) => string.IsNullOrWhiteSpace(text) ? string.Empty : char.ToLowerInvariant(text[0]) + text.Substring(1);
        }


        public void Save<T>(T obj) where T : class, new()
        {
            var json = ReadJsonObjectFromFile() ?? new JObject();
            var setting = TypeToSectionname<T>();

            if (json[ToCamelCase(suffix)] == null) json[ToCamelCase(suffix)] = new JObject();
                
            json[ToCamelCase(suffix)][setting] = JObject.FromObject(obj, jsonSerializer);

            // StreamWriter truncates and overwrites the file, and the shared serializer writes
            // indented JSON with camel-cased property names.
            using (var sw = new StreamWriter(configPath))
            {
                jsonSerializer.Serialize(sw, json);
            }
        }

        /// <summary>
        /// Loads the current value, or a fresh instance, lets the function return the value to
        /// store, then saves that value.
        /// </summary>
        public void Modify<T>(Func<T, T> modifyFunc) where T : class, new() => Save(modifyFunc?.Invoke(Load<T>()));


        public dynamic ReadJsonObjectFromFile() => File.Exists(configPath) ? JsonConvert.DeserializeObject<dynamic>(File.ReadAllText(configPath)) : null;

        private static string ToCamelCase(string text) => string.IsNullOrWhiteSpace(text) ? string.Empty : char.ToLowerInvariant(text[0]) + text.Substring(1);
        /// <summary>
        /// Replace removes every occurrence of the suffix, not only a trailing one: with suffix
        /// "Settings", FanSettings becomes Fan, then fan, stored as {"settings": {"fan": {...}}}.
        /// </summary>
        private string TypeToSectionname<T>() => ToCamelCase(typeof(T).Name.Replace(suffix, string.Empty));
    }
}
