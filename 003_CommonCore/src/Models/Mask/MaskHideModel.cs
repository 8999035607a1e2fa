using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Hides the mask shown over the image.
    /// </summary>
    public abstract class MaskHideModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.ShowMask(false);
        }
    }
}
