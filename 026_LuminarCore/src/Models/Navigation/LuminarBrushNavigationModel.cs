/*
 * Enables brush navigation only if the base allows it and a current document with a layers manager
 * exists whose current layer is not the base layer. The && chain stops at a null document first.
 */
using Common.Core.Models.Navgation;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Navigation
{
    public class LuminarBrushNavigationModel : BrushNavigationModel
    {
        private LuminarContainer _container;

        public LuminarBrushNavigationModel(LuminarContainer container)
        {
            _container = container;
        }

        public override bool CanExecute()
        {
            var document = _container.CurrentImageDocument;
            return base.CanExecute() 
                && document != null 
                && document.LayersManager != null 
                && !document.CurrentLayer.IsBaseLayer;
        }
    }
}
