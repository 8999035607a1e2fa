/*
 * Mask pasting acts on the container's current document, read each time. The readonly container is
 * set before Init, so GetCurrentDocument already has it there.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Mask;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Mask
{
    public class LuminarMaskPasteModel : MaskPasteModel
    {
        private readonly LuminarContainer _container;

        public LuminarMaskPasteModel(LuminarContainer container)
        {
            _container = container;
            Init();
        }

        protected override IImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }
    }
}
