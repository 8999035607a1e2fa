using System.Collections.Generic;
using Common.Brush.Models;
using Common.Brush.ViewModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Luminar.Filters.ViewModels.BaseEffects;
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
            var mode = (BrushModesEnum)(-1);
            var composer = new Mock<IImageComposer>();
            composer.Setup(c => c.SetBrushMode(It.IsAny<BrushModesEnum>())).Callback<BrushModesEnum>(m => mode = m);
            composer.Setup(c => c.StartStroke()).Callback(() => _strokes.Add(mode));
            _composers = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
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

            Assert.Equal(new[] { BrushModesEnum.Brush, BrushModesEnum.EraseDodgeNBurn, BrushModesEnum.Erase }, _strokes);
        }
    }
}
