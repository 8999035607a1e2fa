using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Clears the current layer's mask, as one history step.
    /// </summary>
    public abstract class MaskClearModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.ClearMask(document, idLayout);
        }
    }
}
