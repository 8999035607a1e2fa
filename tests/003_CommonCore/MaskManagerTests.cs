/*
 * Checks that MaskManager, resolved from a Unity container, sends mask actions to the current
 * image composer held by the composer storage. The first test uses only mocks. With no composer,
 * the actions are refused and ignored. Once there is a composer whose current layer's edit has a
 * mask, invert and show-mask reach it. The second test builds an engine composer over a small PNG
 * and wraps it in a mocked composer that tracks drawing state. It runs a luminosity brush visit
 * through navigation, and then the Layers tool fills the layer's mask.
 */
using System;
using System.IO;
using Common.Core.Controllers;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using Luminar5.UI.Models.Modes;
using MiplWrapper;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The mask actions as the injection model registers them: the container builds the manager over
    /// the open image, whose current edit's mask the actions go to, or in the Layers tool the layer's
    /// own mask (over the engine stand-in; the image composer, which subscribes to WPF events when it
    /// is made, given as it passes the calls on).
    /// </summary>
    public class MaskManagerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a temporary folder for the image and the engine's state, and
        /// Dispose deletes it with its contents.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("mask-manager").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void ContainerBuildsTheManagerAndActionsReachTheOpenImage()
        {
            var composer = new Mock<IImageComposer>();
            var storage = new Mock<IImageComposerStorage>();
            var manager = new UnityContainer()
                .RegisterInstance(storage.Object)
                .RegisterSingleton<IMaskManager, MaskManager>()
                .Resolve<IMaskManager>();

            // Without a current composer the manager reports that it cannot act, and InvertMask
            // must return without throwing.
            Assert.False(manager.CanExecuteMaskActions());
            manager.InvertMask();

            storage.Setup(s => s.CurrentImageComposer).Returns(composer.Object);
            composer.Setup(c => c.CurrentLayer).Returns(Mock.Of<ILayerModel>(l => l.GetCurrentEditHasMask()));
            manager.InvertMask();
            manager.SetShowMask(true);

            Assert.True(manager.CanExecuteMaskActions());
            composer.Verify(c => c.InvertMask(), Times.Once);
            composer.Verify(c => c.SetShowMask(true), Times.Once);
        }

        [Fact]
        public void InTheLayersTool_AFillGoesToTheLayersOwnMask_AlsoAfterALuminosityVisitLeftForMasking_RaisesMaskChanged()
        {
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 8, 6);
            // The registered factory creates a composer for the image, with its state kept in the
            // temporary folder. The cast gives access to Layers and to the drawing calls the mock
            // forwards to.
            var engine = (MiplComposer)new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            var layer = new LayerModel(Assert.Single(engine.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());
            var drawing = false;
            var composer = new Mock<IImageComposer>();
            composer.SetupGet(c => c.CurrentLayer).Returns(layer);
            // Drawing state lives in a local flag. The begin and finish callbacks set and clear it
            // before passing the call on to the engine, so IsDrawingActive follows what the engine
            // was asked to do.
            composer.SetupGet(c => c.IsDrawingActive).Returns(() => drawing);
            composer.Setup(c => c.BeginDrawingForLayer(It.IsAny<string>())).Callback<string>(id => { drawing = true; engine.BeginDrawingForLayer(id); });
            composer.Setup(c => c.BeginDrawingForEdit(It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string>((editId, layerId) => { drawing = true; engine.BeginDrawingForEdit(editId, layerId); });
            composer.Setup(c => c.FinishDrawing()).Callback(() => { drawing = false; engine.FinishDrawing(); });
            composer.Setup(c => c.FillMask()).Returns(engine.FillMask);
            var storage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            var tools = new Mock<ICurrentInstrumentStorage>();
            var manager = new UnityContainer()
                .RegisterInstance(storage)
                .RegisterInstance(tools.Object)
                .RegisterSingleton<IUIController, UIController>()
                .RegisterSingleton<IMaskManager, MaskManager>()
                .Resolve<IMaskManager>();
            var tool = new LayerInstrumentModel(manager, Mock.Of<INavigationManager>(), null, null, null);
            layer.CreateEdit(new ToolDescription(new[] { "Exposure" }, "Light"));
            var maskChanges = 0;
            Action onMaskChanged = () => maskChanges++;
            // Subscribing on the publisher thread, with no synchronization context, runs the
            // handler inside the publishing call, so the count can be checked right after the
            // fill. The false flag holds the subscriber weakly, which is why the handler is kept
            // in a local variable.
            var maskChanged = EventContainer.EventInstance.EventAggregator.GetEvent<MaskChanged>();
            maskChanged.SynchronizationContext = null;
            maskChanged.Subscribe(onMaskChanged, ThreadOption.PublisherThread, false);
            // NavigationManager.Instance is shared across tests, so the current module is saved
            // here and restored in finally.
            var module = NavigationManager.Instance.GetCurrentModule();
            try
            {
                // A tool's luminosity tab enters Masking first, its visit draws into the tool's edit,
                // and Back leaves the mode for Masking (the view left hears it); then the tool closes.
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Masking);
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.LuminosityMask);
                var brush = new BaseBrushManager(storage, tools.Object);
                // The brush visit begins while the luminosity mode is current. It is finished with
                // whatever module leaving brush mode returns to, before the tool is made current.
                brush.BeginBrush();
                NavigationManager.Instance.ExitBrushModeAsync();
                brush.FinishBrush(NavigationManager.Instance.GetCurrentModule());
            }
            finally
            {
                NavigationManager.Instance.NavigateToModule(module);
            }
            // The Layers tool becomes current only now, after the brush visit, so the fill runs as
            // a Layers-tool action.
            tools.SetupGet(t => t.CurrentInstrument).Returns(tool);

            tool.FillLayerMask();

            var engineLayer = Assert.IsType<MiplLayer>(Assert.Single(engine.Layers));
            // The engine layer's own mask records exactly one fill and the edit's mask stays
            // empty. MaskChanged fires once, and the layer info then reports a mask.
            Assert.Equal(MiplMaskChange.Fill, Assert.Single(engineLayer.Mask.Operations));
            Assert.True(engineLayer.FindEdit(layer.GetCurrentEdit().Id).Mask.IsEmpty);
            Assert.Equal(1, maskChanges);
            Assert.True(Assert.Single(engine.GetLayersInfo()).HasMask);
        }
    }
}
