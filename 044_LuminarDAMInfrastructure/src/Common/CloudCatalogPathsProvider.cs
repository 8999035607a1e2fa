/*
 * Builds the path of a per-user catalog file under a folder named Space in the application's data
 * folder. The folder is Path.Combine of the given provider's system app data path, its application
 * data folder name, Space and the user id. That provider then forms the catalog file path inside
 * the folder.
 */
using System.IO;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Infrastructure.Common;

public class CloudCatalogPathsProvider : DAMCatalogPathsProvider
{
    private const string CloudFolderName = "Space";

    public CloudCatalogPathsProvider(IPathsProvider pathsProvider)
        : base(pathsProvider)
    { }

    public string GetCloudCatalogFilePath(string userId, IDAMPathsProvider pathsProvider)
    {
        var catalogPath = string.Empty;

        // A null user id or a null provider skips every step, and the method returns the empty
        // string.
        if (userId != null && pathsProvider != null)
        {
            var catalogFolderPath =
                Path.Combine(pathsProvider.GetSystemAppDataFolderPath(),
                             pathsProvider.GetApplicationDataFolderName(),
                             CloudFolderName,
                             userId);
            catalogPath = pathsProvider.CreateDefaultDBCatalogFilePath(catalogFolderPath);

            // The directory is created from the returned path, so the catalog file can be created there.
            if (!string.IsNullOrEmpty(catalogPath))
            {
                FileSystemHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(catalogPath));
            }
        }

        return catalogPath;
    }
}
