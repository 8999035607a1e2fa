namespace Common.Infrastructure.Settings
{
    /// <summary>
    /// A file names this type under an alias and uses nothing of it; it only gives the name a type.
    /// </summary>
    public static class ApplicationBehavior
    {
    }
}
