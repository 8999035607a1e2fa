/*
 * Rewrites a history step's plist file so that its resource references carry cache resource names.
 * ValidateStates loads the file and lets FindResourcesInNodes walk the tree and edit it in place,
 * then writes the whole tree back over the same file in binary plist format. For a TexturePath
 * entry, a HistoryTextureName entry is added beside the path. For MPParameterOptionalDataPathKey
 * entries, and for the OptionalData string inside a Texture dictionary, the stored value itself is
 * replaced. Every lookup goes through FindHistoryResourceNameByPath, which asks the cache manager
 * for the resource name behind a path.
 */
using Common.Core.Helpers;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using MiplWrapper;
using PListNet;
using PListNet.Nodes;
using System.Collections.Generic;
using System.IO;

namespace Common.Core.Models.Document
{
    public class DocumentStatesValidator
    {
        public static void ValidateStates(ICacheManager cacheManager, string pathToHistory)
        {
            DictionaryNode rootNode = PListHelper.GetRootNodeFromFile(pathToHistory);

            // When no root dictionary comes back, the file is left as it is.
            if (rootNode == null)
            {
                return;
            }

            FindResourcesInNodes(rootNode, cacheManager);

            // FileMode.Create truncates the existing file, so the edited tree replaces its
            // contents completely. The file is opened only after the walk, so an exception thrown
            // during the walk leaves the file unchanged.
            using (FileStream fileStream = new FileStream(pathToHistory, FileMode.Create))
            {
                PList.Save(rootNode, fileStream, PListFormat.Binary);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Returns an empty string when the entry's value is not a non-empty string. Callers treat
        /// an empty result as nothing to write.
        /// </summary>
        private static string FindHistoryResourceNameByPath(KeyValuePair<string, PNode> keyValuePair, ICacheManager cacheManager)
        {
            string filePath = (keyValuePair.Value as StringNode)?.Value;

            if (!string.IsNullOrEmpty(filePath))
            {
                return cacheManager.GetResourceNameByKey(filePath);
            }

            return string.Empty;
        }

        private static void FindResourcesInNodes(object node, ICacheManager cacheManager)
        {
            if (node == null)
            {
                return;
            }

            if (node is ArrayNode arrayNode)
            {
                foreach (var nodeArray in arrayNode)
                {
                    FindResourcesInNodes(nodeArray, cacheManager);
                }
            }
            else if (node is DictionaryNode dictionaryNode)
            {
                // Shared by all the entries of this dictionary. It stays empty until a lookup
                // succeeds, and a success ends the loop below.
                string valueToReplace = string.Empty;

                foreach (KeyValuePair<string, PNode> keyValuePair in dictionaryNode)
                {
                    switch (keyValuePair.Key)
                    {
                        case "TexturePath":
                            valueToReplace = FindHistoryResourceNameByPath(keyValuePair, cacheManager);

                            if (!string.IsNullOrEmpty(valueToReplace))
                            {
                                // Adds a sibling entry next to TexturePath rather than changing
                                // it. CachedFilesParseHelper later reads HistoryTextureName as one
                                // of its texture keys.
                                dictionaryNode.Add("HistoryTextureName", new StringNode(valueToReplace));
                            }

                            break;
                        case "MPParameterOptionalDataPathKey":
                            valueToReplace = FindHistoryResourceNameByPath(keyValuePair, cacheManager);

                            if (!string.IsNullOrEmpty(valueToReplace))
                            {
                                if (keyValuePair.Value is StringNode stringNode)
                                {
                                    // The path is overwritten in place with the resource name.
                                    stringNode.Value = valueToReplace;
                                }
                            }

                            break;
                        case "Texture":
                            if (keyValuePair.Value is DictionaryNode optionalDataDictionaryNode)
                            {
                                foreach (KeyValuePair<string, PNode> dictEntry in optionalDataDictionaryNode)
                                {
                                    if (dictEntry.Value is StringNode stringNode && dictEntry.Key == "OptionalData")
                                    {
                                        valueToReplace = FindHistoryResourceNameByPath(dictEntry, cacheManager);

                                        // The stored path is kept when the lookup returned empty.
                                        if (!string.IsNullOrEmpty(valueToReplace))
                                        {
                                            stringNode.Value = valueToReplace;
                                        }

                                        break;
                                    }
                                }
                            }

                            break;
                    }

                    // Once any entry of this dictionary has been rewritten or extended, the method
                    // returns. The remaining entries and the current value's children are not
                    // visited, and the loop never moves on over a dictionary that has just gained
                    // an entry.
                    if (!string.IsNullOrEmpty(valueToReplace))
                    {
                        return;
                    }

                    // Otherwise the walk descends into the value, so references nested at any
                    // depth are reached.
                    FindResourcesInNodes(keyValuePair.Value, cacheManager);
                }
            }
        }
    }
}
