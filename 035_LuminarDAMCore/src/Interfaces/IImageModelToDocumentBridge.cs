using System.Threading;
using System.Threading.Tasks;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// Brings an image's open document, or its preview, to the image's current history state.
    /// </summary>
    public interface IImageModelToDocumentBridge
    {
        Task SetCurrentStepAsync(IDAMImageModel imageModel, CancellationToken cancellationToken);
    }
}
