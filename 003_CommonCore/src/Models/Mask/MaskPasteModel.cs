using Common.Core.Interfaces;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Pastes the copied mask on the current layer, as one history step; only once a mask was copied.
    /// </summary>
    public abstract class MaskPasteModel : MaskModelBase
    {
        protected override void Apply(IImageDocument document, uint idLayout)
        {
            document.MasksService.PasteMask(document, idLayout);
        }

        protected override bool CanApply(IImageDocument document)
        {
            return document.MasksService.CanCopy;
        }
    }
}
