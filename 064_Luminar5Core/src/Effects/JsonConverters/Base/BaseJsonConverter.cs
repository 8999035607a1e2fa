/*
 * Base for read-only converters that turn one JSON object into a T. ReadJson loads the object as a
 * JObject and hands it to the subclass's DeserializeObject, which picks a concrete type and calls
 * the generic helper. That helper writes the JObject back to text and parses it again with
 * settings whose contract resolver replaces the converter lookup for concrete subtypes of T. This
 * keeps the nested parse from re-entering this converter for the same object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luminar5.Core.Effects.JsonConverters.Base
{
    internal abstract class BaseJsonConverter<T> : JsonConverter
    {
        /// <summary>
        /// The settings are built once per converter instance from the given sub-converters. With
        /// none given, concrete subtypes of T get no converter during the nested parse.
        /// </summary>
        [SuppressMessage("ReSharper", "StaticMemberInGenericType")]
        protected BaseJsonConverter(params JsonConverter[] derivedClassConverters)
        {
            SpecifiedSubclassConversion = CreateSettings(derivedClassConverters);
        }

        protected JsonSerializerSettings SpecifiedSubclassConversion { get; }

        protected abstract T DeserializeObject(JObject jObject);

        private static JsonSerializerSettings CreateSettings(JsonConverter[] derivedClassConverters)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver<T>(derivedClassConverters),
                TypeNameHandling = TypeNameHandling.None,
            };
        }

        /// <summary>
        /// Matches T exactly and not its subclasses, so this converter applies where a property or
        /// list element is declared as T.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// JObject.Load reads the whole object from the reader and throws if the current token is
        /// not an object.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            return DeserializeObject(jObject);
        }

        /// <summary>
        /// The nested parse uses a fresh serializer built from SpecifiedSubclassConversion, not the
        /// outer serializer's settings.
        /// </summary>
        protected TObject DeserializeObject<TObject>(JObject jObject)
        {
            return JsonConvert.DeserializeObject<TObject>(jObject.ToString(), SpecifiedSubclassConversion);
        }
    }
}
