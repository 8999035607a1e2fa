using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Shows the current layer's mask over the image.
    /// </summary>
    public abstract class MaskShowModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.ShowMask(true);
        }
    }
}
