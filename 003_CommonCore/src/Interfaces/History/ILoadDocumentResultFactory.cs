using Common.Core.Interfaces;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.History
{
    /// <summary>
    /// Makes the load result of one kind of document.
    /// </summary>
    public interface ILoadDocumentResultFactory<T> where T : IImageDocument
    {
        ILoadDocumentResult<T> CreateResult(bool success, DocumentErrorsEnum errorCode, string errorMessage, T document);
    }
}
