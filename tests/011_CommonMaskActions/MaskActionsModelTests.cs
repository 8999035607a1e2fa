/*
 * Checks MaskActionsModel's brush session and mask brush mode against a mocked brush manager and
 * image composer. Navigating to the panel begins a brush, and leaving finishes it for the view
 * being entered. Each ChangeBrushMode call toggles between adding and subtracting: subtracting
 * makes the composer erase and moves the cursor hotspot from the middle centre to the bottom left,
 * and adding sets the plain brush again.
 */
using System.Collections.Generic;
using Common.Core.Interfaces.Brush;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.MaskActions.Models;
using MiplWrapper;
using Moq;
using Xunit;

namespace Tests.CommonMaskActions
{
    /// <summary>
    /// The mask actions panel's brush session and the mask brush's mode under it.
    /// </summary>
    public class MaskActionsModelTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test starts with fresh
        /// mocks and zero call counts.
        /// </summary>
        private readonly Mock<IImageComposer> _composer = new Mock<IImageComposer>();
        private readonly Mock<IBrushManager> _brushManager = new Mock<IBrushManager>();
        private readonly MaskActionsModel _model;

        public MaskActionsModelTests()
        {
            var storage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == _composer.Object);
            _model = new MaskActionsModel(null, null, null, null, storage, null, _brushManager.Object, null);
        }

        [Fact]
        public void Navigation_BeginsTheBrush_AndFinishesItForTheViewEntered()
        {
            _model.OnNavigateTo();
            _model.OnNavigateFrom(NavigationToViewEnum.Crop);

            _brushManager.Verify(m => m.BeginBrush(), Times.Once);
            _brushManager.Verify(m => m.FinishBrush(NavigationToViewEnum.Crop), Times.Once);
        }

        [Fact]
        public void ChangingTheMode_SubtractsByErasing_AndMovesTheCursorHotspot()
        {
            var modes = new List<BrushModeEnum>();
            _model.BrushModeChanged += (mode, _) => modes.Add(mode);
            Assert.Equal(HotspotType.MiddleCenter, _model.GetCurrentCursorHotspot());

            _model.ChangeBrushMode();
            Assert.Equal(HotspotType.BottomLeft, _model.GetCurrentCursorHotspot());
            _model.ChangeBrushMode();

            _composer.Verify(c => c.SetBrushMode(BrushModesEnum.Erase), Times.Once);
            _composer.Verify(c => c.SetBrushMode(BrushModesEnum.Brush), Times.Once);
            // One BrushModeChanged per toggle, carrying the new mode: first Subtract, then back to
            // Add.
            Assert.Equal(new[] { BrushModeEnum.Subtract, BrushModeEnum.Add }, modes);
            // With no navigation in this test, CanChangeBrushModeAndSoftness is expected false
            // even after the toggles.
            Assert.False(_model.CanChangeBrushModeAndSoftness());
        }
    }
}
