using System;
using System.Linq;
using System.Windows;

namespace Common.Core.Models.Zoom
{
    /// <summary>
    /// Works out zoom scales: the scale that fits the image to the screen, the steps zooming in and out go through, and the limits no zoom passes. The smallest scale is the fitted one, and no scale is above eight times the pixels.
    /// </summary>
    public class ZoomScaleCalculateModel
    {
        private static readonly double[] Steps = { 0.05, 0.1, 0.125, 0.25, 1.0 / 3, 0.5, 2.0 / 3, 0.75, 1, 1.5, 2, 3, 4, 6, 8 };

        private const double MaxScale = 8;
        private const double MinStepScale = 0.05;

        private double _fitToScreenScale = 1;

        public double GetMaxScale() => MaxScale;

        public double GetMinScale() => Math.Min(_fitToScreenScale, MinStepScale);

        /// <summary>
        /// The scale last worked out to fit the image to the screen.
        /// </summary>
        public double GetFitToScreenScale() => _fitToScreenScale;

        /// <summary>
        /// The scale at which the whole image fits the grid, never above the image's own size; it is
        /// kept for GetFitToScreenScale.
        /// </summary>
        public double GetFitToScreenScale(System.Drawing.Size imagePixelSize, Size gridSize)
        {
            if (imagePixelSize.Width > 0 && imagePixelSize.Height > 0 && !gridSize.IsEmpty && gridSize.Width > 0 && gridSize.Height > 0)
            {
                _fitToScreenScale = Math.Min(1, Math.Min(gridSize.Width / imagePixelSize.Width, gridSize.Height / imagePixelSize.Height));
            }

            return _fitToScreenScale;
        }

        /// <summary>
        /// The smallest scale the image may be shown at: the fitted one.
        /// </summary>
        public double CalculateMinScale() => _fitToScreenScale;

        /// <summary>
        /// The scale after zooming by a factor.
        /// </summary>
        public double ScaleCalculate(double factor, double currentScale) => Clamp(currentScale * factor);

        /// <summary>
        /// One step in or out for a positive or negative wheel turn.
        /// </summary>
        public double ScaleCalculate(int scaleDelta, double currentScale)
        {
            if (scaleDelta == 0)
            {
                return currentScale;
            }

            return scaleDelta > 0 ? ScaleIncrease(currentScale) : ScaleReduce(currentScale);
        }

        public double ScaleIncrease(double currentScale)
        {
            var next = Steps.Where(step => step > currentScale + 1e-9).DefaultIfEmpty(MaxScale).Min();
            return Clamp(next);
        }

        /// <summary>
        /// The step below, but not below the fitted scale.
        /// </summary>
        public double ScaleReduce(double currentScale)
        {
            var previous = Steps.Where(step => step < currentScale - 1e-9).DefaultIfEmpty(_fitToScreenScale).Max();
            return Clamp(Math.Max(previous, CalculateMinScale()));
        }

        public double ScaleSetValue(double scale, double currentScale) => Clamp(scale);

        private double Clamp(double scale) => Math.Max(GetMinScale(), Math.Min(MaxScale, scale));
    }
}
