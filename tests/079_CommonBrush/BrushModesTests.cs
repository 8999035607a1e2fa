/*
 * Checks which brush mode the composer holds when each stroke starts, as set by the dodge and burn
 * panel's buttons and by the masks' brush tab. The composer mock remembers the last mode it was
 * given and records it in a list on StartStroke. The test then compares that list with the
 * expected modes in order. The paint brush settings and the brush tab share one BrushModel, so a
 * mode set in one is still in force for the next.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Brush.Models;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;
using Moq;
using Xunit;

namespace Tests.CommonBrush
{
    /// <summary>
    /// The brush modes the panels choose, through the paint brush panel and the mask brush, as the
    /// composer's strokes take them.
    /// </summary>
    public class BrushModesTests
    {
        private readonly List<BrushModesEnum> _strokes = new List<BrushModesEnum>();
        private readonly IImageComposerStorage _composers;
        private readonly BrushModel _model;

        public BrushModesTests()
        {
            // An out-of-range value that no named mode has, recorded if a stroke starts before any
            // mode was set.
            var mode = (BrushModesEnum)(-1);
            var composer = new Mock<IImageComposer>();
            composer.Setup(c => c.SetBrushMode(It.IsAny<BrushModesEnum>())).Callback<BrushModesEnum>(m => mode = m);
            // The mode is recorded when the stroke starts, so each entry shows the mode in force
            // for that stroke.
            composer.Setup(c => c.StartStroke()).Callback(() => _strokes.Add(mode));
            _composers = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            // Only the composer storage is needed for strokes and modes; every other dependency is
            // null.
            _model = new BrushModel(null, null, null, null, _composers, null, null, null);
        }

        private void Stroke()
        {
            _model.StartStroke();
            _model.FinishStroke();
        }

        [Fact]
        public void DodgeAndBurn_LightenDarkenAndErase_StrokeInTheirOwnModes()
        {
            var panel = new DodgeBurnMaskFilterItemViewModel(new PaintBrushSettingsViewModel(_model));

            panel.FirstButtonCommand.Execute();
            Stroke();
            panel.SecondButtonCommand.Execute();
            Stroke();
            panel.ThirdButtonCommand.Execute();
            Stroke();

            // The first button strokes as Brush, the second as EraseDodgeNBurn and the third as
            // Erase.
            Assert.Equal(new[] { BrushModesEnum.Brush, BrushModesEnum.EraseDodgeNBurn, BrushModesEnum.Erase }, _strokes);
        }

        /// <summary>
        /// The masks' brush tab opens adding, whatever a tool's panel left the brush in, and its
        /// Subtract erases.
        /// </summary>
        [Fact]
        public void TheMaskBrushTab_OpensInAdd_AndSubtractErases()
        {
            var settings = new PaintBrushSettingsViewModel(_model);
            var tab = new BrushTabViewModel(settings, Mock.Of<INavigationManager>(n => n.NavigateToModuleAsync(It.IsAny<NavigationToViewEnum>()) == Task.CompletedTask),
                _composers, Mock.Of<ICurrentInstrumentStorage>());
            // The tool's second button leaves the shared brush in EraseDodgeNBurn before the tab
            // is opened.
            new DodgeBurnMaskFilterItemViewModel(settings).SecondButtonCommand.Execute();

            // Opening the tab switches the brush back to add, so the next stroke is a Brush stroke
            // rather than EraseDodgeNBurn.
            tab.OnNavigateTo();
            Assert.True(settings.IsAddMode);
            Stroke();
            // Subtract switches the brush to Erase for the second stroke.
            settings.SubtractModeCommand.Execute();
            Assert.True(settings.IsSubtractMode);
            Stroke();

            Assert.Equal(new[] { BrushModesEnum.Brush, BrushModesEnum.Erase }, _strokes);
        }
    }
}
