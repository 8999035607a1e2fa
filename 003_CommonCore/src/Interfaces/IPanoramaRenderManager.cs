namespace Common.Core.Interfaces
{
    /// <summary>
    /// The render manager of the panorama view, apart from the editor's.
    /// </summary>
    public interface IPanoramaRenderManager : IRenderManager
    {
    }
}
