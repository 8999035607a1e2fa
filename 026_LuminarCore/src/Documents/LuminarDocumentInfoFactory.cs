/*
 * Builds document info from a plist dictionary: a fresh instance holding the constructor defaults
 * is handed, with the node, to DocumentInfoParseHelper.SetDocumentInfo, and its return value is
 * the result.
 */
namespace Luminar.Core.Documents
{
    using Common.Core.Interfaces.History;
    using Common.Core.Models.Document;
    using PListNet.Nodes;

    public class LuminarDocumentInfoFactory : IDocumentInfoFactory<LuminarDocumentInfo>
    {
        public LuminarDocumentInfo CreateDocumentInfo(DictionaryNode node)
        {
            LuminarDocumentInfo info = new LuminarDocumentInfo();

            return DocumentInfoParseHelper.SetDocumentInfo(node, info);
        }
    }
}
