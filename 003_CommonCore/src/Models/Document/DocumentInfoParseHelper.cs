/*
 * Copies the bundle and version strings from a document's plist root into an IDocumentInfo object.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Infrastructure.Common;
using PListNet.Nodes;

namespace Common.Core.Models.Document
{
    public static class DocumentInfoParseHelper
    {
        /// <summary>
        /// Writes eight string properties from the keys of the same names in node, and returns the
        /// same object it was given. A null documentInfo is returned as is, and node is not read in
        /// that case. What a missing key produces is decided by
        /// PListParseHelper.GetValueStringNode.
        /// </summary>
        public static T SetDocumentInfo<T>(DictionaryNode node, T documentInfo) where T : IDocumentInfo
        {
            if (documentInfo != null)
            {
                documentInfo.CFBundleIdentifier = PListParseHelper.GetValueStringNode(node, "CFBundleIdentifier");
                documentInfo.CFBundleInfoDictionaryVersion = PListParseHelper.GetValueStringNode(node, "CFBundleInfoDictionaryVersion");
                documentInfo.CFBundleName = PListParseHelper.GetValueStringNode(node, "CFBundleName");
                documentInfo.CFBundlePackageType = PListParseHelper.GetValueStringNode(node, "CFBundlePackageType");
                documentInfo.CFBundleShortVersionString = PListParseHelper.GetValueStringNode(node, "CFBundleShortVersionString");
                documentInfo.CFBundleVersion = PListParseHelper.GetValueStringNode(node, "CFBundleVersion");
                documentInfo.MPMainBundleIdentifier = PListParseHelper.GetValueStringNode(node, "MPMainBundleIdentifier");
                documentInfo.DocumentVersion = PListParseHelper.GetValueStringNode(node, "DocumentVersion");
            }

            return documentInfo;
        }
    }
}
