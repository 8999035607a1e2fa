using System;
using System.IO;
using System.Text;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Helpers.Files
{
    /// <summary>
    /// Reads and writes whole property lists: from files, and from and to the text of an XML list.
    /// </summary>
    public static class PListHelper
    {
        /// <summary>
        /// The root dictionary of the file, read while others may also have it open; null when the file
        /// cannot be read or holds no dictionary.
        /// </summary>
        public static DictionaryNode GetRootNodeFromFile(string path)
        {
            return ReadRootNode(path, FileShare.ReadWrite);
        }

        /// <summary>
        /// As GetRootNodeFromFile, but the file is held for reading alone while it is read.
        /// </summary>
        public static DictionaryNode GetRootNodeFromFileSync(string path)
        {
            return ReadRootNode(path, FileShare.Read);
        }

        /// <summary>
        /// The node as the text of an XML property list; an empty string for no node.
        /// </summary>
        public static string ConvertNodeToString(PNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            using (var stream = new MemoryStream())
            {
                PList.Save(node, stream, PListFormat.Xml);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The node the text of a property list holds; null for empty or unreadable text.
        /// </summary>
        public static PNode LoadNodeFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                {
                    return PList.Load(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static DictionaryNode ReadRootNode(string path, FileShare share)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, share))
                {
                    return PList.Load(stream) as DictionaryNode;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
