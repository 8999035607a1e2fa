/*
 * Gives the overlay filters their resource provider by passing the paths provider and the
 * "Overlays" folder name to the base folder provider.
 */
using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// The overlays of the overlay filters.
    /// </summary>
    public class OverlayResourcesProvider : FolderResourcesProvider
    {
        /// <summary>
        /// Only this name sets it apart from the other folder providers shown here.
        /// </summary>
        private const string FolderName = "Overlays";

        public OverlayResourcesProvider(IPathsProvider pathsProvider)
            : base(pathsProvider, FolderName)
        {
        }
    }
}
