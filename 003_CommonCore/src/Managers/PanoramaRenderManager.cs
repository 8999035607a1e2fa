using Common.Core.Interfaces;

namespace Common.Core.Managers
{
    /// <summary>
    /// Shows the panorama's renders with its own image state, so the editor's view keeps its own.
    /// </summary>
    public class PanoramaRenderManager : RenderManager, IPanoramaRenderManager
    {
        public PanoramaRenderManager(IUIController uiController) : base(uiController)
        {
        }
    }
}
