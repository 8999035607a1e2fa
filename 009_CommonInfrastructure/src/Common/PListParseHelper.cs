using System.Collections.Generic;
using System.Linq;
using PListNet;
using PListNet.Nodes;

namespace Common.Infrastructure.Common
{
    /// <summary>
    /// Reads values out of property-list dictionaries. A missing node or key gives the type's
    /// default (null, 0, false); a value of another type than asked for throws.
    /// </summary>
    public static class PListParseHelper
    {
        public static DictionaryNode GetDictionaryNode(this DictionaryNode node, string key)
        {
            return (DictionaryNode)GetNode(node, key);
        }

        public static ArrayNode GetArrayNode(this DictionaryNode node, string key)
        {
            return (ArrayNode)GetNode(node, key);
        }

        public static string GetValueStringNode(this DictionaryNode node, string key)
        {
            return ((StringNode)GetNode(node, key))?.Value;
        }

        public static bool GetValueBooleanNode(this DictionaryNode node, string key)
        {
            return ((BooleanNode)GetNode(node, key))?.Value ?? false;
        }

        public static long GetValueLongNode(this DictionaryNode node, string key)
        {
            return GetNode(node, key) switch
            {
                IntegerNode integer => integer.Value,
                RealNode real => (long)real.Value,
                null => 0,
                var other => throw new System.InvalidCastException(other.GetType().Name)
            };
        }

        public static double GetValueRealNode(this DictionaryNode node, string key)
        {
            return GetValue(node, key) ?? 0;
        }

        /// <summary>
        /// A real or integer value, or null when the key is missing.
        /// </summary>
        public static double? GetValue(this DictionaryNode node, string key)
        {
            return GetNode(node, key) switch
            {
                RealNode real => real.Value,
                IntegerNode integer => integer.Value,
                null => null,
                var other => throw new System.InvalidCastException(other.GetType().Name)
            };
        }

        public static bool CheckDictionaryNodeIsStringNode(this DictionaryNode node, string key)
        {
            return GetNode(node, key) is StringNode;
        }

        /// <summary>
        /// The numbers of an array node, or of the array stored under the key of a dictionary.
        /// </summary>
        public static List<float> GetListRealNode(PNode node, string key)
        {
            var array = node as ArrayNode ?? GetNode(node as DictionaryNode, key) as ArrayNode;
            return array?.Select(item => item is IntegerNode integer ? integer.Value : (float)((RealNode)item).Value).ToList();
        }

        /// <summary>
        /// The first dictionary of the array whose string under the key equals the value.
        /// </summary>
        public static DictionaryNode SelectNodeFromArray(ArrayNode arrayNode, string key, string value)
        {
            return arrayNode?.OfType<DictionaryNode>().FirstOrDefault(item => (item.TryGetValue(key, out var node) ? (node as StringNode)?.Value : null) == value);
        }

        private static PNode GetNode(DictionaryNode node, string key)
        {
            return node != null && key != null && node.TryGetValue(key, out var value) ? value : null;
        }
    }
}
