using System.Collections.Generic;
using Common.ColorSelection.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Managers;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Moq;
using Prism.Events;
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

            model.BeginMasking();
            model.BeginMasking();
            model.SetColorSelectionRange(35, false);
            model.SetColorSelectionRange(35, false);

            brushManager.Verify(m => m.BeginBrush(), Times.Once);
            composer.Verify(c => c.StartStroke(), Times.Once);
            composer.Verify(c => c.SetColorSelectionRange(It.IsAny<float>(), It.IsAny<bool>()), Times.Never);
            Assert.Equal(new[] { true }, resetEnabled);
        }
    }
}
