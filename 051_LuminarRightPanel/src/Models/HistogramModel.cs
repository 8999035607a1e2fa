/*
 * Tracks the current histogram generator and histogram type, and raises a freshly created
 * histogram whenever either changes. Init hooks the manager's generator-changed event and at once
 * raises HistogramChanged with the current generator, so subscribers must attach before Init.
 * SelectNextHistogram moves the type one step through the enum cycle and renders again with the
 * same generator.
 */
using System;
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Core.Images.Bitmap;

namespace Luminar.RightPanel.Models
{
    public class HistogramModel
    {
        private readonly IHistogramManager _histogramManager;

        private IHistogramGenerator _histogramGenerator;
        /// <summary>
        /// Starts at default(HistogramEnum), the first state of the cycle that SwitchHistogramType
        /// walks through.
        /// </summary>
        private HistogramEnum _typeHistogram;

        public event Action<IImageControl> HistogramChanged;

        public HistogramModel(IHistogramManager histogramManager)
        {
            _histogramManager = histogramManager;
        }

        public void Init()
        {
            _histogramManager.HistogramGeneratorChanged += OnHistogramGeneratorChanged;
            // Raises synchronously, so handlers attached before Init receive the initial image.
            SetHistogram(_histogramManager.HistogramGenerator);
        }

        public void SelectNextHistogram()
        {
            _typeHistogram = SwitchHistogramType();
            RaiseHistogramChanged();
        }

        private void RaiseHistogramChanged()
        {
            // A null generator yields a null histogram, which is still passed to subscribers.
            IImageControl histogram = _histogramGenerator?.CreateHistogram(_typeHistogram);
            HistogramChanged?.Invoke(histogram);
        }

        public HistogramEnum SwitchHistogramType()
        {
            // Picks the next larger enum value; when none is larger the default 0 comes back and
            // the cycle wraps to Luma, which is 0; e.g. after the highest value, Luma comes next.
            HistogramEnum nextHistogram = Enum.GetValues(typeof(HistogramEnum))
                .Cast<HistogramEnum>()
                .FirstOrDefault(x => x > _typeHistogram);
            return nextHistogram == 0 ? HistogramEnum.Luma : nextHistogram;
        }

        private void OnHistogramGeneratorChanged(IHistogramGenerator histogramGenerator)
        {
            SetHistogram(histogramGenerator);
        }

        private void SetHistogram(IHistogramGenerator histogram)
        {
            _histogramGenerator = histogram;
            RaiseHistogramChanged();
        }
    }
}
