// Stand-in for the PListNet property-list library: reading and writing, handed on to plist-cil.
using System;
using System.IO;
using System.Linq;
using Claunia.PropertyList;
using PListNet.Nodes;

namespace PListNet
{
    public static class PList
    {
        /// <summary>
        /// Reads a binary or XML property list.
        /// </summary>
        public static PNode Load(Stream stream)
        {
            // Unlike PListNet's loader, which reads only binary and XML lists, plist-cil's parser
            // here also accepts text (ASCII) property lists.
            return FromObject(PropertyListParser.Parse(stream));
        }

        public static void Save(PNode rootNode, Stream outStream, PListFormat format)
        {
            var root = ToObject(rootNode);
            if (format == PListFormat.Binary)
            {
                PropertyListParser.SaveAsBinary(root, outStream);
            }
            else
            {
                PropertyListParser.SaveAsXml(root, outStream);
            }
        }

        private static PNode FromObject(NSObject value)
        {
            switch (value)
            {
                case NSDictionary dictionary:
                    var dictionaryNode = new DictionaryNode();
                    foreach (var pair in dictionary)
                    {
                        dictionaryNode.Add(pair.Key, FromObject(pair.Value));
                    }
                    return dictionaryNode;
                case NSArray array:
                    var arrayNode = new ArrayNode();
                    foreach (var item in array)
                    {
                        arrayNode.Add(FromObject(item));
                    }
                    return arrayNode;
                case NSString text:
                    return new StringNode(text.Content);
                case NSNumber number when number.isBoolean():
                    return new BooleanNode(number.ToBool());
                case NSNumber number when number.isInteger():
                    return new IntegerNode(number.ToLong());
                case NSNumber number:
                    return new RealNode(number.ToDouble());
                case NSData data:
                    return new DataNode(data.Bytes);
                case NSDate date:
                    return new DateNode(date.Date);
                default:
                    throw new NotSupportedException("Unsupported property list node: " + value?.GetType().Name);
            }
        }

        private static NSObject ToObject(PNode node)
        {
            switch (node)
            {
                case DictionaryNode dictionaryNode:
                    var dictionary = new NSDictionary();
                    foreach (var pair in dictionaryNode)
                    {
                        dictionary.Add(pair.Key, ToObject(pair.Value));
                    }
                    return dictionary;
                case ArrayNode arrayNode:
                    return new NSArray(arrayNode.Select(ToObject).ToArray());
                case StringNode stringNode:
                    return new NSString(stringNode.Value ?? string.Empty);
                case BooleanNode booleanNode:
                    return new NSNumber(booleanNode.Value);
                case IntegerNode integerNode:
                    return new NSNumber(integerNode.Value);
                case RealNode realNode:
                    return new NSNumber(realNode.Value);
                case DataNode dataNode:
                    return new NSData(dataNode.Value ?? Array.Empty<byte>());
                case DateNode dateNode:
                    return new NSDate(dateNode.Value);
                default:
                    throw new NotSupportedException("Unsupported property list node: " + node?.GetType().Name);
            }
        }
    }
}
