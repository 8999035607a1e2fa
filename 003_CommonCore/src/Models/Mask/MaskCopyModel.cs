using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Copies the current layer's mask, to be pasted on another layer.
    /// </summary>
    public abstract class MaskCopyModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.CopyMask(document, idLayout);
        }
    }
}
