using System;
using System.Collections.Generic;
using Common.Core.Controllers;
using Common.Core.Interfaces;
using Common.Core.Managers.Layers;
using Common.Crop.Models;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Logics;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.Instruments.Models;
using Luminar.Instruments.ViewModels;
using Luminar.Instruments.ViewModels.Crop;
using Moq;
using Tests.LuminarTopMenuModels;
using Xunit;

namespace Tests.LuminarInstruments
{
    /// <summary>
    /// The crop panel talks to the crop view's own model only through the aggregator's crop events:
    /// here the view's side is a second crop model whose delegates record what reaches the view.
    /// The aspect list itself (CropModeViewModel) opens a WPF dialog in the method that picks a
    /// mode, so its pick is followed through the code and tested from CropModeModel on.
    /// </summary>
    [Collection("IOContainer")]
    public class CropPanelTests
    {
        /// <summary>
        /// The crop models take the crop events on the UI thread; here there is none, so they take them on
        /// the publisher's thread rather than on the context another test made the shared aggregator on.
        /// </summary>
        public CropPanelTests()
        {
            var aggregator = EventContainer.EventInstance.EventAggregator;
            aggregator.GetEvent<CropControlLoadedEvent>().SynchronizationContext = null;
            aggregator.GetEvent<CropModeChangingEvent>().SynchronizationContext = null;
            aggregator.GetEvent<CropModeChangedEvent>().SynchronizationContext = null;
            aggregator.GetEvent<CropAngleChangingEvent>().SynchronizationContext = null;
            aggregator.GetEvent<CropRotateEvent>().SynchronizationContext = null;
        }

        private static CropImageModel NewModel() => new CropImageModel(new UIController(), new LayersManager(null, null, null, null));

        [Fact]
        public void AnAspectChosen_SetsTheCropViewsRatio_AndTheViewsRatioComesBack()
        {
            var view = NewModel();
            var asked = new List<CropMode>();
            view.CropModeChanging = asked.Add;
            var panel = new CropModeModel(NewModel());
            var shown = new List<CropModeEnum>();
            panel.CropModeChanged = mode => shown.Add(mode.Mode);

            panel.CropModeChanging(new CropMode(CropModeEnum.Ratio_W_H, 7, 5));
            view.CropModeChanged(new CropMode(CropModeEnum.Ratio_16_9, double.NaN, double.NaN));

            var ratio = Assert.Single(asked);
            Assert.Equal((CropModeEnum.Ratio_W_H, 7.0, 5.0), (ratio.Mode, ratio.CustomModeWidth, ratio.CustomModeHeight));
            Assert.Equal(new[] { CropModeEnum.Ratio_16_9 }, shown);
            GC.KeepAlive(view);
        }

        /// <summary>
        /// The document's flip and rotate service renders through WPF, so the document holds a recording one.
        /// </summary>
        [Fact]
        public void FlipAndRotate_WaitForTheCropControl_ThenTurnTheCurrentDocument()
        {
            var editor = new EditorTestDocument();
            var flipRotate = new Mock<IFlipRotateImageService>();
            editor.Document.FlipRotateImageService = flipRotate.Object;
            var model = NewModel();
            var buttons = new FlipRotateButtonsViewModel(Mock.Of<IHintExecutor>(), model);
            Assert.False(buttons.FlipHorizontalCommand.CanExecute());

            model.CropControlLoadedChanged(true);
            Assert.True(buttons.FlipHorizontalCommand.CanExecute());
            buttons.FlipHorizontalCommand.Execute();
            buttons.RotateCommand.Execute();

            flipRotate.Verify(s => s.FlipHorizontal(editor.Document), Times.Once);
            flipRotate.Verify(s => s.RotateLeft(editor.Document), Times.Once);
            model.CropControlLoadedChanged(false);
        }

        [Fact]
        public void AutoStraighten_TurnsTheCropViewByTheAngleTheEngineFinds()
        {
            var composer = new Mock<IImageComposer>();
            composer.SetupGet(c => c.CurrentLayer).Returns(Mock.Of<ILayerModel>(l => l.Id == "layer"));
            composer.Setup(c => c.GetAutoHorizonAngle("layer")).Raises(c => c.AutoHorizonAngleChanged += null, 2.5f);
            var panel = NewModel();
            panel.ImageComposerStorage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            var view = NewModel();
            var angles = new List<double>();
            view.CropAngleChanging = angles.Add;
            var straighten = new StraightenButtonsViewModel(panel, Mock.Of<IHintExecutor>());

            straighten.HorizontalAICommandExecute();
            straighten.HorizontalAICommandExecute();

            Assert.Equal(new[] { 2.5, 2.5 }, angles);
            GC.KeepAlive(view);
        }

        /// <summary>
        /// A free account spends one use a press; with none left the upgrade is offered instead. The
        /// tutorial's photo and paid accounts spend nothing.
        /// </summary>
        [Theory]
        [InlineData(true, 2, false, true, 1)]
        [InlineData(true, 0, false, false, 0)]
        [InlineData(true, 0, true, true, 0)]
        [InlineData(false, 0, false, true, 0)]
        public void AnInstrumentButton_CountsAFreeAccountsUses(bool isFree, int left, bool isTutorial, bool runs, int spent)
        {
            var composer = Mock.Of<IImageComposer>(c => c.IsImageTutorial == isTutorial);
            var model = NewModel();
            model.ImageComposerStorage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer);
            var freemium = new Mock<IFreemiumFeatureHelper>();
            freemium.SetupGet(f => f.IsFreemium).Returns(isFree);
            freemium.Setup(f => f.GetRemainingAttemptsCount(FreemiumFeatures.SelectiveColor)).Returns(left);
            var ran = 0;
            var button = new InstrumentButtonViewModel("Composition", () => ran++, model, freemium.Object);
            model.CropControlLoadedChanged(true);

            button.ButtonCommand.Execute();

            Assert.Equal(runs ? 1 : 0, ran);
            freemium.Verify(f => f.ChangeAttemptsCount(FreemiumFeatures.SelectiveColor), Times.Exactly(spent));
            freemium.Verify(f => f.ShowUpgrade(), Times.Exactly(runs ? 0 : 1));
            model.CropControlLoadedChanged(false);
        }
    }
}
