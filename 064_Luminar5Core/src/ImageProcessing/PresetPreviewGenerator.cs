/*
 * Builds preset preview images for the current image, scaled so the longer side fits a maximum,
 * with the final crop and the monitor color profile applied. Callers bracket each generation with
 * GenerationStarted and GenerationFinished, which keep a thread-safe count of previews in flight.
 * DisposeComposerAsync detaches the preview composer, then polls that count until it reaches zero
 * or a time limit passes, and only then cleans the composer up. Once detached, further preview
 * requests yield null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Document;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Composer.Base;
using Common.Native.Models;
using ICropAdjustment = Common.ImageProcessing.Primitives.ICropAdjustment;

namespace Luminar5.Core.ImageProcessing
{
    /// <inheritdoc cref="IPresetPreviewGenerator"/>
    public class PresetPreviewGenerator: IPresetPreviewGenerator
    {
        /// <summary>
        /// Time limit, in minutes, for waiting on in-flight previews before cleanup.
        /// </summary>
        private const int DelayForDisposeComposer = 5;
        /// <summary>
        /// Polling interval, in milliseconds, between checks of the in-flight counter.
        /// </summary>
        private const int DelayCheckComposer = 300;
        
        private readonly IRenderManager _renderManager;
        private readonly IComposerFactory _composerFactory;
        private readonly IImageComposer _imageComposer;
        private IPresetPreviewComposer _presetPreviewComposer;
        private int _previewOperationCounter;

        public string ImageGuid => _imageComposer?.ImageGuid;

        public string ImageId => _imageComposer?.MiplImageId;

        public PresetPreviewGenerator(IComposerFactory composerFactory, IImageComposer imageComposer, IRenderManager renderManager)
        {
            _renderManager = renderManager;
            _composerFactory = composerFactory;
            _imageComposer = imageComposer;
            _presetPreviewComposer = _composerFactory.CreatePresetPreviewComposer();
        }

        public async Task DisposeComposerAsync()
        {
            var previewComposer = _presetPreviewComposer;
            // Clearing the field first makes later GetPresetPreview calls return null through the
            // null-conditional call instead of using a composer that is about to be cleaned.
            _presetPreviewComposer = null;

            if(previewComposer != null)
            {
                // Yield lets the caller continue before the wait loop starts.
                await Task.Yield();
                var timeLimit = TimeSpan.FromMinutes(DelayForDisposeComposer);
                var startTime = DateTime.Now;
                // After the time limit the composer is cleaned even if previews are still counted
                // as running.
                while (_previewOperationCounter != 0 && DateTime.Now - startTime < timeLimit)
                {
                    await Task.Delay(DelayCheckComposer);
                }
                previewComposer.CleanPreviewComposer();
            }
        }

        public void GenerationStarted()
        {
            Interlocked.Increment(ref _previewOperationCounter);
        }

        public void GenerationFinished()
        {
            Interlocked.Decrement(ref _previewOperationCounter);
        }

        /// <inheritdoc cref="IPresetPreviewGenerator.GeneratePreview"/>
        public ICommonImageInfo GeneratePreview(PresetSettings presetSettings, int maxPresetPreviewSide)
        {
            var imageSize = _renderManager.ImageState.ImageStateInfo.ImagePixelSize;
            var bigger = imageSize.Width > imageSize.Height ? imageSize.Width : imageSize.Height;
            // Never upscales: a 4000x3000 image with a max of 512 gives 512, while a 300x200 image
            // gives 300.
            var presetExportSize = bigger < maxPresetPreviewSide ? bigger : maxPresetPreviewSide;
            // The longer side gets presetExportSize and the other side is scaled with integer
            // division, so 4000x3000 at 512 becomes 512x384; square images take the second branch.
            var size = imageSize.Width > imageSize.Height ? new IntSize(presetExportSize, imageSize.Height * presetExportSize / imageSize.Width) : new IntSize(imageSize.Width * presetExportSize / imageSize.Height, presetExportSize);
            var cropAdjustment = _imageComposer.GetFinalCropDescription();

            cropAdjustment.CropAngle = CropDataConverter.AngleConvertFromDocument(cropAdjustment.CropAngle);

            var monitorProfile = MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile;
            return GetPresetPreview(ImageId, presetSettings, size, cropAdjustment, monitorProfile);
        }

        private ICommonImageInfo GetPresetPreview(string imageId, PresetSettings presetSettings, IntSize size, ICropAdjustment cropAdjustment, string colorProfile)
        {
            ICommonImageInfo imageThumbnail = null;

            try
            {
                // Only the composer's current image is rendered; otherwise null is returned.
                if (imageId == ImageId)
                {
                    imageThumbnail = _presetPreviewComposer?.CreatePresetPreview(imageId, presetSettings, size, cropAdjustment, colorProfile);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers get null.
                Common.Infrastructure.Logics.Loggers.Log.Error("Error when generate previewPreset", ex);
            }

            return imageThumbnail;
        }
    }
}
