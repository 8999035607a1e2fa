namespace Common.Core.Document
{
    /// <summary>
    /// The document model's application, which the injection model names in place of WPF's
    /// Application; it has no members of its own.
    /// </summary>
    public static class Application
    {
    }
}
