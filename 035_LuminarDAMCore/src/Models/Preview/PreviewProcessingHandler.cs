/*
 * Turns a processing pipeline's current cropped image into a preview. The image is rendered in the
 * monitor's colour context and profile, then flipped or rotated when FlipRotateInfo asks for it.
 * The handler also reports the model size it was constructed with.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Models;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Helpers.Platform;
using Common.Infrastructure.Images;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;

namespace Luminar.DAM.Core.Models.Preview
{
    public class PreviewProcessingHandler : IPreviewProcessingHandler
    {
        private readonly Size _modelSize;

        private readonly IPreviewImageFactory _previewImageFactory;

        public FlipRotateInfo FlipRotateInfo { get; }

        public PreviewProcessingHandler(Size modelSize,
                                        IPreviewImageFactory previewImageFactory,
                                        FlipRotateInfo flipRotateInfo = null)
        {
            _modelSize = modelSize;
            _previewImageFactory = previewImageFactory;
            FlipRotateInfo = flipRotateInfo;
        }

        public IPreviewImage ProcessPreview(IProcessingExtended processing)
        {
            // A null processing returns null. If the rendered image is null, the factory is still
            // called, with a null frame.
            if (processing == null)
            {
                return null;
            }
            var image = processing.GetCurrentCroppedImage().GetImage(MonitorInfo.ColorContext, MonitorInfo.MiplColorProfile);
            var frame = image != null ? BitmapFrame.Create(image) : null;
            if (frame != null)
            {
                // Only when the helper reports a flip or rotate. The transformed bitmap is wrapped
                // in a new frame that carries the monitor colour context explicitly.
                if (FlipRotateHelper.CheckForFlipRotate(FlipRotateInfo))
                {
                    var transformedBitmapSource = FlipRotateHelper.ApplyFlipRotateTransform(new WriteableBitmap(frame), FlipRotateInfo);
                    var colorContexts = new ReadOnlyCollection<ColorContext>(new List<ColorContext>() { MonitorInfo.ColorContext });
                    frame = BitmapFrame.Create(transformedBitmapSource, null, null, colorContexts);
                    // Freezing, when allowed, makes the frame immutable so WPF lets other threads
                    // use it.
                    if (frame.CanFreeze)
                    {
                        frame.Freeze();
                    }
                }
            }

            return _previewImageFactory.CreatePreview(frame);
        }

        /// <summary>
        /// Returns a new Size with the width and height stored at construction.
        /// </summary>
        public Size GetImageSize()
        {
            return new Size(_modelSize.Width, _modelSize.Height);
        }
    }
}
