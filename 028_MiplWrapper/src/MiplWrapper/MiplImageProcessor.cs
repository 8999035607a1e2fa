namespace MiplWrapper
{
    /// <summary>
    /// The engine's processor of a document: its layers, effects and masks. Processings copy it to render the same document on several queues.
    /// </summary>
    public class MiplImageProcessor
    {
    }
}
