/*
 * Parses the JSON that the filters info provider gives into a list of categories and one flat list
 * of their filters. Both lists are cleared at the start of each load, so a new load replaces what
 * was there. Each filter's effects are deserialized into EffectDTO objects, and their optional
 * data is converted from raw JSON into text or float lists. Lookups by name or identifier search
 * the flat list depth-first, including child filters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;

namespace Common.Core.Models
{
    /// <summary>
    /// The filters' descriptions by category, read from the filters info the provider gives: JSON
    /// of the form { "categories": [ { "name", "isHidden", "filters": [ { "identifier", "name",
    /// "nameRaw", "filterType", "infoImageName", "infoDescription", "effects", "imgEffects",
    /// "rawEffects", "child" } ] } ] }; an effect's kind and optional data type are given by name.
    /// </summary>
    public class FiltersInfo : IFiltersInfo
    {
        /// <summary>
        /// Shared by every effect read: property names match regardless of case, and enums such as
        /// the effect kind are read from their names.
        /// </summary>
        private static readonly JsonSerializerOptions EffectOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };

        private readonly IFiltersInfoProvider _filtersInfoProvider;

        public FiltersInfo(IFiltersInfoProvider filtersInfoProvider)
        {
            _filtersInfoProvider = filtersInfoProvider;
        }

        public List<AdjustmentLayerInfo> AllLayerInfos { get; } = new List<AdjustmentLayerInfo>();

        public List<CategoryInfo> CategoryInfo { get; } = new List<CategoryInfo>();

        public void Load()
        {
            // With no bytes from the provider, the lists keep whatever an earlier load put in
            // them.
            var bytes = _filtersInfoProvider.GetFiltersInfo();
            if (bytes != null)
            {
                Load(new MemoryStream(bytes));
            }
        }

        /// <summary>
        /// Without isAddAllFilters the hidden categories' filters are left out of AllLayerInfos.
        /// </summary>
        public void Load(Stream stream, string pathToImageDirectory = null, bool isAddAllFilters = true)
        {
            AllLayerInfos.Clear();
            CategoryInfo.Clear();
            // A missing "categories" array, or a category without "name", throws from GetProperty
            // and ends the load partway, after the lists were cleared.
            using var document = JsonDocument.Parse(stream);
            foreach (var category in document.RootElement.GetProperty("categories").EnumerateArray())
            {
                // A category without "isHidden" counts as shown.
                var isHidden = category.TryGetProperty("isHidden", out var hidden) && hidden.GetBoolean();
                var filters = ReadFilters(category, "filters");
                CategoryInfo.Add(new CategoryInfo(category.GetProperty("name").GetString(), isHidden, filters));
                // Hidden categories are always kept in CategoryInfo; only their entry in the flat
                // list depends on the flag.
                if (isAddAllFilters || !isHidden)
                {
                    AllLayerInfos.AddRange(filters);
                }
            }
        }

        public AdjustmentLayerInfo GetAdjustmentLayerInfoByFilterName(string filterName)
        {
            // Returns the first match in depth-first order, or null when none matches.
            return Find(AllLayerInfos, info => info.Name == filterName);
        }

        public AdjustmentLayerInfo GetAdjustmentLayerInfo(string filterIdentifier)
        {
            return Find(AllLayerInfos, info => info.Identifier == filterIdentifier);
        }

        private static AdjustmentLayerInfo Find(IEnumerable<AdjustmentLayerInfo> infos, Func<AdjustmentLayerInfo, bool> match)
        {
            foreach (var info in infos ?? Enumerable.Empty<AdjustmentLayerInfo>())
            {
                // A parent is tested before its children, and its children before its next
                // sibling. For [A(child B), C], the order is A, B, C.
                var found = match(info) ? info : Find(info.Child, match);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private static List<AdjustmentLayerInfo> ReadFilters(JsonElement parent, string name)
        {
            if (!parent.TryGetProperty(name, out var filters))
            {
                return new List<AdjustmentLayerInfo>();
            }

            // Missing strings are null, and a missing or unknown filterType falls back to the
            // enum's default value. Children are read recursively with the same layout.
            return filters.EnumerateArray().Select(filter => new AdjustmentLayerInfo(
                GetString(filter, "infoImageName"), GetString(filter, "infoDescription"), GetString(filter, "identifier"),
                GetString(filter, "name"), GetString(filter, "nameRaw"),
                Enum.TryParse(GetString(filter, "filterType"), out Infrastructure.Enums.Filters type) ? type : default,
                null, null, ReadEffects(filter, "effects"), ReadEffects(filter, "imgEffects"), ReadEffects(filter, "rawEffects"),
                ReadFilters(filter, "child"))).ToList();
        }

        internal static List<IEffectDTO> ReadEffects(JsonElement filter, string name)
        {
            if (!filter.TryGetProperty(name, out var effects))
            {
                return new List<IEffectDTO>();
            }

            var list = JsonSerializer.Deserialize<List<EffectDTO>>(effects.GetRawText(), EffectOptions);
            foreach (var effect in list)
            {
                var data = effect.OptionalData;
                effect.OptionalData = ReadOptionalData(data);
                // The raw data is kept before it is replaced. The default is therefore converted
                // from the raw JSON, or from its own value when one is given, and gets a list
                // separate from the value's.
                effect.OptionalDataDefault = ReadOptionalData(effect.OptionalDataDefault ?? data);
            }

            return list.Cast<IEffectDTO>().ToList();
        }

        /// <summary>
        /// An effect's optional data as its models take it: a text (a texture's path) or a list of
        /// numbers (a curve's points, the lights' order).
        /// </summary>
        private static object ReadOptionalData(object data)
        {
            // Strings come back as text and arrays as float lists. Any other JSON kind becomes
            // null, and data that is not a JSON element passes through unchanged.
            return data is JsonElement element
                ? element.ValueKind switch
                {
                    JsonValueKind.String => element.GetString(),
                    JsonValueKind.Array => element.EnumerateArray().Select(x => x.GetSingle()).ToList(),
                    _ => null
                }
                : data;
        }

        private static string GetString(JsonElement element, string name)
        {
            // A missing property gives null.
            return element.TryGetProperty(name, out var value) ? value.GetString() : null;
        }
    }
}
