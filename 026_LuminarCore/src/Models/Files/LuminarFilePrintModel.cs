/*
 * Lets the shared print command render through the container's render manager, read afresh on
 * every GetRenderManager call.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Files;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Files
{
    public class LuminarFilePrintModel : FilePrintModel
    {
        private LuminarContainer _container;


        public LuminarFilePrintModel(LuminarContainer container)
        {
            _container = container;
        }

        protected override IRenderManager GetRenderManager()
        {
            return _container.RenderManager;
        }
    }
}
