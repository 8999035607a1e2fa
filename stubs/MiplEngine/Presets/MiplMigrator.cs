// Stand-in for the image engine's preset migration (linked into 025): the engine, which is not
// rebuilt, would bring an older preset's adjustments up to the given version. The stand-in reads the
// preset as it is (a property list, or JSON) and gives its keys and values unchanged as JSON.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PListNet;
using PListNet.Nodes;

namespace Luminar4.Core.Presets
{
    public class MiplMigrator : IMiplCoreMigrator
    {
        public JObject MigratePreset(string filePath, string appVersion)
        {
            var text = File.ReadAllText(filePath).TrimStart();
            if (text.StartsWith("{"))
                return JObject.Parse(text);

            using var stream = File.OpenRead(filePath);
            return ToJson(PList.Load(stream)) as JObject ?? throw new InvalidDataException("The preset's root is no dictionary: " + filePath);
        }

        private static JToken ToJson(PNode node)
        {
            switch (node)
            {
                case DictionaryNode dictionary:
                    return new JObject(dictionary.Select(pair => new JProperty(pair.Key, ToJson(pair.Value))));
                case ArrayNode array:
                    return new JArray(array.Select(ToJson));
                case StringNode value:
                    return value.Value;
                case IntegerNode value:
                    return value.Value;
                case RealNode value:
                    return value.Value;
                case BooleanNode value:
                    return value.Value;
                case DateNode value:
                    return value.Value;
                case DataNode value:
                    return Convert.ToBase64String(value.Value);
                default:
                    return JValue.CreateNull();
            }
        }
    }
}
