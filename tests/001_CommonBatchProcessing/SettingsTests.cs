/*
 * Covers saving, listing, reading and deleting named batch settings in a temporary folder, along
 * with the last-used settings and creation of the export directory. SettingsModel writes files to
 * the folder, and a SettingsViewModel built later over the same folder lists what was written, so
 * the order in which objects are built matters. Before any view model is made, the constructor
 * puts a presets storage that returns no groups into the shared IOContainer. The class is in the
 * IOContainer collection, so xUnit does not run it in parallel with other tests that replace that
 * container.
 */
using System;
using System.IO;
using System.Linq;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Models;
using Common.BatchProcessing.ViewModels;
using Common.Core.Interfaces;
using Common.Core.DataModels;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Moq;
using Unity;
using Xunit;

namespace Tests.CommonBatchProcessing
{
    [Collection("IOContainer")]
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a new folder, and Dispose deletes it with its contents, so saved
        /// files never carry over between tests.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("batch-settings").FullName;

        public SettingsTests()
        {
            var presets = new Mock<IPresetsStorage>();
            presets.Setup(x => x.GetGroups()).Returns(Array.Empty<GroupPreset>());
            IOContainer.Instance = new UnityContainer().RegisterInstance(presets.Object);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private static BatchData Data(string exportDirectory) => new BatchData
        {
            Files = { "/photos/a.jpg" },
            Settings = { NamingSettings = { ExportDirectory = exportDirectory } }
        };

        [Fact]
        public void SavedSettings_AreListedByTheSettingsPage_AndReadBack()
        {
            var data = Data("/out");
            var page = new SettingsViewModel(data, _folder);
            page.ResizeViewModel.SelectedResizeType = ResizeTypes.LongEdge;
            page.ResizeViewModel.Width = 1500;
            // The save goes through a separate SettingsModel over the same data, while width 1500
            // is still the value chosen on the page.
            Assert.True(new SettingsModel(data, _folder).SaveSettings("Blog"));

            // Applying the web settings sets the page's width to 2048. The saved file keeps 1500,
            // as the read-back below shows.
            page.ApplyWebSettingsCommand.Execute();
            Assert.Equal(2048, page.ResizeViewModel.Width);
            Assert.True(page.IsWebSettingsSelected);

            var again = new SettingsViewModel(Data("/out"), _folder);
            // Only one entry is listed, the file saved as Blog. Reading it by its listed name
            // restores width 1500.
            var saved = Assert.Single(again.Settings);
            Assert.True(saved.Exist);
            var model = new SettingsModel(Data("/out"), _folder);
            Assert.True(model.ReadSettings(saved.Name, false));
            Assert.Equal(1500, model.Data.Settings.ResizeSettings.Width);
        }

        [Fact]
        public void DeletedSettings_CannotBeRead_AndLeaveTheData()
        {
            var model = new SettingsModel(Data("/out"), _folder);
            Assert.True(model.SaveSettings("Gone"));
            model.DeleteSettings("Gone");
            var before = model.Data.Settings;

            // Reading a deleted name returns false and leaves Data.Settings as the same instance
            // it was before the read.
            Assert.False(model.ReadSettings("Gone", false));
            Assert.Same(before, model.Data.Settings);
            Assert.Empty(model.GetSettingsFiles());
        }

        [Fact]
        public void LastUsedSettings_ReplaceTheDefaults_OnlyOnceSaved()
        {
            // Before anything is saved, no last-used settings are available. After
            // SaveLastUsedSettings, a view model over other data starts with those settings
            // selected, showing TIFF with compression visible.
            Assert.False(new SettingsModel(Data("/out"), _folder).IsLastUsedAvaliable);

            var data = Data("/out");
            data.Settings.ExportSettings.FileFormat = FileFormats.TIFF;
            var model = new SettingsModel(data, _folder);
            model.SaveLastUsedSettings();

            var next = new SettingsViewModel(Data("/other"), _folder);
            Assert.True(next.IsLastUsedSettingsSelected);
            Assert.Equal(FileFormats.TIFF, next.ExportViewModel.SelectedFormat);
            Assert.True(next.ExportViewModel.IsCompressionVisible);
        }

        [Fact]
        public void ExportDirectory_IsCreated_OrClearedWhenItCannotBe()
        {
            var target = Path.Combine(_folder, "out", "web");
            var model = new SettingsModel(Data(target), _folder);
            // A nested path that does not exist is created. A path under an ordinary file cannot
            // be created, and the export directory is then set to an empty string; no exception
            // reaches the test.
            model.CheckAndCreateDirectory();
            Assert.True(Directory.Exists(target));

            var blocker = Path.Combine(_folder, "file");
            File.WriteAllText(blocker, string.Empty);
            model.Data.Settings.NamingSettings.ExportDirectory = Path.Combine(blocker, "sub");
            model.CheckAndCreateDirectory();
            Assert.Equal(string.Empty, model.Data.Settings.NamingSettings.ExportDirectory);
        }
    }
}
