/*
 * Reads an enum T from a JSON value by matching its text against the enum's descriptions with
 * ParseByDescription. Writing is not supported.
 */
using System;
using Common.Infrastructure.Common.Extensions;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.JsonConverters
{
    public class EnumConverter<T> : JsonConverter where T : Enum
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // Matches T exactly, so a property declared as nullable T is not matched.
            return objectType == typeof(T);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return ParseEnumValue(reader);
        }

        private static T ParseEnumValue(JsonReader reader)
        {
            // A JSON null becomes an empty string, so ParseByDescription never receives null.
            var value = reader.Value?.ToString() ?? string.Empty;
            var enumValue = value.ParseByDescription<T>();
            return enumValue;
        }
    }
}
