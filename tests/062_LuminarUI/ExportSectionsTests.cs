/*
 * Drives the export dialog's format and resize sections as the dialog does. Settings are chosen
 * first, ApplyTo then writes them into an ExportParameters, and RestoreFrom loads saved parameters
 * back. Each resize section is built for a 4000 × 3000 image.
 */
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;
using Luminar.UI.ViewModels.Dialogs.Export.ExportModules;
using Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The export dialog's format and resize sections, which write the parameters an export is made with.
    /// </summary>
    public class ExportSectionsTests
    {
        [Fact]
        public void FormatAndLongEdgeResize_AreWrittenIntoTheExportParameters()
        {
            var format = new FormatSectionViewModel(FileFormats.Jpeg);
            // The section gets the image's 4000 × 3000 size, and a long-edge resize derives the
            // other side from it.
            var resize = new ResizeSectionViewModel(new ExportParameters(), 4000, 3000, false);
            format.SelectedFormat = FileFormats.Png;
            ((PngFormatViewModel)format.CurrentSettings).SaveTransparency = true;
            resize.SelectedType = ResizeTypes.LongEdge;
            ((LongEdgeResizeViewModel)resize.CurrentSettings).EdgeSize = 2000;

            // Directory and name are set first, so the file path can be built from them with the
            // png extension.
            var parameters = new ExportParameters { ExportFileDirectoryPath = "out", ExportFileName = "photo" };
            format.ApplyTo(parameters);
            resize.ApplyTo(parameters);

            Assert.Equal(FileFormats.PNG, parameters.FileFormat);
            Assert.True(parameters.IsSaveTransparency);
            Assert.EndsWith("photo.png", parameters.ExportFilePath);
            Assert.Equal(ResizeTypes.LongEdge, parameters.ResizeType);
            // A long edge of 2000 on 4000 × 3000 is a scale of 0.5, which gives 2000 × 1500, and
            // the edge itself is kept as 2000.
            Assert.Equal((2000, 1500, 2000), (parameters.Width, parameters.Height, parameters.ResizeEdge));
        }

        [Fact]
        public void SavedParameters_AreRestoredIntoTheSections()
        {
            var saved = new ExportParameters
            {
                FileFormat = FileFormats.Tiff,
                CompressionType = CompressionTypes.LZV,
                ResizeType = ResizeTypes.ShortEdge,
                ResizeEdge = 1000
            };
            var format = new FormatSectionViewModel(FileFormats.Jpeg);
            var resize = new ResizeSectionViewModel(saved, 4000, 3000, false);

            // Restoring is still called, although the resize section was built from the same saved
            // parameters.
            format.RestoreFrom(saved);
            resize.RestoreFrom(saved);
            var parameters = new ExportParameters();
            format.ApplyTo(parameters);
            resize.ApplyTo(parameters);

            Assert.Equal(CompressionTypes.LZV, ((TiffFormatViewModel)format.CurrentSettings).SelectedCompressionType);
            Assert.Equal((FileFormats.TIFF, CompressionTypes.LZV), (parameters.FileFormat, parameters.CompressionType));
            // A short edge of 1000 on 4000 × 3000 gives a height of 1000 and a width of 4000 ×
            // 1000 / 3000 = 1333.3, written as the whole 1333.
            Assert.Equal((1333, 1000), (parameters.Width, parameters.Height));
        }

        [Fact]
        public void OriginalSize_WritesTheCurrentImageSizeItShows()
        {
            var resize = new ResizeSectionViewModel(new ExportParameters { ResizeType = ResizeTypes.Original }, 4000, 3000, false);
            // The later size replaces the 4000 × 3000 given to the constructor, and both the shown
            // settings and the written parameters take it.
            resize.UpdateCurrentImageSize(3000, 2000);

            var parameters = new ExportParameters();
            resize.ApplyTo(parameters);

            var settings = (OriginalSizeViewModel)resize.CurrentSettings;
            Assert.Equal((3000, 2000), (settings.Width, settings.Height));
            Assert.Equal((3000, 2000), (parameters.Width, parameters.Height));
        }
    }
}
