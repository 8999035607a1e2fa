/*
 * Holds what one rendered tile of the processed image carries: either a float mask or a WPF
 * bitmap, the processed and update rectangles, and native image handles. The bitmap is built
 * lazily from MiplImage at ResultSize, flipped and rotated once with the stored FlipRotateInfo,
 * then cached in _image. FlipRotateImage either stores the transform for that later build or
 * applies it straight to a bitmap that is already built.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using Common.Core.Models;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Rectangle = System.Drawing.Rectangle;

namespace Common.Core.DataModels
{
    /// <summary>
    /// Класс описывает что содержится в тайле обработанного изображения
    /// </summary>
    public class ImageVary
    {
        protected BitmapSource _image;
        protected Single[][] _imageMask;
        protected Boolean _isMaskRender;
        protected Rectangle _processedRect;
        protected Rectangle _updateRect;

        public Single[][] ImageMask
        {
            get => _imageMask;
            internal set => _imageMask = value;
        }

        public Boolean IsMaskRender
        {
            get => _isMaskRender;
            internal set => _isMaskRender = value;
        }

        public Rectangle ProcessedRect => _processedRect;

        public Rectangle UpdateRect => _updateRect;

        public System.Drawing.Size ResultSize { get; set; }

        public MiplGLImage GLImage { get; set; }

        public MiplGLImageMask GLImageMask { get; set; }

        public MiplImageData MiplImage { get; set; }

        protected FlipRotateInfo _flipRotateInfo { get; private set; }

        /// <summary>
        /// Dereferences _flipRotateInfo without a check, so it needs an instance built with
        /// flip-rotate info; the mask constructor never sets it.
        /// </summary>
        public RotationAngle GetRotationAngle()
        {
            return _flipRotateInfo.Angle;
        }

        public bool IsLowResolution { get; private set; }

        /// <summary>
        /// Has the same requirement as GetRotationAngle; the three values come back through the ref
        /// arguments.
        /// </summary>
        public void GetFlipRotate(ref RotationAngle angle, ref bool hFlip, ref bool vFlip)
        {
            angle = _flipRotateInfo.Angle;
            hFlip = _flipRotateInfo.FlipHorizontal;
            vFlip = _flipRotateInfo.FlipVertical;
        }
        
        /// <summary>
        /// Изображение в формате WPF 
        /// </summary>
        public BitmapSource Image
        {
            // Falls back to GetImage when nothing is cached, which can still return null if no
            // native image is set.
            get
            {
                if (_image != null)
                    return _image;
                return GetImage();
            }
        }

        /// <summary>
        /// Mask tile with no bitmap and no flip-rotate info, so Image stays null unless MiplImage
        /// is assigned later.
        /// </summary>
        public ImageVary(Single[][] maskSource, Boolean isMaskRender, Rectangle processedRect, Rectangle updateRect)
        {
            _imageMask = null;
            _imageMask = maskSource;
            _isMaskRender = isMaskRender;
            _processedRect = processedRect;
            _updateRect = updateRect;

            IsLowResolution = false;
        }

        public ImageVary(BitmapSource source, Rectangle processedRect, Rectangle updateRect, FlipRotateInfo flipRotateInfo = null)
        {
            _image = source;
            _imageMask = null;
            _isMaskRender = false;
            _processedRect = processedRect;
            _updateRect = updateRect;
            _flipRotateInfo = flipRotateInfo;

            IsLowResolution = false;
        }

        /// <summary>
        /// Tile whose bitmap is built later from MiplImage through GetImage.
        /// </summary>
        public ImageVary(Rectangle processedRect, Rectangle updateRect, FlipRotateInfo flipRotateInfo = null, bool isLowResolution = false)
        {
            _imageMask = null;
            _isMaskRender = false;
            _processedRect = processedRect;
            _updateRect = updateRect;
            _flipRotateInfo = flipRotateInfo;
            IsLowResolution = isLowResolution;
        }

        /// <summary>
        /// Forces the lazy build now, so later Image reads return the cached bitmap.
        /// </summary>
        public void CreateBitmap()
        {
            GetImage();
        }

        public void FlipRotateImage(FlipRotateInfo flipRotateInfo)
        {
            // Without a bitmap the info is only stored, and GetImage applies it when it builds
            // one.
            if (_image == null)
            {
                _flipRotateInfo = flipRotateInfo;
                return;
            }

            _image = FlipRotateHelper.ApplyFlipRotateTransform(_image, flipRotateInfo);
        }

        /// <summary>
        /// This result is not cached: each call converts MiplImage again and applies the stored
        /// flip-rotate. MiplImage must be set, because it is used without a null check.
        /// </summary>
        public BitmapSource GetImageConvertToMonitorColorProfile()
        {
            var result = this.MiplImage.GetImageConvertToMonitorColorProfile(this.ResultSize);
            if(result != null && _flipRotateInfo != null)
                result = FlipRotateHelper.ApplyFlipRotateTransform(result, _flipRotateInfo);
            return result;
        }

        private BitmapSource GetImage()
        {
            
            if (_image != null)
            {
                return _image;
            }

            var image = this.MiplImage?.GetImage(this.ResultSize);
            
            // A null result leaves _image unset, so the next read tries the build again.
            if (image == null)
                return null;
            
            if (_flipRotateInfo != null)
                image = FlipRotateHelper.ApplyFlipRotateTransform(image, _flipRotateInfo);
            _image = image;
            
            return _image;
        }
    }
}
