/*
 * Showing the mask targets the container's current document, per call. _container comes before
 * Init, so GetCurrentDocument works should Init use it.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Mask;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Mask
{
    public class LuminarMaskShowModel : MaskShowModel
    {
        private LuminarContainer _container;

        public LuminarMaskShowModel(LuminarContainer container)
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
