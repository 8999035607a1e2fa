using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Inverts the current layer's mask, as one history step.
    /// </summary>
    public abstract class MaskInvertModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.InvertMask(document, idLayout);
        }
    }
}
