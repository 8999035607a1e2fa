/*
 * Resetting flips and rotations acts on the document the container holds as current, fetched at
 * each call so it follows document switches.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Mediators.Image;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Image
{
    internal class LuminarResetFlipRotateModel : ResetFlipRotateModel
    {
        private LuminarContainer _container;

        public LuminarResetFlipRotateModel(LuminarContainer container)
        {
            this._container = container;
        }

        protected override IImageDocument GetCurrentDocument()
        {
            return _container.CurrentImageDocument;
        }
    }
}
