/*
 * Declares the contract of an image composer: loading an image with its state settings, managing
 * layers by string id, and storing and restoring states, masks, erases and clone stamps as string
 * ids. It also covers drawing, masking, cropping, presets, watermarks and export. Many calls
 * return void, and their results arrive only through the events declared here, such as
 * AutoHorizonAngleChanged for GetAutoHorizonAngle. Several modes are declared as begin and finish
 * pairs, among them drawing, strokes, clone and stamp, compare blind mode and setup. The composer
 * is IDisposable, so its owner must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Interfaces;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IComposer : IDisposable
{
    IImageHistogram InitialHistogram { get; set; }

    /// <summary>
    /// These image properties hold IDisposable values and have setters, so whoever replaces one
    /// must settle who disposes the value it replaces.
    /// </summary>
    ICommonImageInfo InitialLowRes { get; set; }

    ICommonImageInfo InitialCompareLowRes { get; set; }

    ICommonImageInfo InitialImage { get; set; }

    ICommonImageInfo InitialCompareImage { get; set; }

    /// <summary>
    /// Both image events pass two ICommonImageInfo values, like the InitialImage and
    /// InitialCompareImage pair, and each value is disposable.
    /// </summary>
    event Action<ICommonImageInfo, ICommonImageInfo> ImageDataChanged;

    event Action<ICommonImageInfo, ICommonImageInfo> LowImageDataChanged;

    /// <summary>
    /// Unlike the other image events, both arguments here are nullable, so handlers must accept
    /// null for either one.
    /// </summary>
    event Action<ICommonImageInfo?, ICommonImageInfo?> PreviewExportChanged;

    event Action<IImageHistogram> HistogramChanged;

    event Action<ICommonImageInfo> DepthMaskChanged;

    event Action<CreatedImageState> StateChanged;

    event Action<ProcessingStatusEnum> StateRestored;

    event Action<PresetInfo> PresetCreated;

    event Action<ProcessingStatusEnum> PresetApplyingStatusChanged;

    event Action<ProcessingStatusEnum>? SetContextStatusChanged;

    event Action? StrokeFinished;

    event Action? BrushRendered;

    event Action? DrawingFinished;

    event Action<IExportImageInfo>? ExportRequested;

    event Action<bool, string>? ExportStatusRequested;

    event Action<string>? ExportLogReceived;

    event Action<ICommonImageInfo> ColorPickerImageDataChanged;

    event Action<ILayerDetection>? LayerDetectionChanged;

    event Action<ImageClassificationResults>? ImageClassificationChanged;

    /// <summary>
    /// Triggered when the result of the AI masking extraction has been obtained by the object stencil
    /// This is an additional step required to complete the AI masking extraction as a result it could be fired again by
    /// the processor after the create edit event.
    /// </summary>
    event Action<IReadOnlyCollection<AIMaskingObject>>? AiMaskingObtained;

    /// <summary>
    /// Triggered when the result of the detected AI masking background has been obtained by the object stencil.
    /// </summary>
    event Action<IReadOnlyCollection<AIMaskingObject>>? BackgroundRemovalObtained;

    /// <summary>
    /// HasAiObject returns void, so a yes or no answer for an object can only come back through a
    /// bool event such as this one.
    /// </summary>
    event Action<bool>? HasAiObjectObtained;

    event Action<ICommonImageInfo> CropEnterRequested;

    event Action CropFinishRequested;

    event Action MergeLayerFinishRequested;

    event Action<float>? AutoHorizonAngleChanged;

    event Action<IntRect>? AutoCropRectChanged;

    event Action? BackgroundRemoved;

    event Action? MaskBackgroundRemoved;

    event Action<bool>? LuminosityMaskingInitialized;

    event Action<bool>? ColorSelectionMaskingInitialized;

    event Action<bool>? SAMPreviewsDetected;

    string GetMiplImageId();

    /// <summary>
    /// Merging is declared as two calls: MergeLayers takes the layer ids and returns a bool, and
    /// FinalizeMergeLayers returns a string.
    /// </summary>
    bool MergeLayers(List<string> layerIds);

    string FinalizeMergeLayers();

    /// <summary>
    /// The returned ILayer is IDisposable and carries a string Id, which is the key the other layer
    /// methods here take.
    /// </summary>
    ILayer CreateLayer(string imagePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode);

    void Load(string imagePath, StateSettings stateSettings);

    ImgMetadata GetMetadata(string layerId);

    void BeginEditLayerProperties(string layerId);

    void FinishEditLayerProperties(string layerId);

    void UpdatePostCropVignette(string layerId);

    void RemoveLayer(string layerId);

    string DuplicateLayer(string layerId);

    void ResetLayer(string layerId);

    void ResurrectLayer(string layerId, int position);

    /// <summary>
    /// The string from StoreState is the id that RestoreState takes back; RestoreState reports its
    /// outcome as a bool.
    /// </summary>
    string StoreState();

    bool RestoreState(string stateId);

    void ResetState();

    void RemoveInactiveEdits(string layerId);

    void FinishCurrentEdit(string layerId);

    void GetImageDetection(string layerId);

    void ApplyWhitePreset(PresetSettings settings, IEnumerable<string> lockedTools);

    void CreatePreset(SavePresetSettings settings);

    PresetInfo GetPresetInfo();

    bool HasOnlyPresetChanges();

    void DumpState();

    void CancelRender();

    void CancelBackgroundRemove();

    void CancelTiledRender(string layerId);

    void ForceShutDown();

    void PreProcessTool(ToolDescription toolDescription, string layerId, string editId);

    void CancelProcessTool(ToolDescription toolDescription, string layerId, string editId);

    /// <summary>
    /// The token source defaults to null, so callers may leave it out.
    /// </summary>
    void ExportCurrentImageToDNG(string path, int rating, CancellationTokenSource? tokenSource = null);

    IReadOnlyCollection<ExtendedLayerInfo> GetLayersInfo();

    /// <summary>
    /// Unlike the other layer methods, this one takes int positions rather than string ids;
    /// destinationId is an int as well.
    /// </summary>
    void MoveLayers(int sourceIdx, int destinationId);

    void SetContext(ImageContext imageContext);

    void SetColorProfile(string profile);

    /// <summary>
    /// Three overloads pick the drawing target: a whole layer, one edit, or one effect mask of an
    /// edit; FinishDrawing closes each of them.
    /// </summary>
    void BeginDrawingForLayer(string layerId);

    void BeginDrawingForEdit(string editId, string layerId);

    void BeginDrawingForEffectMask(string editId, string layerId, int effectMaskID);

    void FinishDrawing();

    /// <summary>
    /// A stroke is StartStroke, then one Stroke call per point with its brush settings, then
    /// FinishStroke, which returns a string.
    /// </summary>
    void StartStroke();

    void Stroke(Offset point, RoundBrushSettings brushSetting);

    string FinishStroke();

    void SetBrushMode(BrushModesEnum mode);

    /// <summary>
    /// StoreMask returns an id for RestoreMask; ClearMask, FillMask and InvertMask also return
    /// strings.
    /// </summary>
    void RestoreMask(string maskId);

    string StoreMask();

    string StoreErase();

    void RestoreErase(string eraseId);

    string ClearMask();

    string FillMask();

    string InvertMask();

    void SetShowMask(bool isShowMask);

    /// <summary>
    /// All three values are passed together, so changing one means passing the current values of
    /// the other two as well.
    /// </summary>
    void SetMaskFeatherExpandDensity(float feather, float expand, float density);

    MaskSettings GetMaskSettingForLayer(string layerId);

    MaskSettings GetMaskSettingForEdit(string layerId, string editId);

    void CopyMask();

    void PasteMask();

    void AppendRadialGradient(Offset point, float rotation, float innerRadius, float outerRadius, float aspectRatio, bool invert, bool applyToPreview);

    void AppendGradient(float blend, Offset point, float rotation, bool applyToPreview, bool subtract);

    void AppendLuminosity(LuminositySettings settings, bool applyToPreview);

    void ResetLuminosityMask();

    /// <summary>
    /// The LuminositySettings returned here has the same type AppendLuminosity takes, so a picked
    /// point's brackets can be passed straight on.
    /// </summary>
    LuminositySettings CalculateLuminosityBrackets(string layerId, IntPoint point);

    void InitLuminosityMasking();

    void InitColorSelection();

    void SetColorSelectionColor(PixelRGBFloat color, bool applyToPreview);

    void SetColorSelectionRange(float range, bool applyToPreview);

    SelectedPixel GetColorForPickedPoint(string layerId, IntPoint point);

    void ResetColorSelection();

    /// <summary>
    /// Clone and stamp runs from this call through SetClonePoint, SetStampPoint and Preview or
    /// CancelPreview to FinishCloneAndStampMode; StoreCloneAndStamp returns an id for
    /// RestoreCloneAndStamp.
    /// </summary>
    void BeginCloneAndStampModeOnLayer(string layerId);

    void SetClonePoint(Offset clonePoint);

    void SetStampPoint(Offset stampPoint);

    void Preview(Offset point, RoundBrushSettings brushSettings);

    void CancelPreview();

    void FinishCloneAndStampMode();

    string StoreCloneAndStamp();

    void RestoreCloneAndStamp(string cloneId);

    /// <summary>
    /// Returns nothing; the objects arrive as the collection passed to AiMaskingObtained.
    /// </summary>
    void ObtainAiMaskingObjects();

    void HasAiObject(AIMaskingObject maskingObject);

    void AddObjectMask(AIMaskingObject maskingObject);

    void TakeAwayObjectMask(AIMaskingObject maskingObject);

    /// <summary>
    /// The SAM preview mode opens here and closes with FinishSAMPreviewMode; SAMPreviewsDetected
    /// carries a bool.
    /// </summary>
    void StartDetectSAMPreview();

    void FinishSAMPreviewMode();

    void ToggleObjectAtPoint(Offset point);

    void PreviewObjectAtPoint(Offset point);

    void CancelMaskingPreview();

    void RemoveBackgroundForObject(AIMaskingObject maskingObject);

    void SetRefinementMode(RefinementMode mode);

    void SetTransparentBackground(bool isTransparent);

    void StartBackgroundRemovalPreview();

    void RemoveBackgroundForMask();

    void BeginCompareBlindMode();

    void FinishCompareBlindMode();

    /// <summary>
    /// Unlike the detection calls, this returns its TemperatureTint directly instead of through an
    /// event.
    /// </summary>
    TemperatureTint GetWhiteBalanceForPickedPoint(string layerId, IntPoint point);

    void GenerateDataForPartialImage(string layerId, IntSize size, IntPoint imageCenter);

    /// <summary>
    /// A call with four or fewer arguments binds here, because the other overload has no default
    /// for tokenSource and also needs sharpenType.
    /// </summary>
    void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource? tokenSource = null);

    /// <summary>
    /// The same, with the sharpening the export asks for.
    /// </summary>
    void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource? tokenSource, SharpenTypes sharpenType);

    /// <summary>
    /// Draws the image file (or, below, the text) over the rendered image; an empty path removes
    /// the watermark. WatermarkApplied tells when it is rendered.
    /// </summary>
    void AddImageWatermark(string imagePath, WatermarkSettings settings);

    /// <summary>
    /// Takes font settings as well; SetWatermarkSettings changes only the settings without a new
    /// image or text.
    /// </summary>
    void AddTextWatermark(string text, WatermarkFontSettings fontSettings, WatermarkSettings settings);

    void SetWatermarkSettings(WatermarkSettings settings);

    event Action? WatermarkApplied;

    /// <summary>
    /// The result has the same dictionary shape that ILayer returns from
    /// GetParametersForCurrentEdit.
    /// </summary>
    Dictionary<string, List<IParameter>> GetToolParameters(string layerId, ToolDescription toolDescription);

    void GenerateDataWithoutCrop(IntSize size);

    void SetCropDescription(ICropAdjustment cropAdjustment);

    ICropAdjustment GetCropDescription();

    void GetAutoHorizonAngle(string layerId);

    /// <summary>
    /// The aspect is passed as two floats, for example 16 and 9; the rect arrives through
    /// AutoCropRectChanged.
    /// </summary>
    void GetAutoCropRect(string layerId, float aspectX, float aspectY, IntSize originalSize);

    void DisableHighResolution();

    void EnableHighResolution();

    void SetShowHotPixels(bool isShow);

    void SetShowColdPixels(bool isShow);

    /// <summary>
    /// Returns a bool, unlike the void ApplyWhitePreset, which also takes locked tools.
    /// </summary>
    bool SetLockedPaidTools(IEnumerable<string> lockedTools);

    void StartSetup();

    void FinishSetup();

    void ShutDown();

    void SetImageGUID(string guid);
}
