using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// The LUT files of the colour look-up filter.
    /// </summary>
    public class LutResourcesProvider : FolderResourcesProvider
    {
        private const string FolderName = "LUTs";

        public LutResourcesProvider(IPathsProvider pathsProvider)
            : base(pathsProvider, FolderName)
        {
        }
    }
}
