/*
 * Gives the shared rotate-left command the container's current image document through GetDocument,
 * read at each call rather than stored.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Mediators.Image;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Image
{
    internal class LuminarRotateLeftModel : RotateLeftModel
    {
        private LuminarContainer _container;

        public LuminarRotateLeftModel(LuminarContainer container)
        {
            this._container = container;
        }

        protected override IImageDocument GetDocument()
        {
            return _container.CurrentImageDocument;
        }
    }
}
