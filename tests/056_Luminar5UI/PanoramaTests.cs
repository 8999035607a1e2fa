/*
 * Checks how the panorama model validates selected catalogue images and plugin file paths, then
 * runs a real two-photo stitch through the engine's composer factory. The stitch test waits on
 * each event with a TaskCompletionSource. PanoramaLoaded gives the canvas rectangle. SetContext
 * with that canvas leads to an UnderlayDataChanged render. GeneratePanorama raises ExportRequested
 * with the stitched image, which a plugin-mode model passes on through PanoramaResult. A separate
 * test turns and mirrors the crop model's angle. Each test instance writes its PNGs to its own
 * temporary folder, which Dispose deletes with its contents.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Models;
using MiplWrapper;
using Moq;
using Tests.LuminarDAMCore;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The panorama's checks of the photos it is given, and a panorama of two photos stitched by the
    /// engine, rendered for its projection step and handed on by the panorama model.
    /// </summary>
    public class PanoramaTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds one class instance per test, so every test gets a fresh folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("panorama-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Every dependency except the plugin helper is null; the helper reports isPluginMode
        /// through IsPluginMode.
        /// </summary>
        private static PanoramaModel CreateModel(bool isPluginMode) =>
            new PanoramaModel(null, null, null, null, null, null, null, null, null, null, null, null,
                              Mock.Of<IPluginHelper>(x => x.IsPluginMode == isPluginMode));

        /// <summary>
        /// Writes a width-by-height PNG into _root with CatalogueFixture.WritePng and returns its
        /// full path, so the file really exists for the path checks and for the engine.
        /// </summary>
        private string Photo(string name, int width, int height)
        {
            var path = Path.Combine(_root, name);
            CatalogueFixture.WritePng(path, width, height);
            return path;
        }

        [Fact]
        public void TooFewPhotos_AreRefusedWithTheirMessage()
        {
            var model = CreateModel(false);
            // GetIsImageExist is true for both items, so only the number of items and IsVideo
            // decide the outcome.
            var photo = Mock.Of<IDAMImageModel>(x => x.GetIsImageExist() == true);
            var video = Mock.Of<IDAMImageModel>(x => x.GetIsImageExist() == true && x.IsVideo == true);
            var paths = new List<string> { Photo("left.png", 64, 64), Photo("right.png", 64, 64) };

            Assert.Equal("Select at least 2 images to create a panorama.", model.GetPathesError(new List<IDAMImageModel> { photo }, 100));
            // A single video is not refused with the count message, unlike a single photo: the
            // result is an empty string.
            Assert.Equal(string.Empty, model.GetPathesError(new List<IDAMImageModel> { video }, 100));
            // The same photo object listed twice passes the check.
            Assert.Equal(string.Empty, model.GetPathesError(new List<IDAMImageModel> { photo, photo }, 100));
            Assert.Equal("Select at least 2 images to create a panorama.", model.GetPathsErrorInPlugin(paths.Take(1).ToList(), 100));
            Assert.Equal(string.Empty, model.GetPathsErrorInPlugin(paths, 100));
            // The second argument is an upper limit that is written into the message: two paths
            // with a limit of 1 are refused.
            Assert.Equal("No more than 1 images can be used at a time.", model.GetPathsErrorInPlugin(paths, 1));
            // Deleting right.png after the list is built makes the check name the missing file by
            // its file name, not by its full path.
            File.Delete(paths[1]);
            Assert.Equal("The file right.png is missing or was moved.", model.GetPathsErrorInPlugin(paths, 100));
        }

        [Fact]
        public async Task TwoPhotos_AreStitchedSideBySide_RenderedForTheProjection_AndHandedToThePlugin()
        {
            // The photos have different sizes, 64x64 and 96x32; using disposes the panorama when
            // the test ends.
            using var panorama = new MiplComposerFactory().CreatePanorama(new[] { Photo("left.png", 64, 64), Photo("right.png", 96, 32) }, null, null);
            // TrySetResult keeps the first rectangle and ignores any later raise of the event.
            var loaded = new TaskCompletionSource<IntRect>();
            panorama.PanoramaLoaded += (_, rect) => loaded.TrySetResult(rect);
            var underlay = new TaskCompletionSource<(ICommonImageInfo Image, IntRect Rect)>();
            panorama.UnderlayDataChanged += (image, rect) => underlay.TrySetResult((image, rect));
            // WaitAsync fails the test after five seconds if PanoramaLoaded never fires, instead
            // of hanging.
            var canvas = await loaded.Task.WaitAsync(System.TimeSpan.FromSeconds(5));

            // The projection step waits for the first render of the context that the composer
            // storage sets once the canvas is known (PanoramaComposer.RaiseUpdateComposer).
            panorama.SetContext(new ImageContext(new IntSize(64, 16), canvas));
            var rendered = await underlay.Task.WaitAsync(System.TimeSpan.FromSeconds(5));
            // The render has the 64x16 size of the context, while its rectangle spans the whole
            // canvas: 32 for the scaled left photo plus 96 for the right one gives 128 in width,
            // with a height of 32.
            Assert.Equal((new IntRect(0, 0, 128, 32), new IntSize(64, 16)), (rendered.Rect, rendered.Image.Size));

            IExportImageInfo stitched = null;
            panorama.ExportRequested += image => stitched = image;
            // stitched is read straight after this call, so ExportRequested must have been raised
            // before GeneratePanorama returns.
            panorama.GeneratePanorama(null, default, null);
            var model = CreateModel(true);
            IExportImageInfo handedOn = null;
            model.PanoramaResult += image => handedOn = image;

            // In plugin mode, Make passes the very same instance to PanoramaResult and leaves
            // IsResultExists false.
            model.Make(stitched);

            Assert.Same(stitched, handedOn);
            Assert.Equal(WrapRenderResultStatusEnum.Success, handedOn.GetRenderResultStatus());
            // The lower photo's height: the left one is scaled to 32 by 32 beside the right one.
            Assert.Equal(new IntSize(128, 32), handedOn.GetExportedImage().Size);
            Assert.False(model.IsResultExists);
        }

        [Fact]
        public void CropQuarterTurns_AddUpWithinOneTurn_AndMirrorsTurnTheAngleBack()
        {
            var model = new Luminar5.UI.Models.Modes.Panorama.PanoramaCropModel(new Prism.Events.EventAggregator(), null, null);

            // Turns add up: 90 followed by 270 makes 360, which wraps to 0 and gives Regular
            // orientation again.
            model.SetRotateAngle(90);
            Assert.Equal(ImageOrientationEnum.Rotate90, model.GetImageOrientation());
            Assert.True(model.IsOrientationChanged());
            model.SetRotateAngle(270);
            Assert.Equal(0, model.GetRotateAngle());
            Assert.Equal(ImageOrientationEnum.Regular, model.GetImageOrientation());
            // The fine angle 7.5 is negated for the mirrored Transpose orientation and returned
            // unchanged for the plain Rotate270 turn.
            Assert.Equal(-7.5, model.GetFlipRotateAngle(7.5, ImageOrientationEnum.Transpose));
            Assert.Equal(7.5, model.GetFlipRotateAngle(7.5, ImageOrientationEnum.Rotate270));
        }
    }
}
