/*
 * Lists texture files found on disk for a resource kind named by the folder name a subclass passes
 * in. Installed files come from that folder under the program's resources directory, while custom,
 * purchased and membership files come from subfolders of that folder in the settings folder. Every
 * listing keeps only image files with a supported extension, sorted by path ignoring case. Each
 * file is tagged with a category taken from its folder's name, and the purchased and membership
 * listings then set a flag on each item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.DataModels;
using Common.Infrastructure.ApplicationEnvironment;

namespace Common.Core.Storages.Files
{
    /// <summary>
    /// The resources of a filter kept in folders: the ones installed with the program (a folder of
    /// the program's resources, a subfolder a category), and the user's own, purchased and
    /// membership ones (in the application's settings folder). Promoted packs come from the
    /// marketplace, which this build can't reach: there are none.
    /// </summary>
    public abstract class FolderResourcesProvider : IResourcesProvider
    {
        private const string CustomFolderName = "Custom";
        private const string PurchasedFolderPrefix = "Purchased ";
        private const string XMembershipFolderName = "Membership";

        /// <summary>
        /// Extensions are compared in lower case, so Photo.JPG matches .jpg while .gif or .bmp
        /// files are skipped.
        /// </summary>
        private static readonly string[] SupportedExtensions = { ".jpg", ".jpeg", ".png", ".tif", ".tiff" };

        private readonly IPathsProvider _pathsProvider;
        private readonly string _folderName;

        protected FolderResourcesProvider(IPathsProvider pathsProvider, string folderName)
        {
            _pathsProvider = pathsProvider;
            _folderName = folderName;
        }

        /// <summary>
        /// The folder of the resources installed with the program.
        /// </summary>
        public string GetPreinstallResourcesDirectoryPath()
        {
            // Resolved against the running program's base directory, not the working directory, so
            // the path stays the same however the program was started.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _pathsProvider.ResourcesDirectoryName, _folderName);
        }

        public IEnumerable<ResourceInfo> GetResources()
        {
            return GetCategorizedResources(GetPreinstallResourcesDirectoryPath(), Enumerable.Empty<string>());
        }

        public IEnumerable<ResourceInfo> GetPromoResources()
        {
            return Enumerable.Empty<ResourceInfo>();
        }

        public IEnumerable<ResourceInfo> GetCustomResources()
        {
            var directoryPath = GetCustomResourcesDirectoryPath();
            // Every custom file gets the custom folder's own name, Custom, as its category;
            // subfolders are not searched.
            return GetFiles(directoryPath).Select(file => new ResourceInfo(file, new DirectoryInfo(directoryPath).Name)).ToList();
        }

        public IEnumerable<ResourceInfo> GetPurchasedResources(string directoryPath)
        {
            var resources = GetCategorizedResources(directoryPath, Enumerable.Empty<string>());
            // Setting the flag works because the helper returns a materialized list; on a lazy
            // query the changes would be lost on the next enumeration.
            foreach (var resource in resources)
            {
                resource.IsPurchased = true;
            }

            return resources;
        }

        public IEnumerable<ResourceInfo> GetXMembershipResources(string directoryPath, IEnumerable<string> excludedDirectories)
        {
            var resources = GetCategorizedResources(directoryPath, excludedDirectories);
            foreach (var resource in resources)
            {
                resource.IsXMembership = true;
            }

            return resources;
        }

        public string GetCustomResourcesDirectoryPath()
        {
            return Path.Combine(_pathsProvider.GetAppSettingsFolder(), _folderName, CustomFolderName);
        }

        public string GetPurchasedResourcesDirectoryPath()
        {
            // The folder name joins the prefix and the kind, so for a kind folder named Textures
            // the path ends in Textures\Purchased Textures.
            return Path.Combine(_pathsProvider.GetAppSettingsFolder(), _folderName, PurchasedFolderPrefix + _folderName);
        }

        public string GetXMembershipResourcesDirectoryPath()
        {
            return Path.Combine(_pathsProvider.GetAppSettingsFolder(), _folderName, XMembershipFolderName);
        }

        public string GetDefaultPreviewFolderPath()
        {
            // No default preview folders are offered; callers get null, not an empty path.
            return null;
        }

        public string GetDefaultSelectedPreviewFolderPath()
        {
            return null;
        }

        public IEnumerable<string> GetSupportedTextureExtensions()
        {
            return SupportedExtensions;
        }

        /// <summary>
        /// A file in a subfolder is listed under the subfolder's name; one at the top, under the
        /// folder's own.
        /// </summary>
        private static List<ResourceInfo> GetCategorizedResources(string directoryPath, IEnumerable<string> excludedDirectories)
        {
            // A null, empty or missing folder gives an empty list rather than an exception.
            if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
            {
                return new List<ResourceInfo>();
            }

            // Exclusions are matched against the full subfolder paths that EnumerateDirectories
            // returns, ignoring case, so a bare folder name excludes nothing.
            var excluded = new HashSet<string>(excludedDirectories, StringComparer.OrdinalIgnoreCase);
            var top = GetFiles(directoryPath).Select(file => new ResourceInfo(file, new DirectoryInfo(directoryPath).Name));
            // Only one level of subfolders is read, so files nested deeper are not listed.
            // Subfolders are visited in case-insensitive path order, and their files follow all
            // the top-level files.
            var categorized = Directory.EnumerateDirectories(directoryPath)
                .Where(directory => !excluded.Contains(directory))
                .OrderBy(directory => directory, StringComparer.OrdinalIgnoreCase)
                .SelectMany(directory => GetFiles(directory).Select(file => new ResourceInfo(file, new DirectoryInfo(directory).Name)));
            return top.Concat(categorized).ToList();
        }

        private static IEnumerable<string> GetFiles(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.EnumerateFiles(directoryPath)
                .Where(file => SupportedExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .OrderBy(file => file, StringComparer.OrdinalIgnoreCase);
        }
    }
}
