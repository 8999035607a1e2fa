/*
 * Builds LuminarLoadDocumentResult objects for the document manager's loads. LuminarLoadManager
 * hands a new instance to each load, and all four values pass through unchanged.
 */
using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;
using Luminar.Core.Documents;

namespace Luminar.Core.Models.History
{
    internal class LuminarLoadDocumentResultFactory : ILoadDocumentResultFactory<ILuminarImageDocument>
    {
        public ILoadDocumentResult<ILuminarImageDocument> CreateResult(bool success, 
            DocumentErrorsEnum errorCode, 
            string errorMessage, 
            ILuminarImageDocument document)
        {
            return new LuminarLoadDocumentResult(success, errorCode, errorMessage, document);
        }
    }
}
