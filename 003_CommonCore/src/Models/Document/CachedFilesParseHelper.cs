/*
 * Collects the on-disk paths of cached images that a plist history file refers to.
 * GetCachedFilesNames loads the root dictionary and hands it to SearchCachedFilesInStep, which
 * walks arrays and dictionaries depth first. For every dictionary entry, AddNodeToList checks
 * whether the key names a texture or mask, and if so resolves its string value to a path through
 * the cache manager. One list is passed through every call and returned at the end.
 */
using System;
using System.Collections.Generic;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Models.Document
{
    public static class CachedFilesParseHelper
    {
        /// <summary>
        /// Returns an empty list when the file yields no root dictionary. Paths come back in
        /// depth-first order and are not de-duplicated, so two keys that resolve to the same file
        /// add it twice.
        /// </summary>
        public static List<string> GetCachedFilesNames(string fileName, ICacheManager cacheManager)
        {
            if (cacheManager == null)
            {
                throw new ArgumentNullException("cacheManager");
            }

            DictionaryNode rootNode = PListHelper.GetRootNodeFromFile(fileName);

            if (rootNode != null)
            {
                return SearchCachedFilesInStep(rootNode, new List<string>(), cacheManager);
            }

            return new List<string>();
        }

        /// <summary>
        /// Scalar nodes and other node kinds add nothing. The list passed in is the same one
        /// returned, and callers reassign from the return value.
        /// </summary>
        private static List<string> SearchCachedFilesInStep(object node, List<string> list, ICacheManager cacheManager)
        {
            if (node == null)
            {
                return list;
            }

            if (node is ArrayNode arrayNode)
            {
                foreach (var nodeArray in arrayNode)
                {
                    list = SearchCachedFilesInStep(nodeArray, list, cacheManager);
                }
            }
            else if (node is DictionaryNode dictionaryNode)
            {
                foreach (KeyValuePair<string, PNode> keyValuePair in dictionaryNode)
                {
                    // The entry's own key is checked before its value is searched, so a path
                    // stored on a dictionary comes before any path found inside that dictionary's
                    // value.
                    list = AddNodeToList(keyValuePair, list, cacheManager);

                    list = SearchCachedFilesInStep(keyValuePair.Value, list, cacheManager);
                }
            }

            return list;
        }

        private static List<string> AddNodeToList(KeyValuePair<string, PNode> keyValuePair, List<string> list, ICacheManager cacheManager)
        {
            if (keyValuePair.Key == "TexturePath" ||
                keyValuePair.Key == "HistoryTextureName" ||
                keyValuePair.Key == "HistoryMaskName")
            {
                // A value under one of these keys that is not a string node gives null and is
                // skipped.
                string filePath = (keyValuePair.Value as StringNode)?.Value;

                if (!string.IsNullOrEmpty(filePath))
                {
                    var imagePath = cacheManager.GetPathFileByKey(filePath);

                    // A key the cache manager resolves to an empty path is dropped.
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        list.Add(imagePath);
                    }
                }
            }

            return list;
        }
    }
}
