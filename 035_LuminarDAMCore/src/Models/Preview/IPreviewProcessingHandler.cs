using System.Drawing;
using Common.Core.Interfaces;
using Common.Infrastructure.Images;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// Turns a preview document's processing result into a preview.
    /// </summary>
    public interface IPreviewProcessingHandler
    {
        IPreviewImage ProcessPreview(IProcessingExtended processing);

        Size GetImageSize();
    }
}
