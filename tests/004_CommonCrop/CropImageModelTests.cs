/*
 * Runs two CropImageModel instances side by side: one acts as the crop view, with delegates that
 * report its initial and current crop, and the other as the panel, reading and writing the image
 * crop through a Moq composer. The first test links the two only through the shared aggregator's
 * crop events: a crop that differs from the opened one marks the panel changed, and the panel's
 * reset goes back through the view's ResetCrop. The second test gives a real composer, built by a
 * Unity container over a PNG written to a temporary directory, and checks that CropImage stores
 * the crop there and that Undo on ImageOperations restores the full image.
 * Collection("IOContainer") keeps these tests from running in parallel with others in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Controllers;
using Common.Core.DataModels;
using Common.Core.Managers.Layers;
using Common.Core.Models.History;
using Common.Crop.Models;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Logics;
using Luminar5.Core.Extensions;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;
using CropAdjustment = Common.Core.DataModels.CropAdjustment;
using ImageCropAdjustment = Common.ImageProcessing.Primitives.CropAdjustment;

namespace Tests.CommonCrop
{
    /// <summary>
    /// The crop tool's panel and the crop view each hold a crop model: the panel learns through the
    /// aggregator whether the view's crop differs from the one it opened with, and its reset goes
    /// back to the view and takes the image's own crop off.
    /// </summary>
    [Collection("IOContainer")]
    public class CropImageModelTests
    {
        [Fact]
        public void TheCropToolIsChanged_WhileTheCropDiffers_AndItsResetTakesTheCropOff()
        {
            var aggregator = EventContainer.EventInstance.EventAggregator;
            // Clearing the context makes these three events reach their handlers synchronously on
            // the test thread.
            aggregator.GetEvent<CropModifiedEvent>().SynchronizationContext = null;
            aggregator.GetEvent<CropResetEvent>().SynchronizationContext = null;
            aggregator.GetEvent<CropControlLoadedEvent>().SynchronizationContext = null;
            // The opened crop covers the whole 400x300 image that the composer reports.
            var opened = new CropAdjustment { CropSize = new Size(400, 300) };
            var actual = opened;
            var view = NewModel();
            view.GetInitialCropAdjustment = () => opened;
            view.GetActualCropAdjustment = () => actual;
            // Restoring actual and reporting width 400 makes the view publish that its crop no
            // longer differs.
            view.ResetCrop = () => { actual = opened; view.CropWidthChanged(400); };
            // A 200x300 crop starting at x 100, so the image is already cropped;
            // SetCropDescription replaces it, and the lambda in Returns reads the current value on
            // every call, so what the reset stores is read back.
            ICropAdjustment imageCrop = new ImageCropAdjustment { CropSize = new IntSize(200, 300), CropLocation = new IntPoint(100, 0) };
            var composer = new Mock<IImageComposer>();
            composer.Setup(c => c.GetImageSize()).Returns(new IntSize(400, 300));
            composer.Setup(c => c.GetFinalCropDescription()).Returns(() => imageCrop);
            composer.Setup(c => c.SetCropDescription(It.IsAny<ICropAdjustment>())).Callback<ICropAdjustment>(crop => imageCrop = crop);
            var panel = NewModel();
            panel.ImageComposerStorage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            var modified = new List<bool>();
            panel.ModifiedChanged += modified.Add;

            // The view reports its crop control loaded before any change and unloaded at the end.
            view.CropControlLoadedChanged(true);
            actual = new CropAdjustment { CropSize = new Size(200, 300) };
            // The current width of 200 against the opened 400 makes the crops differ.
            view.CropWidthChanged(200);
            Assert.True(panel.IsCropChanged());

            panel.Reset();

            // One notification for the change to 200 wide and one for the reset back to 400.
            Assert.Equal(new[] { true, false }, modified);
            Assert.False(panel.IsCropChanged());
            view.CropControlLoadedChanged(false);
        }

        /// <summary>
        /// This version hands the crop view no document: the crop made on it is set on the
        /// composer's image (here the stand-in engine's, through the composer's crop members), as a
        /// step of the image's history that undo (Ctrl+Z) takes back.
        /// </summary>
        [Fact]
        public async Task WithoutADocument_TheCropMadeBecomesTheComposersCrop_AsAStepUndoTakesBack()
        {
            var root = Directory.CreateTempSubdirectory("crop-tests").FullName;
            var image = Path.Combine(root, "photo.png");
            // A 40x30 image, matching the size the mock reports.
            CatalogueFixture.WritePng(image, 40, 30);
            var engine = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, root, new StateSettings(root, ""), "", Array.Empty<string>(), false, "guid");
            var composer = new Mock<IImageComposer>();
            composer.Setup(c => c.GetImageSize()).Returns(new IntSize(40, 30));
            // Method groups forward every get and set to the engine, so the model reads back
            // whatever it last stored.
            composer.Setup(c => c.GetFinalCropDescription()).Returns(engine.GetCropDescription);
            composer.Setup(c => c.SetCropDescription(It.IsAny<ICropAdjustment>())).Callback<ICropAdjustment>(engine.SetCropDescription);
            var model = NewModel();
            model.ImageComposerStorage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            // Navigating with no document sends the crop to the composer's image rather than to a
            // document.
            model.NavigateTo(null);
            // The whole-image crop becomes the initial crop, so any other crop counts as changed.
            var whole = model.GetImageCrop();
            model.GetInitialCropAdjustment = () => new CropAdjustment { CropSize = whole.CropSize, CropCenter = whole.CropCenter };
            // A 20x10 crop spanning x 5..25 and y 5..15, which puts its centre at (15, 10), turned
            // by 3 degrees.
            model.GetActualCropAdjustment = () => new CropAdjustment
                { CropSize = new Size(20, 10), CropCenter = new Point(15, 10), CropLocation = new Point(5, 5), CropAngle = 3 };

            await model.CropImage();

            var crop = engine.GetCropDescription();
            // Each requested value arrives in the engine as the matching integer size, point or
            // angle.
            Assert.Equal((new IntSize(20, 10), new IntPoint(15, 10), new IntPoint(5, 5), 3d), (crop.CropSize, crop.CropCenter, crop.CropLocation, crop.CropAngle));
            Assert.True(model.IsCropChanged());

            // Undo takes back the crop step, leaving the full 40x30 image and no rotation.
            await model.ImageOperations.Undo();
            Assert.Equal((new IntSize(40, 30), 0d), (engine.GetCropDescription().CropSize, engine.GetCropDescription().CropAngle));
            Assert.False(model.IsCropChanged());
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Each model gets its own UIController, a LayersManager built with null dependencies, and
        /// an ImageOperationManager on a fresh EventAggregator instead of the shared one.
        /// </summary>
        private static CropImageModel NewModel() => new CropImageModel(new UIController(), new LayersManager(null, null, null, null))
        {
            ImageOperations = new ImageOperationManager(new EventAggregator())
        };
    }
}
