/*
 * Defines a panorama processor's surface: subclasses implement setup, rendering, projection,
 * shift, rotation and crop members and publish results through protected helpers that invoke
 * events only when handlers exist. Render results travel as RenderDataResult, while crop and
 * underlay events pair an image with an IntRect. Nothing is cached, so handlers should be attached
 * before setup starts. Dispose forwards to DisposeNative.
 */
using System;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base
{
    public abstract class BasePanorama : IPanorama
    {
        #region Events

        public event Action<IExportImageInfo> ExportRequested;

        public event Action<RenderDataResult> ImageDataChanged;
        public event Action<RenderDataResult> LowImageDataChanged;
        public event Action<RenderDataResult> PreviewExportChanged;
        
        public event Action<ICommonImageInfo, IntRect> CropEnterRequested;
        public event Action<ICommonImageInfo, IntRect> UnderlayDataChanged;

        /// <summary>
        /// PanoramaLoaded pairs the bool isLoaded with a rect; PanoramaLoadPhaseChanged carries a
        /// float that its helper names percent.
        /// </summary>
        public event Action<bool, IntRect> PanoramaLoaded;
        public event Action<float> PanoramaLoadPhaseChanged;

        #endregion

        protected void RaiseLowImageDataChanged(RenderDataResult renderDataResult)
        {
            LowImageDataChanged?.Invoke(renderDataResult);
        }

        protected void RaiseUnderlayDataChanged(ICommonImageInfo imageData, IntRect rect)
        {
            UnderlayDataChanged?.Invoke(imageData, rect);
        }

        /// <summary>
        /// Raises PreviewExportChanged, not ExportRequested, despite the helper's name.
        /// </summary>
        protected void RaisePreviewExportRequested(RenderDataResult renderDataResult)
        {
            if (PreviewExportChanged != null) PreviewExportChanged(renderDataResult);
        }
        protected void RaiseImageDataChanged(RenderDataResult renderDataResult)
        {
            if (ImageDataChanged != null) ImageDataChanged(renderDataResult);
        }

        protected void RaiseLoaded(bool isLoaded, IntRect rect)
        {
            PanoramaLoaded?.Invoke(isLoaded, rect);
        }

        protected void RaisePanoramaLoadPhaseChanged(float percent)
        {
            PanoramaLoadPhaseChanged?.Invoke(percent);
        }

        protected void RaiseExportRequested(IExportImageInfo exportImageData)
        {
            if (ExportRequested != null) ExportRequested(exportImageData);
        }
        /// <summary>
        /// The rect, named autoCropRect here, is passed to handlers unchanged alongside the image.
        /// </summary>
        protected void RaiseCropEntered(ICommonImageInfo imageData, IntRect autoCropRect)
        {
            CropEnterRequested?.Invoke(imageData, autoCropRect);
        }

        public abstract void SetContext(ImageContext imageContext);

        public abstract void GeneratePanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, String profile);

        public abstract void GeneratePreviewPanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile, IntSize previewSize);

        public abstract ICropAdjustment GetCropDescription();

        public abstract void ResetAlignmentAdjustments();

        public abstract void StartSetup();
        public abstract void FinishSetup();
        public abstract void StartFastRender();
        public abstract void FinishFastRender();
        public abstract void CancelAll();
        public abstract void SetColorProfile(string profile);

        public abstract IntSize GetCanvasSize();

        public abstract void GetCropPreview(IntSize size);
        public abstract void ChangeProjectionType(WarpTypeEnum type);

        /// <summary>
        /// Shift, rotation and projection are each set by their own call; GetRotation returns the
        /// float that SetRotation takes.
        /// </summary>
        public abstract void SetShiftVector(Offset point);

        public abstract Offset GetCurrentCenterPointPosition();

        public abstract void SetRotation(float angle);
        public abstract float GetRotation();
        #region IDisposable
        bool _isDisposing;
        /// <summary>
        /// All cleanup is delegated to DisposeNative.
        /// </summary>
        public void Dispose()
        {
            _isDisposing = true;
            DisposeNative();
        }

        protected abstract void DisposeNative();
        #endregion
    }
}
