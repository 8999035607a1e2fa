/*
 * Contract for a disposable panorama stitcher. Its methods return nothing, sizes or crop data,
 * while renders, export requests, crop entry, load results and load progress reach callers only
 * through the events. Generation runs at full or preview size from a crop, an image context and a
 * profile name.
 */
using System;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;

namespace Common.Infrastructure.ImageProcessing.Composer
{
    /// <summary>
    /// The panorama being stitched: its renders, canvas, projection, alignment and crop.
    /// </summary>
    public interface IPanoramaComposer : IDisposable
    {
        event Action<RenderImageArgs> ImageDataChanged;
        event Action<RenderImageArgs> LowImageDataChanged;
        event Action<RenderImageArgs> PreviewExportChanged;
        /// <summary>
        /// Unlike the other render events, it passes an IntRect alongside the render arguments.
        /// </summary>
        event Action<RenderImageArgs, IntRect> UnderlayDataChanged;
        event Action<IExportImageInfo> ExportRequested;
        event Action<ICommonImageInfo, IntRect> CropEntered;
        event Action<bool, IntRect> PanoramaLoaded;
        event Action<float> PanoramaLoadPhaseChanged;

        string PanoramaGuid { get; }

        /// <summary>
        /// CanvasSize and GetCanvasSize both give an IntSize; the contract does not require the two
        /// to agree.
        /// </summary>
        IntSize CanvasSize { get; }

        void CleanComposer();

        bool IsRenderVisibleRect(IntRect renderRect);

        void RaiseUpdateComposer();

        void GeneratePanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile);

        void GeneratePreviewPanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile, IntSize previewSize);

        ICropAdjustment GetCurrentCropDescription();

        void ResetAlignmentAdjustments();

        void StartFastRender();

        void FinishFastRender();

        IntSize GetCanvasSize();

        void InitCanvasSize();

        /// <summary>
        /// Returns nothing, so the preview can only come back through an event.
        /// </summary>
        void GetCropPreview(IntSize size);

        void ChangeProjectionType(WarpTypeEnum type);

        void SetShiftVector(Offset point);

        void SetRotation(float angle);

        void CancelAll();
    }
}
