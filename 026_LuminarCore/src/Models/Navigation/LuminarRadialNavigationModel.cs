/*
 * Radial navigation is allowed only when the base permits it, a document is current, that document
 * has a layers manager, and its current layer isn't the base layer. The && order means a null
 * document is never dereferenced.
 */
using Common.Core.Models.Navgation;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Navigation
{
    public class LuminarRadialNavigationModel : RadialNavigationModel
    {
        private LuminarContainer _container;

        public LuminarRadialNavigationModel(LuminarContainer container)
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
