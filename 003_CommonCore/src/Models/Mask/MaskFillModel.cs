using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Fills the current layer's mask, as one history step.
    /// </summary>
    public abstract class MaskFillModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.FillMask(document, idLayout);
        }
    }
}
