/*
 * Drives ColorSelectionModel with a mocked brush manager, storage and composer, and passes null
 * for the constructor arguments these paths do not use. The first test shows that beginning
 * masking twice reaches the brush manager and the composer only once, and that the first range
 * setting is kept rather than passed on. The second test sends picked points through a mocked
 * composer into a real engine composer opened on a two-pixel PNG, so the colour comes from real
 * image data. Results are collected from the model's events into lists and compared as a whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.ColorSelection.Models;
using Common.Core.Controllers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Managers;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using MiplWrapper;
using Moq;
using Prism.Events;
using StbImageWriteSharp;
using Unity;
using Xunit;

namespace Tests.CommonColorSelection
{
    /// <summary>
    /// The colour selection's masking session. Picks, range changes and resets also tell the UI
    /// controller, whose signatures carry WPF types, so those are followed through the code instead.
    /// </summary>
    public class ColorSelectionModelTests
    {
        [Fact]
        public void BeginMasking_StartsTheBrushAndOneStroke_TheFirstRangeIsOnlyKept()
        {
            var composer = new Mock<IImageComposer>();
            var brushManager = new Mock<IBrushManager>();
            var storage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            var model = new ColorSelectionModel(null, brushManager.Object, null, storage, Mock.Of<IEventAggregator>(),
                Mock.Of<IBrushHistoryManager>(), new ColorMaskHistoryManager(), null);
            var resetEnabled = new List<bool>();
            model.ResetEnabledChanged += resetEnabled.Add;

            // Masking is begun twice, yet the brush begins and the stroke starts once. Neither
            // range call of 35 reaches the composer, and reset becomes enabled only once.
            model.BeginMasking();
            model.BeginMasking();
            model.SetColorSelectionRange(35, false);
            model.SetColorSelectionRange(35, false);

            brushManager.Verify(m => m.BeginBrush(), Times.Once);
            composer.Verify(c => c.StartStroke(), Times.Once);
            composer.Verify(c => c.SetColorSelectionRange(It.IsAny<float>(), It.IsAny<bool>()), Times.Never);
            Assert.Equal(new[] { true }, resetEnabled);
        }

        /// <summary>
        /// A point picked on an image the start's container opens (the engine stand-in; the image
        /// composer's calls given as it passes them on): the pixel's colour is the selection's.
        /// </summary>
        [Fact]
        public void APickedPoint_SelectsThePixelsColourInTheComposer_AndAPointOffTheImageNone()
        {
            var root = Directory.CreateTempSubdirectory("colour-pick").FullName;
            try
            {
                var image = Path.Combine(root, "two.png");
                using (var stream = File.Create(image))
                {
                    // A 2 by 1 RGB image at three bytes per pixel, so the array holds exactly two
                    // pixels.
                    new ImageWriter().WritePng(new byte[] { 255, 0, 0, 0, 51, 255 }, 2, 1, ColorComponents.RedGreenBlue, stream);
                }
                // The engine composer comes from the container that RegisterMipl fills. The mock
                // composer reports the engine's single layer as current and forwards
                // GetColorForPickedPoint and SetColorSelectionColor to it.
                var engine = (MiplComposer)new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                    .CreateComposer(image, root, new StateSettings(root, ""), "", Array.Empty<string>(), false, "guid");
                var composer = new Mock<IImageComposer>();
                composer.SetupGet(c => c.CurrentLayer).Returns(new LayerModel(Assert.Single(engine.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>()));
                composer.Setup(c => c.GetColorForPickedPoint(It.IsAny<string>(), It.IsAny<IntPoint>())).Returns<string, IntPoint>(engine.GetColorForPickedPoint);
                composer.Setup(c => c.SetColorSelectionColor(It.IsAny<PixelRGBFloat>(), It.IsAny<bool>())).Callback<PixelRGBFloat, bool>(engine.SetColorSelectionColor);
                var model = new ColorSelectionModel(null, Mock.Of<IBrushManager>(), new UIController(), Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object),
                    Mock.Of<IEventAggregator>(), Mock.Of<IBrushHistoryManager>(), new ColorMaskHistoryManager(), null);
                var picked = new List<PixelRGBFloat>();
                model.ColorSelectionChanged += pixel => picked.Add(pixel.Color);

                // x = 1 is the image's second pixel and raises one event. x = 2 is past the
                // two-pixel width and raises none, so the list holds a single colour.
                model.SetColorSelectionPoint(new IntPoint(1, 0));
                model.SetColorSelectionPoint(new IntPoint(2, 0));

                var blue = new PixelRGBFloat(0, 0.2f, 1);
                Assert.Equal(new[] { blue }, picked);
                // The engine holds the same colour, which shows that the model passes the picked
                // colour on through SetColorSelectionColor.
                Assert.Equal(blue, engine.ColorSelectionColor);
            }
            finally
            {
                // The folder is deleted in finally, so it is removed even when an assertion fails.
                Directory.Delete(root, true);
            }
        }
    }
}
