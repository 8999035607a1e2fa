// Part of the stand-in for the native image-processing engine: the engine's effects have their own
// default values. The stand-in has no effect catalogue of its own, so it reads them from the
// program's effects data (064's EffectsInfo.json, embedded here); a parameter that lists no default
// has 0.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace mipl
{
    public static class EffectDefaults
    {
        private static readonly Dictionary<(string Effect, string Parameter), float> Defaults = Read();

        /// <summary>
        /// The default value of an effect's parameter.
        /// </summary>
        public static float Get(string effectName, string paramName) =>
            Defaults.GetValueOrDefault((effectName, paramName));

        private static Dictionary<(string, string), float> Read()
        {
            using var stream = typeof(EffectDefaults).Assembly.GetManifestResourceStream("EffectsInfo.json");
            using JsonDocument document = JsonDocument.Parse(stream);
            var defaults = new Dictionary<(string, string), float>();
            foreach (JsonElement effect in document.RootElement.GetProperty("categories").EnumerateArray()
                         .SelectMany(category => category.GetProperty("filters").EnumerateArray())
                         .SelectMany(filter => filter.GetProperty("effects").EnumerateArray()))
            {
                if (effect.TryGetProperty("default", out JsonElement value))
                    defaults[(effect.GetProperty("effectName").GetString(), effect.GetProperty("paramName").GetString())] = value.GetSingle();
            }

            return defaults;
        }
    }
}
