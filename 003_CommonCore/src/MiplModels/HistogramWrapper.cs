/*
 * Renders channel histograms of an image as bitmaps through the native histogram object. The
 * constructor sets the drawing colors first, with only the background taken from the caller.
 * GenerateHistograms then always calculates the histogram and renders the set of images from that
 * one calculation, each step timed in a profiler scope. The color setters return the wrapper
 * itself so they can be chained.
 */
using System;
using System.Drawing;
using Common.Core.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Common.CrashLogging;
using MiplWrapper;
using System.Windows.Media.Imaging;
using System.Runtime.ExceptionServices;

namespace Common.Core.MiplModels
{
    public class HistogramWrapper : IHistogramWrapper
    {
        /// <summary>
        /// The calculated histogram lives here between CalculateHistogram and the render calls, so
        /// a render always shows the last image calculated.
        /// </summary>
        private MiplImageHistogram _miplImageHistogram;
        private readonly Size _histogramSize;

        public HistogramWrapper(Color background)
        {
            _miplImageHistogram = new MiplImageHistogram();
            // Chains the fluent setters to give each channel its default color; callers may change
            // any color later through the same setters.
            RedColor(Color.FromArgb(255, 0, 0)).GreenColor(Color.FromArgb(1, 255, 2)).BlueColor(Color.FromArgb(21, 0, 255)).LuminanceColor(Color.FromArgb(190, 190, 190))
                .CurvesColor(Color.FromArgb(91, 91, 91)).BackgroundColor(background);
            // Every rendered histogram bitmap uses this fixed pixel size.
            _histogramSize = new Size(256, 74);
        }

        public HistogramWrapper RedColor(Color color)
        {
            _miplImageHistogram.setRed(color);
            return this;
        }

        public HistogramWrapper GreenColor(Color color)
        {
            _miplImageHistogram.setGreen(color);
            return this;
        }

        public HistogramWrapper BlueColor(Color color)
        {
            _miplImageHistogram.setBlue(color);
            return this;
        }

        public HistogramWrapper LuminanceColor(Color color)
        {
            _miplImageHistogram.setLuminance(color);
            return this;
        }

        public HistogramWrapper CurvesColor(Color color)
        {
            _miplImageHistogram.setCurves(color);
            return this;
        }

        public HistogramWrapper BackgroundColor(Color color)
        {
            _miplImageHistogram.setBackground(color);
            return this;
        }

        /// <summary>
        /// Calculation and rendering must happen in this order, since the render reads the state
        /// the calculation leaves in the native object.
        /// </summary>
        public HistogramImages GenerateHistograms(BitmapSource image)
        {
            using (new MiplScopeProfiler("CalculateHistogram"))
                CalculateHistogram(image);
            return GetHistogramImages();
        }

        public HistogramImages GenerateHistograms(IMiplImage image)
        {
            using (new MiplScopeProfiler("CalculateHistogram"))
                CalculateHistogram(image);
            return GetHistogramImages();
        }

        private HistogramImages GetHistogramImages()
        {
            HistogramImages images = null;
            using (new MiplScopeProfiler("LoadHistogramImages"))
                images = LoadHistogramImages();
            return images;
        }

        private void CalculateHistogram(IMiplImage image)
        {
            _miplImageHistogram.CalculateHistogram(image);
        }

        private void CalculateHistogram(BitmapSource image)
        {
            _miplImageHistogram.CalculateHistogram(image);
        }

        /// <summary>
        /// Lets the catch below also handle corrupted-state exceptions from native rendering.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private HistogramImages LoadHistogramImages()
        {
            try
            {
                // Renders nine bitmaps: red, green, blue and gray in channel colors, the same four
                // in the curves color, and one combined RGB view.
                return new HistogramImages
                {
                    HistogramRed = GetImageHistogram(HistogramEnum.Red, _histogramSize, false),

                    HistogramBlue = GetImageHistogram(HistogramEnum.Blue, _histogramSize, false),

                    HistogramGreen = GetImageHistogram(HistogramEnum.Green, _histogramSize, false),

                    HistogramGray = GetImageHistogram(HistogramEnum.Gray, _histogramSize, false),

                    HistogramCurvesRed = GetImageHistogram(HistogramEnum.Red, _histogramSize, true),

                    HistogramCurvesBlue = GetImageHistogram(HistogramEnum.Blue, _histogramSize, true),

                    HistogramCurvesGreen = GetImageHistogram(HistogramEnum.Green, _histogramSize, true),

                    HistogramCurvesGray = GetImageHistogram(HistogramEnum.Gray, _histogramSize, true),

                    HistogramMix = GetImageHistogram(HistogramEnum.RGB, _histogramSize, false),
                };
            }
            catch (Exception e)
            {
                // Failures are reported to the crash logger and replaced by an empty
                // HistogramImages, so callers get a result rather than an exception.
                SentryLogger.CaptureException(e);
                return new HistogramImages();
            }
        }

        private BitmapSource GetImageHistogram(HistogramEnum histogramType, Size histogramSize, bool isUseCurvesColor)
        {
            // The enum is passed as its integer value; the boolean picks the curves color instead
            // of the channel's own color.
            return _miplImageHistogram.GetImageHistogramC((int)histogramType, histogramSize, isUseCurvesColor);
        }
    }
}
