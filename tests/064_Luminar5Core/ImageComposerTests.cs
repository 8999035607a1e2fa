using System;
using System.IO;
using System.Linq;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using Common.Core.Managers;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Moq;
using StbImageWriteSharp;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// An image opened by the composer that the start's container makes (RegisterMipl, over the
    /// stand-in engine), its layer as the image composer wraps it: a tool's value set and kept, and
    /// the edit collection stored, reset and brought back. The image composer itself subscribes
    /// to WPF events when it is made, so it is followed through the code instead.
    /// </summary>
    public class ImageComposerTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("composer-tests").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AnOpenedImageKeepsAToolValueInItsLayerAndAStoredEditCollectionComesBack()
        {
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 5, 4);
            var factory = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>();
            var composer = factory.CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");

            var layer = new LayerModel(Assert.Single(composer.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());
            Assert.True(layer.IsBaseLayer);
            Assert.Equal(new IntSize(5, 4), layer.GetSize());
            Assert.False(layer.IsDiscardedEdits());

            layer.CreateEdit(new ToolDescription(new[] { "Exposure" }, "Light"));
            layer.SetEffectParameter("Exposure", "Amount", 0.5f, null);
            float Amount() => layer.GetParametersForCurrentEdit()["Exposure"].Single(p => p.GetName() == "Amount").GetValue();
            Assert.Equal(0.5f, Amount());
            Assert.False(Assert.Single(layer.GetEdits()).IsReseted);

            var stored = layer.StoreEditCollection();
            layer.ResetEditCollection();
            Assert.Empty(layer.GetEdits());
            layer.RestoreEditCollection(stored);
            Assert.Equal(0.5f, Amount());
        }

        [Fact]
        public void AnOpenedImage_GivesTheHistogramManagerTheCountsOfItsPixels_AsTheCropCutsThem()
        {
            var image = Path.Combine(_root, "two.png");
            using (var stream = File.Create(image))
            {
                new ImageWriter().WritePng(new byte[] { 255, 0, 0, 128, 128, 128 }, 2, 1, ColorComponents.RedGreenBlue, stream);
            }
            var factory = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>();
            var composer = factory.CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            var storage = new Mock<IImageComposerStorage>();
            var manager = new HistogramManager(storage.Object);

            // As the composer storage hands on the histogram that the composer kept before anyone listened.
            var histogram = composer.InitialHistogram;
            storage.Raise(x => x.HistogramChanged += null, histogram);
            Assert.NotNull(manager.HistogramGenerator);
            Assert.Equal((1, 1, 1, 1), (histogram.Red[255], histogram.Red[128], histogram.Green[0], histogram.Blue[128]));
            Assert.Equal((1, 1), (histogram.Luminance[76], histogram.Luminance[128]));

            composer.HistogramChanged += x => histogram = x;
            composer.SetCropDescription(new CropAdjustment { CropSize = new IntSize(1, 1) });
            composer.DumpState();
            Assert.Equal((1, 0), (histogram.Red[255], histogram.Red[128]));
            storage.Raise(x => x.ComposerCleaning += null, (IImageComposer)null);
            Assert.Null(manager.HistogramGenerator);
        }
    }
}
