using System.Drawing;
using Common.Core.Interfaces;
using Common.Infrastructure.Images;
using Common.Infrastructure.Models.FlipRotate;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// Turns a processing's current cropped result into a preview of the image's size.
    /// </summary>
    public interface IPreviewProcessingHandler
    {
        FlipRotateInfo FlipRotateInfo { get; }

        IPreviewImage ProcessPreview(IProcessingExtended processing);

        Size GetImageSize();
    }
}
