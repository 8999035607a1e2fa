/*
 * Checks two parts of the export dialog: which option groups the visibility view model shows for
 * each file format, and how the dialog model hands parameters to the export manager it gets from
 * an information provider. Provider builds a mocked provider whose manager records each
 * ExportParameters it receives and then runs the completion action at once, so the model's awaited
 * exports finish without any real file work. The export tests read that record to see how many
 * exports reached the manager and with which format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.ExportDialog.Models;
using Common.ExportDialog.ViewModels;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Moq;
using Xunit;

namespace Tests.ExportDialog
{
    /// <summary>
    /// The export dialog's format options and its model's export through the document's export
    /// manager. The dialog's sizes need WPF's Size, so they are not run here.
    /// </summary>
    public class ExportDialogTests
    {
        /// <summary>
        /// exported is owned by the caller and grows by one for every export call that actually
        /// reaches the manager.
        /// </summary>
        private static Mock<IExportInformationProvider> Provider(string path, List<ExportParameters> exported)
        {
            var manager = new Mock<IExportManager>();
            manager.Setup(m => m.ExportImage(It.IsAny<ExportParameters>(), It.IsAny<Action>()))
                .Callback<ExportParameters, Action>((parameters, callback) => { exported.Add(parameters); callback(); });
            var provider = new Mock<IExportInformationProvider>();
            provider.SetupGet(p => p.OriginalImagePath).Returns(path);
            provider.Setup(p => p.GetExportManager()).Returns(manager.Object);
            return provider;
        }

        [Theory]
        [InlineData(FileFormats.PNG, true, false, true)]
        [InlineData(FileFormats.TIFF, false, true, true)]
        [InlineData(FileFormats.Gif, false, false, false)]
        public void SetFormat_ShowsTheFormatsOptions(FileFormats format, bool quality, bool tiff, bool resolution)
        {
            var visibility = new ParametersVisibilityViewModel();
            // Starting from JPEG makes each case switch the flags away from another format's state
            // instead of reading the defaults.
            visibility.SetFormat(FileFormats.JPEG);

            visibility.SetFormat(format);

            // Expected rows: PNG shows quality and resolution but no TIFF properties, TIFF shows
            // its properties and resolution, and GIF shows none of the three.
            Assert.Equal((quality, tiff, resolution), (visibility.IsQualityVisible, visibility.IsPropertiesForTiffFormatVisible, visibility.IsResolutionVisible));
        }

        [Fact]
        public async Task ExportImage_RunsTheExportManager_ButKeepsAFileTheUserWouldNotOverwrite()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            var exported = new List<ExportParameters>();
            var calls = new List<string>();
            var callback = new Mock<IExportCallback>();
            callback.Setup(c => c.OnExportStarted(It.IsAny<string>())).Callback<string>(path => calls.Add("started " + path));
            callback.Setup(c => c.OnExportFinished(It.IsAny<string>())).Callback<string>(path => calls.Add("finished " + path));
            // RequestOverwrite answering false acts as a user who declines to replace an existing
            // file.
            var model = new ExportDialogModel(callback.Object) { RequestOverwrite = () => false };
            var provider = Provider(Path.Combine(folder, "a.jpg"), exported).Object;
            var parameters = new ExportParameters { ExportFileDirectoryPath = folder, ExportFileName = "a" };

            await model.ExportImage(provider, parameters, true);
            // Creating the target file before the second call makes that export meet an existing
            // file, where the declined overwrite is expected to stop it.
            File.WriteAllText(parameters.ExportFilePath, "");
            await model.ExportImage(provider, parameters, false);

            // Only the first call reaches the manager, with the very same parameters object, and
            // IsPluginMode is expected true after that call passed true as its third argument.
            Assert.Same(parameters, Assert.Single(exported));
            Assert.True(parameters.IsPluginMode);
            // The callback hears exactly one start and one finish, both with the full export path,
            // so the declined second export reports neither.
            Assert.Equal(new[] { "started " + parameters.ExportFilePath, "finished " + parameters.ExportFilePath }, calls);
        }

        [Fact]
        public async Task ExportImagePlugin_WritesATiffBesideTheImageOrInTheTempFolder()
        {
            var exported = new List<ExportParameters>();
            var provider = Provider(Path.Combine("in", "photo.jpg"), exported).Object;
            var model = new ExportDialogModel(null);

            // The plugin export keeps the source name and switches the extension to .tif:
            // in/photo.jpg gives in/photo.tif, or photo.tif in the temp folder when the flag is
            // true.
            Assert.Equal(Path.Combine("in", "photo.tif"), await model.ExportImagePlugin(provider, false));
            Assert.Equal(Path.Combine(Path.GetTempPath(), "photo.tif"), await model.ExportImagePlugin(provider, true));
            // Every parameters object the manager received must ask for TIFF, whichever folder was
            // chosen.
            Assert.All(exported, parameters => Assert.Equal(FileFormats.TIFF, parameters.FileFormat));
        }
    }
}
