/*
 * Points mask clearing at the container's current document, read anew each call. _container is set
 * before Init, so GetCurrentDocument works if Init calls it.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Mask;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Mask
{
    public class LuminarMaskClearModel : MaskClearModel
    {
        private LuminarContainer _container;

        public LuminarMaskClearModel(LuminarContainer container)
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
