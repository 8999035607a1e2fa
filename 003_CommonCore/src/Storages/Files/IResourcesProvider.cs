using System.Collections.Generic;
using Common.Core.DataModels;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// Finds a filter's resources (textures, skies, overlays): the installed ones, the promo,
    /// custom, purchased and membership ones, and the folders they sit in.
    /// </summary>
    public interface IResourcesProvider
    {
        IEnumerable<ResourceInfo> GetResources();

        IEnumerable<ResourceInfo> GetPromoResources();

        IEnumerable<ResourceInfo> GetCustomResources();

        IEnumerable<ResourceInfo> GetPurchasedResources(string directoryPath);

        /// <summary>
        /// The resources of the membership's packs in the folder, but for the packs' folders
        /// excluded.
        /// </summary>
        IEnumerable<ResourceInfo> GetXMembershipResources(string directoryPath, IEnumerable<string> excludedDirectories);

        string GetCustomResourcesDirectoryPath();

        string GetPurchasedResourcesDirectoryPath();

        string GetXMembershipResourcesDirectoryPath();

        string GetDefaultPreviewFolderPath();

        string GetDefaultSelectedPreviewFolderPath();

        IEnumerable<string> GetSupportedTextureExtensions();
    }
}
