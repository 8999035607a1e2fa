/*
 * Lists light textures for the relight tool from two folders: a Lights folder under the program's
 * resources directory and a CustomLights folder directly in the settings folder. Both go through
 * one helper that keeps png and jpeg files, sorts them by path ignoring case, and gives each its
 * file name as display name and the fixed Lights category. Promo and membership listings are
 * always empty, and their folders, like the preview folders, are null.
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
    /// The light textures of the relight tool: the ones installed with the program (in its
    /// resources folder) and the ones the user added (in the application's settings folder). Lights
    /// have no promo, purchased or membership packs.
    /// </summary>
    public class LightResourcesProvider : IResourcesProvider
    {
        private const string LightsFolderName = "Lights";
        private const string CustomLightsFolderName = "CustomLights";
        private const string Category = "Lights";

        /// <summary>
        /// Tif files are not included here, unlike the folder-based providers, so a Light.TIF file
        /// is never listed.
        /// </summary>
        private static readonly string[] SupportedExtensions = { ".png", ".jpg", ".jpeg" };

        private readonly IPathsProvider _pathsProvider;

        public LightResourcesProvider(IPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
        }

        public IEnumerable<ResourceInfo> GetResources()
        {
            // Resolved from the program's base directory, so installed lights are found regardless
            // of the working directory.
            return GetResourcesInDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _pathsProvider.ResourcesDirectoryName, LightsFolderName));
        }

        public IEnumerable<ResourceInfo> GetPromoResources()
        {
            return Enumerable.Empty<ResourceInfo>();
        }

        public IEnumerable<ResourceInfo> GetCustomResources()
        {
            return GetResourcesInDirectory(GetCustomResourcesDirectoryPath());
        }

        public IEnumerable<ResourceInfo> GetPurchasedResources(string directoryPath)
        {
            // Lists whatever folder the caller passes the same way as the installed and custom
            // ones; no purchased flag is set here.
            return GetResourcesInDirectory(directoryPath);
        }

        public IEnumerable<ResourceInfo> GetXMembershipResources(string directoryPath, IEnumerable<string> excludedDirectories)
        {
            return Enumerable.Empty<ResourceInfo>();
        }

        public string GetCustomResourcesDirectoryPath()
        {
            return Path.Combine(_pathsProvider.GetAppSettingsFolder(), CustomLightsFolderName);
        }

        public string GetPurchasedResourcesDirectoryPath()
        {
            // There is no purchased folder for lights, so callers must handle a null path.
            return null;
        }

        public string GetXMembershipResourcesDirectoryPath()
        {
            return null;
        }

        public string GetDefaultPreviewFolderPath()
        {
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
        /// The supported image files of the folder, by name; none when the folder is missing.
        /// </summary>
        private static IEnumerable<ResourceInfo> GetResourcesInDirectory(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
            {
                return Enumerable.Empty<ResourceInfo>();
            }

            // For example, ...\Lights\Warm.PNG passes the lower-cased extension check and becomes
            // an item named Warm in category Lights. The list is materialized, so the folder is
            // read once per call.
            return Directory.EnumerateFiles(directoryPath)
                .Where(file => SupportedExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .OrderBy(file => file, StringComparer.OrdinalIgnoreCase)
                .Select(file => new ResourceInfo(file, Path.GetFileNameWithoutExtension(file), Category))
                .ToList();
        }
    }
}
