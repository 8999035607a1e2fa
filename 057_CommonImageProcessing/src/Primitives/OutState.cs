namespace Common.ImageProcessing.Primitives;

/// <summary>
/// State restored by a generative processor, raised by StateRestored.
/// </summary>
public class OutState
{
    /// <summary>
    /// The prompt of the request that made the restored state (swap, expand).
    /// </summary>
    public string Prompt { get; set; }
}
