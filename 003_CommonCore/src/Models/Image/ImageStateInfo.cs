/*
 * A mutable record of one image view's state, whose setters are internal so only the owning
 * assembly changes it. The DPI scale and the images grid size are kept consistent through SetScale
 * and SetImagesGridSize, which always rebuilds the DPI-scaled copy of the grid. Clone copies the
 * members shallowly but rebuilds FlipRotateInfo, so snapshots never share it with the live state.
 */
using System;
using System.Windows;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;

namespace Common.Core.Models.Image
{
    /// <summary>
    ///     Image state information
    /// </summary>
    public class ImageStateInfo : ICloneable
    {
        private double _dpiScale;
        private Size _imagesGridSize;
        /// <summary>
        /// Holds the grid size times DpiScale, or Empty when the grid is Empty.
        /// </summary>
        private Size _imagesGridSizeWithDpiScale;

        public System.Drawing.Size ImagePixelSize { get; internal set; }

        public bool IsUseDpiScale { get; private set; }

        public double DpiScale
        {
            get { return _dpiScale; }
        }

        public Point Position { get; internal set; }
        public double Scale { get; internal set; }

        public ZoomModeEnum ZoomMode { get; internal set; }

        public bool IsCompareVisibile { get; internal set; }

        public bool IsQuickCompareVisible { get; internal set; }

        public FlipRotateInfo FlipRotateInfo { get; internal set; }

        /// <summary>
        ///     ImageGrid size in ZoomMode.Original mode
        /// </summary>
        public Size ImagesGridSize
        {
            get { return _imagesGridSize; }
        }

        internal Size ParentGridSize { get; set; }

        internal Size ImagesGridSizeWithDpiScale
        {
            get { return _imagesGridSizeWithDpiScale; }
        }

        public object Clone()
        {
            // MemberwiseClone copies every field; only FlipRotateInfo is a reference that is
            // rebuilt from its three values, so changing the clone's copy leaves the original
            // alone.
            var clone = (ImageStateInfo) MemberwiseClone();
            if (FlipRotateInfo != null)
            {
                var flipRotateInfo = new FlipRotateInfo(FlipRotateInfo.Angle, FlipRotateInfo.FlipVertical,
                    FlipRotateInfo.FlipHorizontal);
                clone.FlipRotateInfo = flipRotateInfo;
            }

            return clone;
        }

        internal void DpiChanged(double dpi)
        {
            SetScale(dpi);
            // The grid is cleared because its DPI-scaled copy was computed with the old scale.
            SetImagesGridSize(Size.Empty);
        }

        internal void SetImagesGridSize(Size imagesGridSize)
        {
            _imagesGridSize = imagesGridSize;
            // WPF's Size rejects negative sides, and Empty's sides are negative infinity, so Empty
            // is kept as it is instead of being scaled.
            _imagesGridSizeWithDpiScale = imagesGridSize != Size.Empty ?
                new Size(imagesGridSize.Width * DpiScale, imagesGridSize.Height * DpiScale) :
                Size.Empty;
        }

        internal void SetIsUseDpiScale(bool isUseDpiScale)
        {
            IsUseDpiScale = isUseDpiScale;
            // The DPI is read from MonitorInfo at the time of the call, so the flag and the scale
            // are always set together.
            SetScale(MonitorInfo.Dpi);
        }

        private void SetScale(double dpi)
        {
            if (!IsUseDpiScale)
            {
                _dpiScale = 1;
                return;
            }

            // The scale is the DPI relative to DefaultDpi: a DPI twice DefaultDpi gives 2. With
            // the flag off, the DPI argument is ignored.
            _dpiScale = dpi / MonitorInfo.DefaultDpi;
        }
    }
}
