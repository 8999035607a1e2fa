/*
 * Hiding the mask acts on the container's current document, fetched per call. The container is set
 * before Init runs, in case Init needs GetCurrentDocument.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Mask;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Mask
{
    public class LuminarMaskHideModel : MaskHideModel
    {
        private LuminarContainer _container;

        public LuminarMaskHideModel(LuminarContainer container)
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
