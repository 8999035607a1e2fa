/*
 * Drives the histogram model with a hand-written manager and a mocked generator that records each
 * kind it is asked for. The order of the kinds asked gives the cycle of clicks. Swapping the
 * generator through the manager then shows that the kind chosen carries over to the new generator,
 * and that a null generator is passed on as a null histogram.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.RightPanel.Models;
using Moq;
using Xunit;

namespace Tests.LuminarRightPanel
{
    /// <summary>
    /// The histogram panel's model: a click shows the next kind of histogram, after the last kind the first
    /// again, and a new image's histograms are shown in the kind chosen.
    /// </summary>
    public class HistogramModelTests
    {
        /// <summary>
        /// Change sets the property before it raises the event, so a handler that reads
        /// HistogramGenerator already sees the new generator.
        /// </summary>
        private sealed class Manager : IHistogramManager
        {
            public IHistogramGenerator HistogramGenerator { get; set; }

            public event Action<IHistogramGenerator> HistogramGeneratorChanged;

            public void Change(IHistogramGenerator generator)
            {
                HistogramGenerator = generator;
                HistogramGeneratorChanged?.Invoke(generator);
            }
        }

        [Fact]
        public void EachClick_ShowsTheNextKind_AndANewImageKeepsTheKindChosen()
        {
            var asked = new List<HistogramEnum>();
            var generator = new Mock<IHistogramGenerator>();
            generator.Setup(g => g.CreateHistogram(It.IsAny<HistogramEnum>())).Callback<HistogramEnum>(asked.Add);
            var manager = new Manager { HistogramGenerator = generator.Object };
            var model = new HistogramModel(manager);
            var shown = new List<IImageControl>();
            model.HistogramChanged += shown.Add;

            // Init asks for the first kind, Luma, so the list holds seven entries: one from Init
            // and one from each of the six clicks, and the sixth click wraps back to Luma.
            model.Init();
            for (var i = 0; i < 6; i++)
            {
                model.SelectNextHistogram();
            }

            Assert.Equal(new[]
            {
                HistogramEnum.Luma, HistogramEnum.HistogramTypeRed, HistogramEnum.HistogramTypeGreen, HistogramEnum.HistogramTypeBlue,
                HistogramEnum.HistogramTypeGray, HistogramEnum.HistogramTypeMix, HistogramEnum.Luma
            }, asked);

            // One more click selects HistogramTypeRed, so the new generator must be asked for that
            // kind and not for Luma.
            model.SelectNextHistogram();
            var next = new Mock<IHistogramGenerator>();
            manager.Change(next.Object);
            next.Verify(g => g.CreateHistogram(HistogramEnum.HistogramTypeRed));

            // With a null generator, the last histogram the model raises is null.
            manager.Change(null);
            Assert.Null(shown[^1]);
        }
    }
}
