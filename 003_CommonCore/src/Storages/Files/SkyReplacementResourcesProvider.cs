using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// The skies of the sky replacement filter.
    /// </summary>
    public class SkyReplacementResourcesProvider : FolderResourcesProvider
    {
        private const string FolderName = "Skies";

        public SkyReplacementResourcesProvider(IPathsProvider pathsProvider)
            : base(pathsProvider, FolderName)
        {
        }
    }
}
