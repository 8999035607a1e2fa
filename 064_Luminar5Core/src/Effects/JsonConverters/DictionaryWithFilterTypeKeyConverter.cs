/*
 * Reads a JSON object whose keys are filter names into a dictionary keyed by FilterType. The
 * values are first read into a string-keyed dictionary of the same value type. Each key is then
 * converted and copied across, and keys that map to FilterType.Error are logged and dropped.
 * Writing is not supported.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.JsonConverters
{
    public class DictionaryWithFilterTypeKeyConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null dictionary, not an empty one.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Expects objectType to be a two-argument generic dictionary. Index 1 is its value
            // type, for example List<LayoutItemsGroup> for EffectsLayoutInfo.
            var genericArguments = objectType.GetGenericArguments();
            var valueType = genericArguments[1];

            var tempDictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
            var temporaryDictionary = (System.Collections.IDictionary)Activator.CreateInstance(tempDictionaryType);
            // Populate reads the values with the normal serializer, so nested types still go
            // through their own converters, such as LayoutItemConverter for layout items.
            serializer.Populate(reader, temporaryDictionary);

            var resultingDictionary = (System.Collections.IDictionary)Activator.CreateInstance(objectType);

            foreach (System.Collections.DictionaryEntry entry in temporaryDictionary)
            {
                var key = entry.Key.ToString();
                var filterType = key.ToFilterType();
                if (filterType != FilterType.Error)
                {
                    // Dictionary.Add throws on a duplicate key, so two names that map to the same
                    // FilterType stop the whole read.
                    resultingDictionary.Add(filterType, entry.Value);
                }
                else
                {
                    Log.Error($"Filter \"{key}\" was not found in FilterType.cs");
                }
            }

            return resultingDictionary;
        }

        /// <summary>
        /// Accepts every type, so adding this converter to a serializer's global converter list
        /// would route all types here.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
