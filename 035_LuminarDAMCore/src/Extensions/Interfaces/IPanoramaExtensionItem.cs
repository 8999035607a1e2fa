/*
 * Panorama extension items carry an index plus a settable link to their catalog image model.
 */
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IPanoramaExtensionItem : IExtensionItemBase
    {
        int Index { get; set; }
        IDAMImageModel ImageModel { get; set; }
    }
}
