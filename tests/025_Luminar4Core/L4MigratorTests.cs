/*
 * Tests migration from the previous product version: settings, recent LUT files, presets and the
 * catalogue folder are copied from the old product's folders into the new one's. Each test gets a
 * unique temp root and points XDG_CONFIG_HOME at it before any path provider or settings object is
 * created. Dispose restores the variable, clears IOContainer and deletes the root. Because the
 * variable and the container are process-wide, the class joins the AppData collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Settings;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar4.Core.Migration;
using Luminar4.Core.Providers;
using Moq;
using Unity;
using Xunit;

namespace Tests.Luminar4Core
{
    /// <summary>
    /// The migrator over the previous version's folders, made under a temp application data folder.
    /// </summary>
    [Collection("AppData")]
    public class L4MigratorTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "l4migrator-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous value is kept so Dispose can put it back; if it was unset, restoring null
        /// removes the variable again.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly L4PathsProvider _oldPaths;
        private readonly L4PathsProvider _paths;
        private readonly DAMSettings _settings;
        private readonly Mock<IDBManager> _dbManager = new Mock<IDBManager>();
        private readonly Mock<ICommonSettings> _commonSettings = new Mock<ICommonSettings>();
        private readonly Mock<IMigrationDialog> _dialog = new Mock<IMigrationDialog>();
        private readonly L4Migrator _migrator;

        public L4MigratorTests()
        {
            Directory.CreateDirectory(_root);
            // Set before the providers and settings are created, so any folder they derive from it
            // lands under the temp root.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            // The old provider uses the migrator's own old product name, so its folders are the
            // ones the migrator reads; the new provider has a name of its own.
            _oldPaths = new L4PathsProvider(L4Migrator.OldProductName);
            _paths = new L4PathsProvider("New Product");
            _settings = new DAMSettings(new DAMStateSettings(_paths));
            var appInfo = new Mock<IApplicationInfo>();
            appInfo.Setup(x => x.DefaultPresetGroupId).Returns(5);

            _migrator = new L4Migrator(_settings, _paths, _dbManager.Object, _commonSettings.Object, appInfo.Object);

            // Returning the given task makes the progress dialog transparent, so awaiting it
            // awaits the copy itself.
            _dialog.Setup(x => x.ShowProgressAsync(It.IsAny<Task>())).Returns<Task>(task => task);
            _dialog.Setup(x => x.ShowMigrationSuccessAsync(It.IsAny<string>())).Returns(Task.CompletedTask);
            // A failed migration's status comes from the dialog's own result.
            _dialog.Setup(x => x.ShowMigrationFailedAsync()).ReturnsAsync(new MigrationResult(MigrationStatus.Failed));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            IOContainer.Instance = null;
            Directory.Delete(_root, true);
        }

        private static void Write(string path, string text = "x")
        {
            // Creates the parent folders first, so deep preset paths can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private void WriteOldSettings(string catalogPath)
        {
            // Saved through the old provider, these state settings are what MigrateSettings reads
            // and carries over.
            var old = new DAMStateSettings(_oldPaths)
            {
                CatalogPath = catalogPath,
                SelectedNodeId = "node-7",
                SelectedDocumentGuid = "doc-1",
                SelectedViewMode = ViewModesEnum.SingleImage,
                SelectedRightPanelView = NavigationToViewRightPanelEnum.Info,
                SelectedGalleryItemHeight = PreferredItemHeightEnum.Large,
            };
            old.Save();
        }

        [Fact]
        public void MigrateSettings_CarriesSettingsLutFilesAndPresetsOver()
        {
            WriteOldSettings("/old/catalog.luminar");
            // Only the RecentLutFiles list of the old common settings is used; it must reach
            // AddRecentLutFiles in file order.
            Write(Path.Combine(_oldPaths.GetAppSettingsFolder(), "CommonSettings.xml"),
                "<LoaderSettings><RecentLutFiles><string>a.cube</string><string>b.cube</string></RecentLutFiles></LoaderSettings>");
            var oldUsers = _oldPaths.GetUserPresetsPath();
            // Presets are .lmp files or .lmp folders with their contents; the .txt file must be
            // skipped.
            Write(Path.Combine(oldUsers, "single.lmp"));
            Write(Path.Combine(oldUsers, "folder.lmp", "Contents", "preset.json"));
            Write(Path.Combine(oldUsers, "notes.txt"));
            var oldExtra = _oldPaths.GetExternalPresetsPath();
            // In the external folder, a pack's top-level presets are copied but its nested
            // subfolder is not.
            Write(Path.Combine(oldExtra, "Pack", "look.lmp"));
            Write(Path.Combine(oldExtra, "Pack", "Nested", "deep.lmp"));

            _migrator.MigrateSettings();

            // A fresh settings object reads back what the migration saved, which shows the
            // migrated values reached disk and not only memory.
            var reloaded = new DAMSettings(new DAMStateSettings(_paths));
            Assert.Equal("/old/catalog.luminar", reloaded.LastCatalogPath);
            Assert.Equal("node-7", reloaded.SelectedNodeId);
            Assert.Equal("doc-1", reloaded.SelectedDocumentGuid);
            Assert.Equal(ViewModesEnum.SingleImage, reloaded.SelectedViewMode);
            Assert.Equal(NavigationToViewRightPanelEnum.Info, reloaded.SelectedRightPanelView);
            Assert.Equal(PreferredItemHeightEnum.Large, reloaded.SelectedGalleryItemHeight);
            _commonSettings.Verify(x => x.AddRecentLutFiles(It.Is<IEnumerable<string>>(l => l.SequenceEqual(new[] { "a.cube", "b.cube" }))));

            var users = _paths.GetUserPresetsPath();
            Assert.True(File.Exists(Path.Combine(users, "single.lmp")));
            Assert.True(File.Exists(Path.Combine(users, "folder.lmp", "Contents", "preset.json")));
            Assert.False(File.Exists(Path.Combine(users, "notes.txt")));
            var extra = _paths.GetExternalPresetsPath();
            Assert.True(File.Exists(Path.Combine(extra, "Pack", "look.lmp")));
            Assert.False(Directory.Exists(Path.Combine(extra, "Pack", "Nested")));
        }

        [Fact]
        public void MigrateSettings_LeavesExistingSettingsAndPresetsAlone()
        {
            WriteOldSettings("/old/catalog.luminar");
            Write(Path.Combine(_oldPaths.GetUserPresetsPath(), "single.lmp"));
            // With a catalog path already set in the new settings, migration leaves everything
            // alone: no settings, no presets and no LUT files.
            _settings.LastCatalogPath = "/current/catalog.luminar";

            _migrator.MigrateSettings();

            Assert.Equal("/current/catalog.luminar", new DAMSettings(new DAMStateSettings(_paths)).LastCatalogPath);
            Assert.False(Directory.Exists(_paths.GetUserPresetsPath()));
            _commonSettings.VerifyNoOtherCalls();
        }

        [Fact]
        public async Task MigrateInitialCatalogAsync_CopiesTheOldCatalogThroughTheStartupDialog()
        {
            // The old catalog sits in its own folder with images, backups and a preview cache, and
            // only the images should follow it.
            var oldFolder = Path.Combine(_root, "Old Catalog");
            var oldCatalog = Path.Combine(oldFolder, "Old Catalog.luminar");
            Write(oldCatalog);
            Write(Path.Combine(oldFolder, "Images", "1.jpg"));
            Write(Path.Combine(oldFolder, "Backups", "b.luminar"));
            Write(Path.Combine(oldFolder, "PreviewCache", "p.bin"));
            var newFolder = Path.Combine(_root, "New Catalog");
            // The catalog keeps its file name but moves into the new folder, giving New
            // Catalog/Old Catalog.luminar.
            var newCatalog = Path.Combine(newFolder, "Old Catalog.luminar");
            _settings.LastCatalogPath = oldCatalog;
            // Version 3 is migrated; the theory below shows that 4 needs no migration and -1
            // fails.
            _dbManager.Setup(x => x.GetDBMajorVersion(oldCatalog)).Returns(3);
            // The confirm dialog is asked about the old folder and answers with the new
            // destination folder.
            _dialog.Setup(x => x.ShowConfirmMigrationAsync(oldFolder)).ReturnsAsync(new MigrationResult(MigrationStatus.Success, newFolder));
            // With no dialog passed in, the migrator takes it from IOContainer under the database
            // container name, so it is registered there.
            IOContainer.Instance = new UnityContainer().RegisterInstance(UnityContainerTypeNames.DatabaseContainer, _dialog.Object);

            var result = await _migrator.MigrateInitialCatalogAsync();

            Assert.Equal(MigrationStatus.Success, result.Status);
            Assert.Equal(newCatalog, result.NewCatalogPath);
            Assert.True(File.Exists(Path.Combine(newFolder, "Images", "1.jpg")));
            Assert.False(Directory.Exists(Path.Combine(newFolder, "Backups")));
            Assert.False(Directory.Exists(Path.Combine(newFolder, "PreviewCache")));
            // The copied catalog gets SetDBMajorVersion, success is shown with its path, and the
            // settings switch to it.
            _dbManager.Verify(x => x.SetDBMajorVersion(newCatalog));
            _dialog.Verify(x => x.ShowMigrationSuccessAsync(newCatalog));
            Assert.Equal(newCatalog, _settings.LastCatalogPath);
            Assert.True(_migrator.HasMigrationOccurred);
        }

        /// <summary>
        /// The rows cover three cases: a catalog already at 4 needs no migration and keeps its
        /// path, version -1 fails, and a cancelled confirmation cancels. The last two clear
        /// LastCatalogPath.
        /// </summary>
        [Theory]
        [InlineData(4, MigrationStatus.Success, MigrationStatus.NotRequired, true)]
        [InlineData(-1, MigrationStatus.Success, MigrationStatus.Failed, false)]
        [InlineData(3, MigrationStatus.Cancelled, MigrationStatus.Cancelled, false)]
        public async Task MigrateInitialCatalogAsync_CopiesOnlyAConfirmedCatalogOfTheOldVersion(
            int version, MigrationStatus confirmation, MigrationStatus expected, bool keepsPath)
        {
            var oldCatalog = Path.Combine(_root, "Old Catalog", "Old Catalog.luminar");
            Write(oldCatalog);
            var newFolder = Path.Combine(_root, "New Catalog");
            _settings.LastCatalogPath = oldCatalog;
            _dbManager.Setup(x => x.GetDBMajorVersion(oldCatalog)).Returns(version);
            _dialog.Setup(x => x.ShowConfirmMigrationAsync(It.IsAny<string>())).ReturnsAsync(new MigrationResult(confirmation, newFolder));

            var result = await _migrator.MigrateInitialCatalogAsync(_dialog.Object);

            Assert.Equal(expected, result.Status);
            // No row copies anything, so the destination folder is never created.
            Assert.False(Directory.Exists(newFolder));
            Assert.Equal(keepsPath ? oldCatalog : null, _settings.LastCatalogPath);
            Assert.False(_migrator.HasMigrationOccurred);
        }

        [Fact]
        public async Task MigrateCatalogAsync_ReportsFailure_WhenTheCopiedCatalogFileIsMissing()
        {
            var oldCatalog = Path.Combine(_root, "Old Catalog", "Old Catalog.luminar");
            Write(oldCatalog);
            var newFolder = Path.Combine(_root, "New Catalog");
            _dbManager.Setup(x => x.GetDBMajorVersion(oldCatalog)).Returns(3);
            _dialog.Setup(x => x.ShowConfirmMigrationAsync(It.IsAny<string>())).ReturnsAsync(new MigrationResult(MigrationStatus.Success, newFolder));
            // The copy runs, but the file is gone before the migrator looks for it.
            _dialog.Setup(x => x.ShowProgressAsync(It.IsAny<Task>())).Returns<Task>(async task =>
            {
                await task;
                File.Delete(Path.Combine(newFolder, "Old Catalog.luminar"));
            });

            // Called directly with the old path, so no LastCatalogPath is needed, unlike
            // MigrateInitialCatalogAsync.
            var result = await _migrator.MigrateCatalogAsync(_dialog.Object, oldCatalog);

            Assert.Equal(MigrationStatus.Failed, result.Status);
            // The missing file is detected before the version step, so SetDBMajorVersion is never
            // called.
            _dbManager.Verify(x => x.SetDBMajorVersion(It.IsAny<string>()), Times.Never);
        }
    }
}
