namespace MiplWrapper
{
    /// <summary>
    /// Cancellation flag the engine's tasks hold by pointer.
    /// </summary>
    public struct MiplCancellation
    {
    }
}
