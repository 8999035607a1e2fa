namespace Common.Core.Interfaces
{
    /// <summary>
    /// The engine's image reader as the navigation sees it: leaving a screen stops the loads it
    /// started.
    /// </summary>
    public interface IImageReaderWrapper
    {
        void CancellAllLoads();
    }
}
