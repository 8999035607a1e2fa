/*
 * Contract for building a panorama: set the context and color profile, generate a full or preview
 * panorama from a crop, then adjust shift, rotation and projection. Results come back through
 * events carrying a RenderDataResult, or an image with an IntRect. PanoramaLoaded reports a bool
 * with a rect, and PanoramaLoadPhaseChanged reports a float.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IPanorama : IDisposable
{
    event Action<RenderDataResult> ImageDataChanged;

    event Action<RenderDataResult> LowImageDataChanged;

    event Action<RenderDataResult> PreviewExportChanged;

    event Action<ICommonImageInfo, IntRect> UnderlayDataChanged;

    event Action<ICommonImageInfo, IntRect> CropEnterRequested;

    event Action<IExportImageInfo>? ExportRequested;

    event Action<bool, IntRect> PanoramaLoaded;

    event Action<float> PanoramaLoadPhaseChanged;

    void SetContext(ImageContext imageContext);

    void SetColorProfile(string profile);

    /// <summary>
    /// Takes the context and profile again, although SetContext and SetColorProfile also exist.
    /// </summary>
    void GeneratePanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile);

    void GeneratePreviewPanorama(ICropAdjustment cropAdjustment, ImageContext imageContext, string profile, IntSize previewSize);

    ICropAdjustment GetCropDescription();

    void ResetAlignmentAdjustments();

    void StartSetup();

    void FinishSetup();

    void StartFastRender();

    void FinishFastRender();

    void CancelAll();

    IntSize GetCanvasSize();

    void SetShiftVector(Offset point);

    Offset GetCurrentCenterPointPosition();

    void SetRotation(float angle);

    float GetRotation();

    void GetCropPreview(IntSize size);

    void ChangeProjectionType(WarpTypeEnum type);
}
