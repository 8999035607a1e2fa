using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// The reference images of the colour transfer filter.
    /// </summary>
    public class ColorTransferResourcesProvider : FolderResourcesProvider
    {
        private const string FolderName = "ColorReferences";

        public ColorTransferResourcesProvider(IPathsProvider pathsProvider)
            : base(pathsProvider, FolderName)
        {
        }
    }
}
