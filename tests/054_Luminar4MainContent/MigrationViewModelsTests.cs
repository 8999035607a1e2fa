/*
 * Runs the previous version's catalogue migration end to end over a real temporary folder, with a
 * dialog that presses the migration window's buttons the way a user would. The constructor points
 * XDG_CONFIG_HOME at the temp root, builds the migrator on a mocked database manager and writes a
 * small catalogue folder; Dispose puts the variable back and deletes the folder. Each test passes
 * a PressingDialog to MigrateCatalogAsync and checks the result and the disk, covering confirming,
 * exiting and a failure that ends in the failed dialog.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Settings;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar4.Core.Migration;
using Luminar4.Core.Providers;
using Luminar4.MainContent.Migration.ViewModels.OpenCatalogMigration;
using Moq;
using Xunit;

namespace Tests.Luminar4MainContent
{
    /// <summary>
    /// The open-catalogue migration's confirm and failed view models, answered as a user does, over
    /// the previous version's migrator and a previous version's catalogue folder.
    /// </summary>
    [Collection("AppData")]
    public class MigrationViewModelsTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder for each test instance, so tests never share or inherit files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "l4migration-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the value from before
        /// the test changed it, which Dispose restores.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly Mock<IDBManager> _dbManager = new Mock<IDBManager>();
        private readonly L4Migrator _migrator;
        private readonly string _oldFolder;
        private readonly string _oldCatalog;

        public MigrationViewModelsTests()
        {
            Directory.CreateDirectory(_root);
            // Set before L4PathsProvider is built, so anything it reads from XDG_CONFIG_HOME sees
            // the temp root; the AppData collection keeps xUnit from running these tests in
            // parallel with others in that collection, which would see the changed variable.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            var paths = new L4PathsProvider("New Product");
            _migrator = new L4Migrator(new DAMSettings(new DAMStateSettings(paths)), paths, _dbManager.Object,
                new Mock<ICommonSettings>().Object, new Mock<IApplicationInfo>().Object);
            _oldFolder = Path.Combine(_root, "My Catalog");
            _oldCatalog = Path.Combine(_oldFolder, "My Catalog.luminar");
            Directory.CreateDirectory(Path.Combine(_oldFolder, "Images"));
            File.WriteAllText(_oldCatalog, "catalog");
            File.WriteAllText(Path.Combine(_oldFolder, "Images", "1.jpg"), "image");
            // Stubs the version read so MigrateCatalogAsync can query the catalogue without a real
            // database; the failure test replaces this setup with a throw.
            _dbManager.Setup(x => x.GetDBMajorVersion(_oldCatalog)).Returns(3);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Shows each view model as the migration window does and presses one of its buttons.
        /// </summary>
        private sealed class PressingDialog : IMigrationDialog
        {
            public bool Migrate { get; init; }

            public Task<MigrationResult> ShowConfirmMigrationAsync(string oldFolderPath)
            {
                // ShowAsync is started before a button is pressed, as a window opens before it is
                // clicked, and the task it returned is what the migrator awaits for its answer.
                var viewModel = new ConfirmOnOpenMigrationViewModel("Catalog Update", oldFolderPath);
                var shown = viewModel.ShowAsync();
                (Migrate ? viewModel.MigrateCommand : viewModel.ExitCommand).Execute(null);
                return shown;
            }

            /// <summary>
            /// Hands back the migration task itself, so the migrator waits for the real copy and
            /// any exception from it reaches the migrator.
            /// </summary>
            public Task ShowProgressAsync(Task migrateTask) => migrateTask;

            public Task ShowMigrationSuccessAsync(string catalogFilePath) => Task.CompletedTask;

            public Task<MigrationResult> ShowMigrationFailedAsync()
            {
                // Pressing Finish on the failed dialog is what turns a failure into a Cancelled
                // result in the third test.
                var viewModel = new FailedMigrationOpenCatalogViewModel(null, "Catalog Update", "Cancel");
                var shown = viewModel.ShowAsync();
                viewModel.FinishCommand.Execute(null);
                return shown;
            }
        }

        [Fact]
        public async Task Confirming_CopiesTheOldCatalogBesideIt()
        {
            var result = await _migrator.MigrateCatalogAsync(new PressingDialog { Migrate = true }, _oldCatalog);

            // The expected copy is a sibling folder named after the old one with "-4" appended,
            // keeping the catalogue file name: ".../My Catalog-4/My Catalog.luminar".
            var newCatalog = Path.Combine(_oldFolder + "-4", "My Catalog.luminar");
            Assert.Equal(MigrationStatus.Success, result.Status);
            Assert.Equal(newCatalog, result.NewCatalogPath);
            Assert.True(File.Exists(Path.Combine(_oldFolder + "-4", "Images", "1.jpg")));
            // The version is written to the new catalogue, which leaves the old one alone.
            _dbManager.Verify(x => x.SetDBMajorVersion(newCatalog));
        }

        [Fact]
        public async Task Cancelling_CopiesNothing()
        {
            // Migrate defaults to false, so the dialog presses Exit.
            var result = await _migrator.MigrateCatalogAsync(new PressingDialog(), _oldCatalog);

            Assert.Equal(MigrationStatus.Cancelled, result.Status);
            Assert.False(Directory.Exists(_oldFolder + "-4"));
        }

        [Fact]
        public async Task AFailedMigration_EndsInTheFailedDialog_AndFinishingItCancels()
        {
            // The migration is confirmed, but the version read now throws, so the run goes through
            // ShowMigrationFailedAsync rather than the success dialog.
            _dbManager.Setup(x => x.GetDBMajorVersion(_oldCatalog)).Throws(new IOException("locked"));

            var result = await _migrator.MigrateCatalogAsync(new PressingDialog { Migrate = true }, _oldCatalog);

            Assert.Equal(MigrationStatus.Cancelled, result.Status);
            Assert.Null(result.NewCatalogPath);
        }
    }
}
