using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// The signature images of the export and print dialogs.
    /// </summary>
    public class SignatureResourcesProvider : FolderResourcesProvider
    {
        private const string FolderName = "Signatures";

        public SignatureResourcesProvider(IPathsProvider pathsProvider)
            : base(pathsProvider, FolderName)
        {
        }
    }
}
