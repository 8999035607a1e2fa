/*
 * Binds the mask commands through MaskMediatorCommandManager to a MaskManager whose storage yields
 * a mocked image composer. The mock forwards its drawing and stroke calls to a real MiplComposer
 * opened on a small PNG, and keeps its own drawing flag so IsDrawingActive follows the begin and
 * finish calls. The test paints one stroke into a new edit through BaseBrushManager. It then
 * expects InvertMask to become executable and, once run, to add an invert after the stroke in that
 * edit's mask. The test sets the global IOContainer and navigation state, so it belongs to the
 * IOContainer collection and does not run alongside other tests in that collection.
 */
using System;
using System.IO;
using Common.Core.Managers;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.Core.Logics;
using Luminar.DAM.Core.Mediators.CommandManagers;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using MiplWrapper;
using Moq;
using Unity;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The mask commands (the masking panel's mask actions, the mask menu, the Invert key) as 035's
    /// mask command manager binds them, over the mask manager the injection model registers and an
    /// image the start's container opens (the engine stand-in; the image composer's calls given as it
    /// passes them on): the mask brush paints the tool's edit's mask, and Invert, on once the edit has
    /// a mask, inverts that mask.
    /// </summary>
    [Collection("IOContainer")]
    public class MaskMediatorCommandManagerTests : IDisposable
    {
        /// <summary>
        /// Holds the PNG and the composer's working files; Dispose deletes it.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("mask-commands").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void Invert_InvertsTheMaskTheBrushPaintedIntoTheToolsEdit()
        {
            // The mediator container is registered before the manager is built, so the
            // MaskCommands read here are the commands the manager binds.
            IOContainer.Instance = new UnityContainer().RegisterInstance<ICommonCommandMediatorContainer>(new LuminarCommandMediatorContainer(null));
            var masks = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().MaskCommands;
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 8, 6);
            // The factory comes from RegisterMipl; the cast to MiplComposer lets the test inspect
            // the layers and edits directly.
            var engine = (MiplComposer)new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            // The image has exactly one layer, and the edit to be masked is created on it.
            var layer = new LayerModel(Assert.Single(engine.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());
            var drawing = false;
            var composer = new Mock<IImageComposer>();
            composer.SetupGet(c => c.CurrentLayer).Returns(layer);
            // Returns takes a lambda so each read sees the current flag rather than its value at
            // setup.
            composer.SetupGet(c => c.IsDrawingActive).Returns(() => drawing);
            composer.Setup(c => c.BeginDrawingForEdit(It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string>((editId, layerId) => { drawing = true; engine.BeginDrawingForEdit(editId, layerId); });
            composer.Setup(c => c.FinishDrawing()).Callback(() => { drawing = false; engine.FinishDrawing(); });
            composer.Setup(c => c.StartStroke()).Callback(engine.StartStroke);
            composer.Setup(c => c.Stroke(It.IsAny<Offset>(), It.IsAny<RoundBrushSettings>())).Callback<Offset, RoundBrushSettings>(engine.Stroke);
            composer.Setup(c => c.FinishStroke()).Callback(() => engine.FinishStroke());
            // The method group serves as the value function, so each InvertMask call runs the
            // engine's invert and returns its result.
            composer.Setup(c => c.InvertMask()).Returns(engine.InvertMask);
            var storage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            new MaskMediatorCommandManager(new MaskManager(storage));
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.MaskingSettings);

            var edit = layer.CreateEdit(new ToolDescription(new[] { "Exposure" }, "Light"));
            // Before any mask is painted, Invert cannot execute.
            Assert.False(masks.InvertMask.CanExecute());
            var brush = new BaseBrushManager(storage);
            // The brush session wraps one stroke at the centre, (4, 3), of the 8 by 6 image.
            brush.BeginBrush();
            composer.Object.StartStroke();
            composer.Object.Stroke(new Offset(4, 3), new RoundBrushSettings(0.2, 1, 0));
            composer.Object.FinishStroke();
            brush.FinishBrush(NavigationToViewEnum.FilterWithMask);
            // FinishBrush must have ended the drawing session opened for the edit.
            Assert.False(drawing);
            Assert.True(masks.InvertMask.CanExecute());

            masks.InvertMask.Execute();

            // The edit's mask then holds two operations in order: the painted stroke, then the
            // invert.
            var mask = Assert.IsType<MiplLayer>(Assert.Single(engine.Layers)).FindEdit(edit.Id).Mask;
            Assert.IsType<MiplStroke>(mask.Operations[0]);
            Assert.Equal(MiplMaskChange.Invert, mask.Operations[1]);
            Assert.False(drawing);
        }
    }
}
