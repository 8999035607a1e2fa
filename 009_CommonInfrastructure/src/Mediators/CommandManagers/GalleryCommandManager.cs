namespace Common.Infrastructure.Mediators.CommandManagers
{
    /// <summary>
    /// The gallery's command hooks.
    /// </summary>
    public class GalleryCommandManager
    {
    }
}
