/*
 * Checks the path builders for application settings and catalogs. PluginPathsProvider builds
 * per-user folders under the application-data folder, and three catalog path providers are built
 * on top of it. The catalog providers take a catalog file through SetCatalogFilePath and derive
 * their cache and resource folders from it. The exception is the plugin variant, which keeps its
 * cache under the application-data folder. Expected paths are built with Path.Combine so they
 * match each platform's separator.
 */
using System;
using System.IO;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Tests.LuminarDAMInfrastructure
{
    public class PathsProvidersTests
    {
        /// <summary>
        /// Expected paths are built from this value rather than hard-coded, so they hold for
        /// whichever user runs the tests.
        /// </summary>
        private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static readonly string CatalogFolder = Path.Combine(Path.GetTempPath(), "Library");
        /// <summary>
        /// The catalog file is never created, because the providers only compose paths.
        /// </summary>
        private static readonly string CatalogFile = Path.Combine(CatalogFolder, "Catalog.luminar");

        /// <summary>
        /// The name "App" sets the settings folder, and with " Catalog" appended it also names the
        /// default catalog folder and file.
        /// </summary>
        private readonly PluginPathsProvider _pathsProvider = new PluginPathsProvider("App");

        [Fact]
        public void DAMPathsProvider_PlacesSettingsUnderAppData_AndCatalogsInTheirNamedFolder()
        {
            Assert.Equal(Path.Combine(AppData, "App", "StateSettings.xml"), _pathsProvider.GetStateSettingsFilePath());
            Assert.Equal(Path.Combine(AppData, "App", "Data", "black_list.dat"), _pathsProvider.GetBlackListFilePath());
            // A default catalog gets its own "App Catalog" folder holding a file of the same name
            // with the catalog extension.
            Assert.Equal(Path.Combine(CatalogFolder, "App Catalog", "App Catalog.luminarneo"),
                _pathsProvider.CreateDefaultDBCatalogFilePath(CatalogFolder));

            // No folder given: the catalog goes to the Pictures folder.
            var pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            Assert.Equal(Path.Combine(pictures, "App Catalog", "App Catalog.luminarneo"),
                _pathsProvider.CreateDefaultDBCatalogFilePath(null));
        }

        [Fact]
        public void CatalogPathsProvider_KeepsTheCacheBesideTheCatalog_AndThrowsOnceItIsCleared()
        {
            IDAMCatalogPathsProvider provider = new DAMCatalogPathsProvider(_pathsProvider);
            provider.SetCatalogFilePath(CatalogFile);

            // The cache is a Cache folder next to the catalog file, and resources sit in
            // Cache/Resources.
            Assert.Equal(Path.Combine(CatalogFolder, "Cache"), provider.GetCacheFolderPath());
            Assert.Equal(Path.Combine(CatalogFolder, "Cache", "Resources"), provider.GetAppResourcePath());

            provider.SetCatalogFilePath(null);

            // The folder last set is still known, but paths derived from the file are not.
            Assert.True(provider.TryGetCurrentCatalogFolderPath(out var folder));
            Assert.Equal(CatalogFolder, folder);
            // Once the file path is cleared, asking for the cache folder throws
            // NullReferenceException instead of returning a path.
            Assert.Throws<NullReferenceException>(() => provider.GetCacheFolderPath());
        }

        [Fact]
        public void PluginCatalogPathsProvider_KeepsTheCacheInAppData_ButResourcesBesideTheCatalog()
        {
            IDAMCatalogPathsProvider provider = new PluginCatalogPathsProvider(_pathsProvider);
            var pluginCache = Path.Combine(AppData, "App", "PluginCache");

            // The plugin cache path is available before any catalog is set, because it does not
            // depend on the catalog.
            Assert.Equal(pluginCache, provider.GetCacheFolderPath());

            provider.SetCatalogFilePath(CatalogFile);
            // GetAppResourcePath follows the plugin cache, while GetCacheResourcesFolderPath still
            // follows the catalog's folder.
            Assert.Equal(Path.Combine(pluginCache, "Resources"), provider.GetAppResourcePath());
            Assert.Equal(Path.Combine(CatalogFolder, "Cache", "Resources"), provider.GetCacheResourcesFolderPath());
        }

        [Fact]
        public void CloudCatalogPathsProvider_PutsEachUsersCatalogUnderSpace_AndNoneWithoutAUser()
        {
            var provider = new CloudCatalogPathsProvider(_pathsProvider);

            // Each user id gets its own folder under Space in the app's settings folder, holding a
            // catalog with the default name.
            Assert.Equal(Path.Combine(AppData, "App", "Space", "user1", "App Catalog", "App Catalog.luminarneo"),
                provider.GetCloudCatalogFilePath("user1", _pathsProvider));
            // A null user gives an empty string, not null and not an exception.
            Assert.Equal(string.Empty, provider.GetCloudCatalogFilePath(null, _pathsProvider));
        }
    }
}
