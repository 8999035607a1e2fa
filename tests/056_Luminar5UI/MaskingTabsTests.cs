using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Brush.Models;
using Common.Brush.ViewModels;
using Common.Core.Controllers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Core.Models.Instruments.Settings;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Managers;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Masking;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The masking panel's tabs: a tab opened hands its kind of mask to the current tool's brush,
    /// switches the editor to its mask module and shows the mask where the brush shows it.
    /// </summary>
    public class MaskingTabsTests
    {
        private readonly Mock<INavigationManager> _navigation = new();
        private readonly Mock<IImageComposer> _composer = new();
        private readonly InstrumentBrushSettings _brush = new();
        private readonly IImageComposerStorage _composers;
        private readonly ICurrentInstrumentStorage _tools;

        public MaskingTabsTests()
        {
            _navigation.Setup(n => n.NavigateToModuleAsync(It.IsAny<NavigationToViewEnum>())).Returns(Task.CompletedTask);
            _navigation.Setup(n => n.ExitBrushModeAsync()).Returns(Task.CompletedTask);
            _composers = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == _composer.Object);
            _tools = Mock.Of<ICurrentInstrumentStorage>(s => s.CurrentInstrument == Mock.Of<IInstrumentModel>(i => i.BrushSettings == _brush));
        }

        [Fact]
        public void TheBrushTab_PaintsThePaintMask_InThePaintMaskModule_AndShowsAShownMask()
        {
            _brush.IsMaskVisible = true;
            var tab = new BrushTabViewModel(new PaintBrushSettingsViewModel(new BrushModel(null, null, null, null, _composers, null, null, null)), _navigation.Object, _composers, _tools);

            tab.OnNavigateTo();

            Assert.Equal(MaskingType.Paint, _brush.MaskingButtonType);
            _navigation.Verify(n => n.NavigateToModuleAsync(NavigationToViewEnum.PaintMask));
            _composer.Verify(c => c.SetShowMask(true), Times.Once);

            tab.Unload();
            _navigation.Verify(n => n.ExitBrushModeAsync(), Times.Once);
        }

        /// <summary>
        /// A hidden mask stays hidden, and with no tool open a tab changes nothing.
        /// </summary>
        [Fact]
        public void AHiddenMaskStaysHidden_AndWithNoToolNothingIsSet()
        {
            var radial = new RadialGradientTabViewModel(null, _navigation.Object, _composers, _tools);
            radial.OnNavigateTo();

            Assert.Equal(MaskingType.Radial, _brush.MaskingButtonType);
            Assert.Equal(nameof(MaskingType.Radial), radial.TypeName);
            _composer.Verify(c => c.SetShowMask(It.IsAny<bool>()), Times.Never);

            var noTool = new BrushTabViewModel(new PaintBrushSettingsViewModel(new BrushModel(null, null, null, null, _composers, null, null, null)), _navigation.Object, _composers, Mock.Of<ICurrentInstrumentStorage>());
            noTool.OnNavigateTo();
            Assert.Equal(MaskingType.Radial, _brush.MaskingButtonType);
            _composer.Verify(c => c.SetShowMask(It.IsAny<bool>()), Times.Never);
        }

        /// <summary>
        /// The smart selection tab starts the engine's object preview, shows the brush settings once
        /// the object mask is ready (only while the tool that opened it is still open), starts over
        /// when the mask is cleared, and ends the preview and hides the mask when left.
        /// </summary>
        [Fact]
        public void TheSmartSelectionTab_WaitsForTheObjectMask_StartsOverOnACleared_AndEndsThePreview()
        {
            var events = new EventAggregator();
            var tab = new AiSmartSelectionTabViewModel(null, _composers, _navigation.Object, events, _tools);

            tab.OnNavigateTo();
            _composer.Verify(c => c.StartDetectSAMPreview(), Times.Once);
            Assert.True(tab.IsInProgress);

            _composer.Raise(c => c.SmartObjectMaskInitialized += null, true);
            Assert.False(tab.IsInProgress);
            _navigation.Verify(n => n.NavigateToModuleAsync(NavigationToViewEnum.SmartObject), Times.Once);

            events.GetEvent<Luminar.UI.Events.MaskCleared>().Publish();
            _navigation.Verify(n => n.NavigateToModuleAsync(NavigationToViewEnum.SmartObject), Times.Exactly(2));
            _composer.Verify(c => c.StartDetectSAMPreview(), Times.Exactly(2));

            _navigation.Setup(n => n.IsCurrentModule(NavigationToViewEnum.Masking)).Returns(true);
            tab.OnNavigateFrom();
            _navigation.Verify(n => n.NavigateToModuleAsync(NavigationToViewEnum.FilterWithMask), Times.Once);
            _composer.Verify(c => c.FinishSAMPreviewMode(), Times.Once);
            _composer.Verify(c => c.SetShowMask(false), Times.AtLeastOnce);
            Assert.True(tab.IsInProgress);
        }

        /// <summary>
        /// The AI masking tab lists the objects the engine found: checking one adds it to the mask
        /// as a masking step of the history, whose objects the tab's boxes follow; another edit's
        /// mask starts with none, and unchecking takes the object away.
        /// </summary>
        [Fact]
        public void TheAiMaskingTab_AddsACheckedObjectToTheMask_AndItsBoxesFollowTheMaskingSteps()
        {
            var layer = new Mock<ILayerModel>();
            layer.Setup(l => l.Id).Returns("layer");
            layer.Setup(l => l.GetCurrentEdit()).Returns(Mock.Of<IEditModel>(e => e.Id == "edit"));
            _composer.Setup(c => c.CurrentLayer).Returns(layer.Object);
            var history = new BrushHistoryManager(_composers, Mock.Of<ILocalOperationManager>(), new EventAggregator());
            var tab = new AiMaskingTabViewModel(_composers, _navigation.Object, new UIController(), new EventAggregator(), _tools, history);

            tab.OnNavigateTo();
            _composer.Verify(c => c.ObtainAiMasking(), Times.Once);
            _composer.Raise(c => c.AiMaskingObtained += null, (IReadOnlyCollection<AIMaskingObject>)new[] { AIMaskingObject.Sky, AIMaskingObject.Water });
            Assert.False(tab.IsInProgress);
            var sky = tab.MaskObjects[0];
            var water = tab.MaskObjects[1];

            sky.Command.Execute(true);
            _composer.Verify(c => c.AddObjectMask(AIMaskingObject.Sky), Times.Once);
            _composer.Verify(c => c.RecordRestoreEdit(It.IsAny<string>(), It.IsAny<Action<bool>>()), Times.Once);
            Assert.True(sky.IsChecked);
            Assert.False(water.IsChecked);

            layer.Setup(l => l.GetCurrentEdit()).Returns(Mock.Of<IEditModel>(e => e.Id == "another edit"));
            water.Command.Execute(true);
            Assert.False(sky.IsChecked);
            Assert.True(water.IsChecked);

            water.Command.Execute(false);
            _composer.Verify(c => c.TakeAwayObjectMask(AIMaskingObject.Water), Times.Once);
            Assert.False(water.IsChecked);
        }

        /// <summary>
        /// The masking panel opens on the list of mask tools, opens the tab of the mask tool chosen
        /// elsewhere, and goes back to the list, ending the tool's brush mode.
        /// </summary>
        [Fact]
        public void TheMaskingPanel_OpensTheToolChosenElsewhere_AndGoesBackToTheList()
        {
            var tabNavigator = new MaskingTabNavigator();
            var maskNavigator = new MaskNavigator();
            var allMasks = new AllMasksTabViewModel(tabNavigator, null, null, null, null, _navigation.Object, _composers, new UIController(),
                new EventAggregator(), _tools, null, Mock.Of<IExtensionsManager>(), null, Mock.Of<IFeaturesDiscoverabilityHelper>(), null, null, null, null);
            var panel = new MaskingViewModel(null, _composers, allMasks, tabNavigator, maskNavigator, new EventAggregator());

            panel.OnNavigateTo();
            Assert.Same(allMasks, panel.CurrentTab);
            Assert.False(panel.IsBackButtonVisible);

            maskNavigator.SelectMaskTab(NavigationToViewEnum.GradientMask);
            Assert.IsType<LinearGradientTabViewModel>(panel.CurrentTab);
            Assert.Equal(MaskingType.LinearGradient, _brush.MaskingButtonType);
            Assert.True(panel.IsBackButtonVisible);

            panel.BackCommand.Execute();
            Assert.Same(allMasks, panel.CurrentTab);
            _navigation.Verify(n => n.ExitBrushModeAsync(), Times.Once);
        }

        [Fact]
        public void TheMaskNavigator_PassesTheChosenModeAndTabToThePanel()
        {
            var navigator = new MaskNavigator();
            var modes = new List<NavigationToViewEnum>();
            var tabs = new List<NavigationToViewEnum>();
            navigator.NavigateToMaskMode += modes.Add;
            navigator.NavigateMaskTab += tabs.Add;

            navigator.SelectMaskMode(NavigationToViewEnum.PaintMask);
            navigator.SelectMaskTab(NavigationToViewEnum.Masking);

            Assert.Equal(new[] { NavigationToViewEnum.PaintMask }, modes);
            Assert.Equal(new[] { NavigationToViewEnum.Masking }, tabs);
        }
    }
}
