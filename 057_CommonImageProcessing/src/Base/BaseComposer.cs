/*
 * Defines the composer's event surface and its abstract operations: subclasses do the image work
 * and report results through the protected Raise helpers, which invoke the matching event. Three
 * of these helpers handle the full image pair, the low-resolution pair and the histogram. When no
 * handler is attached they store their payload in the Initial properties, so a consumer that
 * subscribes late can still read the last result nobody heard. Every other helper drops the
 * notification. Status codes reach the helpers as int and are cast to ProcessingStatusEnum.
 * Dispose sets a flag that silences RaiseStateChanged, disposes the four cached images, then calls
 * the subclass's DisposeNative.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Interfaces;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base
{
    /// <summary>
    /// Implements IComposer and IDisposable; a concrete subclass must supply every abstract member
    /// plus DisposeNative, while event delivery, the late-subscriber cache and the disposal order
    /// stay here.
    /// </summary>
    public abstract class BaseComposer : IComposer, IDisposable
    {
        #region Events

        #region Settable readonly properties

        /// <summary>
        /// Written by RaiseHistogramChanged only while HistogramChanged has no handler. It is
        /// publicly settable and, unlike the four image properties below, is not disposed in
        /// Dispose.
        /// </summary>
        public IImageHistogram InitialHistogram { get; set; }

        /// <summary>
        /// Receives the low-resolution image from RaiseLowImageDataChanged when LowImageDataChanged
        /// has no handler; InitialCompareLowRes is always written in the same call, so the two stay
        /// a matching pair.
        /// </summary>
        public ICommonImageInfo InitialLowRes { get; set; }

        public ICommonImageInfo InitialCompareLowRes { get; set; }

        /// <summary>
        /// Whatever ends up here, whether cached by RaiseImageDataChanged or assigned by an outside
        /// caller through the public setter, is disposed in Dispose, so the composer owns it from
        /// then on.
        /// </summary>
        public ICommonImageInfo InitialImage { get; set; }

        public ICommonImageInfo InitialCompareImage { get; set; }
        #endregion

        /// <summary>
        /// Raised only through RaiseStateChanged, the one helper that checks _isDisposing; once
        /// Dispose has begun, no state notification reaches handlers.
        /// </summary>
        public event Action<CreatedImageState> StateChanged;
        public event Action<ProcessingStatusEnum> StateRestored;
        public event Action StateReseted;
        public event Action<PresetInfo> PresetCreated;
        public event Action<ProcessingStatusEnum> PresetApplyingStatusChanged;
        public event Action<ProcessingStatusEnum> SetContextStatusChanged;
        public event Action StrokeFinished;
        public event Action BrushRendered;
        public event Action DrawingFinished;
        public event Action<IExportImageInfo> ExportRequested;
        public event Action<bool, string> ExportStatusRequested;
        public event Action<string> ExportLogReceived;

        /// <summary>
        /// Carries the rendered image and its compare image together; with no handler attached the
        /// pair is kept in InitialImage and InitialCompareImage instead of being lost.
        /// </summary>
        public event Action<ICommonImageInfo, ICommonImageInfo> ImageDataChanged;
        public event Action<ICommonImageInfo, ICommonImageInfo> LowImageDataChanged;
        public event Action<ICommonImageInfo, ICommonImageInfo> PreviewExportChanged;
        public event Action<ILayerDetection> LayerDetectionChanged;
        public event Action<ImageClassificationResults> ImageClassificationChanged;
        public event Action<IImageHistogram> HistogramChanged;
        public event Action<ICommonImageInfo> DepthMaskChanged;

        public event Action<ICommonImageInfo> ColorPickerImageDataChanged;

        /// <summary>
        /// Both events hand over detected objects as a read-only collection of AIMaskingObject, the
        /// same type that HasAiObject, AddObjectMask, TakeAwayObjectMask and
        /// RemoveBackgroundForObject accept.
        /// </summary>
        public event Action<IReadOnlyCollection<AIMaskingObject>> AiMaskingObtained;
        public event Action<IReadOnlyCollection<AIMaskingObject>> BackgroundRemovalObtained;
        public event Action<bool> HasAiObjectObtained;
        public event Action BackgroundRemoved;
        public event Action MaskBackgroundRemoved;

        public event Action<ICommonImageInfo> CropEnterRequested;
        public event Action CropFinishRequested;
        public event Action MergeLayerFinishRequested;
        public event Action<float> AutoHorizonAngleChanged;
        public event Action<IntRect> AutoCropRectChanged;

        public event Action<bool> LuminosityMaskingInitialized;

        public event Action<bool> ColorSelectionMaskingInitialized;

        public event Action<bool> SAMPreviewsDetected;

        /// <summary>
        /// Example: the first low-res render arrives before any view subscribes, so InitialLowRes
        /// and InitialCompareLowRes take that pair; a view that subscribes afterwards can read
        /// them, and every later render goes straight to its handler while the two properties keep
        /// the first pair.
        /// </summary>
        protected void RaiseLowImageDataChanged(ICommonImageInfo imageData, ICommonImageInfo compareData)
        {
            // Only the no-handler branch writes the properties; with a handler attached they are
            // left untouched and the handler runs on the calling thread before this method
            // returns.
            if (LowImageDataChanged != null)
                LowImageDataChanged(imageData, compareData);
            else
            {
                InitialLowRes = imageData;
                InitialCompareLowRes = compareData;
            }
        }

        /// <summary>
        /// Same late-subscriber cache as the image helpers, holding a single histogram: each call
        /// made while nobody listens overwrites the previous value.
        /// </summary>
        protected void RaiseHistogramChanged(IImageHistogram imageHistogram)
        {
            if (HistogramChanged != null)
                HistogramChanged(imageHistogram);
            else
                InitialHistogram = imageHistogram;
            
        }

        /// <summary>
        /// Forwards to DepthMaskChanged only if someone listens; unlike the image and histogram
        /// helpers it keeps nothing, so a depth mask raised before subscription is lost.
        /// </summary>
        protected void RaiseDepthMaskChanged(ICommonImageInfo imageHistogram)
        {
            DepthMaskChanged?.Invoke(imageHistogram);
        }

        /// <summary>
        /// Full-resolution counterpart of RaiseLowImageDataChanged; its no-handler branch fills the
        /// two properties that Dispose later releases.
        /// </summary>
        protected void RaiseImageDataChanged(ICommonImageInfo imageData, ICommonImageInfo compareData)
        {
            if (ImageDataChanged != null)
                ImageDataChanged(imageData, compareData);
            else
            {
                InitialImage = imageData;
                InitialCompareImage = compareData;
            }
        }

        /// <summary>
        /// Returns early once Dispose has set _isDisposing, so handlers never receive a state
        /// raised during or after disposal.
        /// </summary>
        protected void RaiseStateChanged(CreatedImageState imageState)
        {
            if (_isDisposing) return;
            if (StateChanged != null)
                StateChanged(imageState);
        }

        /// <summary>
        /// The int is cast to ProcessingStatusEnum without a range check; a number with no named
        /// member reaches handlers as that raw enum value.
        /// </summary>
        protected void RaiseStateRestored(int status)
        {
            if (StateRestored != null) StateRestored((ProcessingStatusEnum)status);
        }

        protected void RaiseStateReseted()
        {
            if (StateReseted != null) StateReseted();
        }

        protected void RaisePresetCreated(PresetInfo presetInfo)
        {
            if (PresetCreated != null) PresetCreated(presetInfo);
        }

        /// <summary>
        /// Same unchecked int-to-ProcessingStatusEnum cast as RaiseStateRestored;
        /// RaiseSetContextStatusChanged below follows the same pattern.
        /// </summary>
        protected void RaisePresetApplyingStatusChanged(int status)
        {
            if (PresetApplyingStatusChanged != null) PresetApplyingStatusChanged((ProcessingStatusEnum)status);
        }

        protected void RaiseSetContextStatusChanged(int status)
        {
            if (SetContextStatusChanged != null) SetContextStatusChanged((ProcessingStatusEnum)status);
        }

        protected void RaiseStrokeFinished()
        {
            if (StrokeFinished != null) StrokeFinished();
        }

        protected void RaiseBrushRendered()
        {
            if (BrushRendered != null) BrushRendered();
        }

        protected void RaiseDrawingFinished()
        {
            if (DrawingFinished != null) DrawingFinished();
        }

        protected void RaiseExportRequested(IExportImageInfo exportImageData)
        {
            if (ExportRequested != null) ExportRequested(exportImageData);
        }

        /// <summary>
        /// Raises ExportStatusRequested, whose name differs from this helper's, passing the bool
        /// status and the performanceLog text unchanged.
        /// </summary>
        protected void RaiseExportStatusChanged(bool status, String performanceLog)
        {
            if (ExportStatusRequested != null) ExportStatusRequested(status, performanceLog);
        }

        protected void RaiseExportLogReceived(String data)
        {
            if (ExportLogReceived != null) ExportLogReceived(data);
        }

        /// <summary>
        /// Raises ColorPickerImageDataChanged despite the helper's name; code that wants the picker
        /// image must subscribe to that event.
        /// </summary>
        protected void RaiseColorPickerRequested(ICommonImageInfo colorPickerImageData)
        {
            ColorPickerImageDataChanged?.Invoke(colorPickerImageData);
        }

        protected void RaiseAiMaskingObtained(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            AiMaskingObtained?.Invoke(maskingObjects);
        }

        protected void RaiseBackgroundRemovalObtained(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            BackgroundRemovalObtained?.Invoke(maskingObjects);
        }

        /// <summary>
        /// Raises HasAiObjectObtained with the bool it is given; nothing is stored, so a handler
        /// has to be attached before the subclass calls this.
        /// </summary>
        protected void RaiseHasAiObject(bool isHasAiObject)
        {
            HasAiObjectObtained?.Invoke(isHasAiObject);
        }

        protected void RaiseBackgroundRemoved()
        {
            if (BackgroundRemoved != null) BackgroundRemoved();
        }

        protected void RaiseMaskBackgroundRemoved()
        {
            if (MaskBackgroundRemoved != null) MaskBackgroundRemoved();
        }

        protected void RaiseLayerDetectionChanged(ILayerDetection detectionResults)
        {
            if (LayerDetectionChanged != null) LayerDetectionChanged(detectionResults);
        }

        /// <summary>
        /// Raises ImageClassificationChanged; the helper speaks of detection, but the event and its
        /// payload are classification results.
        /// </summary>
        protected void RaiseImageDetectionChanged(ImageClassificationResults detectionResults)
        {
            if (ImageClassificationChanged != null) ImageClassificationChanged(detectionResults);
        }

        protected void RaiseAutoHorizonAngleChanged(float horizonAngle)
        {
            if (AutoHorizonAngleChanged != null) AutoHorizonAngleChanged(horizonAngle);
        }

        protected void RaiseAutoCropRectChanged(IntRect intRect)
        {
            if (AutoCropRectChanged != null) AutoCropRectChanged(intRect);
        }

        /// <summary>
        /// Raises CropEnterRequested with one image, while RaiseCropFinished raises
        /// CropFinishRequested with no payload.
        /// </summary>
        protected void RaiseCropEntered(ICommonImageInfo imageData)
        {
            if (CropEnterRequested != null) CropEnterRequested(imageData);
        }

        protected void RaiseLuminosityMaskingInitialized(bool status)
        {
            if (LuminosityMaskingInitialized != null) LuminosityMaskingInitialized(status);
        }

        protected void RaiseColorSelectionMaskingInitialized(bool status)
        {
            if (ColorSelectionMaskingInitialized != null) ColorSelectionMaskingInitialized(status);
        }

        protected void RaiseSAMPreviewsDetected(bool status)
        {
            if (SAMPreviewsDetected != null) SAMPreviewsDetected(status);
        }

        protected void RaiseCropFinished()
        {
            if (CropFinishRequested != null) CropFinishRequested();
        }

        protected void RaiseMergeLayerFinished()
        {
            if (MergeLayerFinishRequested != null) MergeLayerFinishRequested();
        }

        #endregion

        /// <summary>
        /// Get Image identifier
        /// </summary>
        /// <returns>image identifier</returns>
        public abstract String GetMiplImageId();

        /// <summary>
        /// Create and setup a layer.
        /// </summary>
        /// <param name="imagePath">Path to the valid image file</param>
        /// <param name="opacity"></param>
        /// <param name="blendMode"></param>
        /// <param name="scaleMode"></param>
        /// <returns>The created layer</returns>
        /// <exception cref="Exception">GetMiplLayerTask failed</exception>
        public abstract ILayer CreateLayer(string imagePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode);

        /// <summary>
        /// Default preview creation.
        /// </summary>
        /// <param name="imagePath">Path to the valid image file</param>
        /// <param name="stateSettings">state settings</param>
        /// <exception cref="Exception">Load failed</exception>
        public abstract void Load(string imagePath, StateSettings stateSettings);

        /// <summary>
        /// Gets maximum resolution of ColonimolMipComposer image
        /// </summary>
        /// <remarks>required to call before any buffer request!!</remarks>
        /// <returns>General information about image: max dimention and bits per pixel resulution</returns>

        public abstract ImgMetadata GetMetadata(String layerId);
        /// <summary>
        /// Merges all visible layers from layerIds into one layer
        /// </summary>
        /// <returns></returns>
        public abstract bool MergeLayers(List<String> layerIds);

        /// <summary>
        /// MergeLayers reports only a bool for the ids it is given; FinalizeMergeLayers is the call
        /// in this pair that returns a String.
        /// </summary>
        public abstract String FinalizeMergeLayers();
        public abstract void BeginEditLayerProperties(string layerId);
        public abstract void FinishEditLayerProperties(string layerId);

        public abstract void UpdatePostCropVignette(string layerId);

        /// <summary>
        /// Removes layer,edits collection baced on layer ID.Background layer with id = "background" can't be removed
        /// </summary>
        public abstract void RemoveLayer(string layerId);

        public abstract string DuplicateLayer(string layerId);
        /// <summary>
        /// Removes disabled (not the current) edits from collection and frees memorry
        /// </summary>
        public abstract void RemoveInactiveEdits(string layerId);
        public abstract void ResetLayer(string layerId);
        public abstract void ResurrectLayer(string layerId, int position);
        /// <summary>
        /// StoreState hands out a String id; RestoreState takes such a String back and reports its
        /// outcome as a Boolean, and ResetState takes no argument.
        /// </summary>
        public abstract String StoreState();
        public abstract Boolean RestoreState(String stateId);
        public abstract void ResetState();

        public abstract void FinishCurrentEdit(string layerId);

        public abstract void GetImageDetection(string layerId);

        public abstract void ApplyWhitePreset(PresetSettings settings, IEnumerable<string> lockedTools);

        /// <summary>
        /// Creates preset and saves it to file. Note: for each layer creates all inner edits except crop
        /// </summary>
        /// <remarks>required to call after applying preset and before any other call to ImageProcessing!</remarks>
        /// <param name="settings"></param>
        public abstract void CreatePreset(SavePresetSettings settings);

        public abstract PresetInfo GetPresetInfo();
        /// <summary>
        /// Checks whether the state has any changes being done and not saved as a preset.
        /// </summary>
        /// <returns>True if there are no changes. Otherwise returns False.</returns>
        /// <remarks>This method should be called after applied the preset and before any other call to ImageProcessing.</remarks>
        public abstract bool HasOnlyPresetChanges();

        /// <summary>
        /// Returns a read-only collection, so callers cannot add or remove layers through it;
        /// reordering goes through MoveLayers.
        /// </summary>
        public abstract IReadOnlyCollection<ExtendedLayerInfo> GetLayersInfo();

        /// <summary>
        /// Both arguments are int positions, whereas most other layer members here address layers
        /// by String id.
        /// </summary>
        public abstract void MoveLayers(int sourceIdx, int destinationId);

        #region Realtime processing

        public abstract void DumpState();

        /// <summary>
        /// Cancels rendering in all renderers for current state <see cref="StartSetup"/>
        /// </summary>
        /// <remarks>
        /// If there are no rendering processes, <see cref="RaiseImageDataChanged"/> will be called.
        /// Reason: all related output streams would be closed.
        /// </remarks>
        public abstract void CancelRender();
        /// <summary>
        /// Of the cancel calls beside CancelRender, only CancelTiledRender is scoped to a single
        /// layer id; CancelBackgroundRemove and ForceShutDown take no arguments.
        /// </summary>
        public abstract void CancelBackgroundRemove();
        public abstract void CancelTiledRender(string layerId);
        public abstract void ForceShutDown();
        #endregion

        /// <summary>
        /// Calling this function before processing tool renders layer below the current and caches it.
        /// Use before drawing masks. In MaskPainter calling TakeTempBuffer and ReleaseTempBuffer methods is not required for current layer.
        /// </summary>
        public abstract void PreProcessTool(ToolDescription toolDescription, string layerId, string editId);

        /// <summary>
        /// Takes exactly the same three arguments as PreProcessTool.
        /// </summary>
        public abstract void CancelProcessTool(ToolDescription toolDescription, string layerId, string editId);
        
        #region Manage batch execution
        
        /// <summary>
        /// Exports the current image to a DNG file.
        /// </summary>
        /// <param name="path">
        /// Path for export file.
        /// </param>
        /// <param name="rating">
        /// Export file rating in file metadata.
        /// </param>
        /// <param name="tokenSource">
        /// The object that allows cancelling the export.
        /// </param>
        public abstract void ExportCurrentImageToDNG(string path, int rating, CancellationTokenSource tokenSource = null);
        /// <summary>
        /// A watermark comes either from an image path or from text with font settings; both forms
        /// take WatermarkSettings, which SetWatermarkSettings can also change on its own.
        /// </summary>
        public abstract void AddImageWatermark(string imagePath, WatermarkSettings settings);
        public abstract void AddTextWatermark(string text, WatermarkFontSettings fontSettings, WatermarkSettings settings);
        public abstract void SetWatermarkSettings(WatermarkSettings settings);
        /// <summary>
        /// Raised through RaiseWatermarkApplied with no payload and nothing cached, so a handler
        /// attached after the fact misses it.
        /// </summary>
        public event Action WatermarkApplied;

        protected void RaiseWatermarkApplied()
        {
            WatermarkApplied?.Invoke();
        }

        #endregion

        /// <summary>
        /// Sets data necessary to process realtime events
        /// </summary>
        /// <param name="imageContext"></param>
        public abstract void SetContext(ImageContext imageContext);

        /// <summary>
        /// Set color profile to perform color transformations in color pipeline.
        /// </summary>
        /// <param name="profile">Profile name {SRGB, 1953, P3-D65, AdobeRGB, LinearAdobeRGB, LinearSRGB}.</param>
        public abstract void SetColorProfile(string profile);

        #region Mask painter interaction

        /// <summary>
        /// Three entry points pick the drawing target: a whole layer, one effect mask of an edit
        /// chosen by the int effectMaskID, or an edit itself.
        /// </summary>
        public abstract void BeginDrawingForLayer(string layerId);
        public abstract void BeginDrawingForEffectMask(string editId, string layerId, int effectMaskID);
        public abstract void BeginDrawingForEdit(string editId, string layerId);
        public abstract void FinishDrawing();
        public abstract void StartStroke();
        /// <summary>
        /// Each point carries its own RoundBrushSettings value, so radius, opacity and softness can
        /// differ between points of a single stroke.
        /// </summary>
        public abstract void Stroke(Offset point, RoundBrushSettings brushSetting);

        /// <summary>
        /// FinishStroke and the StoreMask, ClearMask, FillMask and InvertMask calls below return a
        /// String, the same type RestoreMask accepts as its maskId.
        /// </summary>
        public abstract String FinishStroke();
        public abstract void SetBrushMode(BrushModesEnum mode);
        public abstract void RestoreMask(String maskId);
        public abstract String StoreMask();
        public abstract String ClearMask();
        public abstract String FillMask();
        public abstract String InvertMask();
        public abstract void SetShowMask(bool isShowMask);
        /// <summary>
        /// Feather, expand and density are floats always set together in one call.
        /// </summary>
        public abstract void SetMaskFeatherExpandDensity(float feather, float expand, float density);
        public abstract MaskSettings GetMaskSettingForLayer(String layerId);
        public abstract MaskSettings GetMaskSettingForEdit(String layerId, String editId);
        public abstract void CopyMask();
        public abstract void PasteMask();

        public abstract void AppendRadialGradient(Offset point, float rotation, float innerRadius, float outerRadius, float aspectRatio, bool invert, bool applyToPreview);

        /// <summary>
        /// Unlike AppendRadialGradient, this takes a blend value and a subtract flag and has no
        /// invert flag or radii.
        /// </summary>
        public abstract void AppendGradient(float blend, Offset point, float rotation, bool applyToPreview, bool subtract);
        public abstract void AppendLuminosity(LuminositySettings settings, bool applyToPreview);
        public abstract void ResetLuminosityMask();

        public abstract void InitLuminosityMasking();

        public abstract void InitColorSelection();

        public abstract void SetColorSelectionColor(PixelRGBFloat color, bool applyToPreview);

        public abstract void SetColorSelectionRange(float range, bool applyToPreview);
        /// <summary>
        /// Takes an IntPoint, whereas strokes, clone points and previews use Offset.
        /// </summary>
        public abstract SelectedPixel GetColorForPickedPoint(String layerId, IntPoint point);
        public abstract void ResetColorSelection();
        public abstract void BeginCompareBlindMode();
        public abstract void FinishCompareBlindMode();
        /// <summary>
        /// Entered per layer by id, while SetClonePoint, SetStampPoint and Preview take no layer id
        /// and work on whatever this call set up.
        /// </summary>
        public abstract void BeginCloneAndStampModeOnLayer(string layerId);
        public abstract void SetClonePoint(Offset clonePoint);
        public abstract void SetStampPoint(Offset stampPoint);
        public abstract void Preview(Offset point, RoundBrushSettings brushSettings);
        public abstract void CancelPreview();
        public abstract void FinishCloneAndStampMode();
        /// <summary>
        /// Store the current state Cloneand Stamp mask as it.
        /// </summary>
        /// <returns>The mask identifier containing the current Cloneand Stamp state.</returns>
        public abstract String StoreCloneAndStamp();
        /// <summary>
        /// Restore Cloneand Stamp mask from specified identifier.
        /// </summary>
        /// <param name="cloneId">Specified mask identifier.</param>
        public abstract void RestoreCloneAndStamp(String cloneId);
        /// <summary>
        /// Same String-id store and restore pattern as StoreCloneAndStamp and RestoreCloneAndStamp,
        /// for the erase state.
        /// </summary>
        public abstract String StoreErase();
        public abstract void RestoreErase(String eraseId);
        #endregion

        #region AI masking

        public abstract void ObtainAiMaskingObjects();
        public abstract void HasAiObject(AIMaskingObject maskingObject);
        public abstract void AddObjectMask(AIMaskingObject maskingObject);
        public abstract void TakeAwayObjectMask(AIMaskingObject maskingObject);
        public abstract void StartDetectSAMPreview();
        public abstract void FinishSAMPreviewMode();
        public abstract void ToggleObjectAtPoint(Offset point);
        public abstract void PreviewObjectAtPoint(Offset point);
        public abstract void CancelMaskingPreview();
        public abstract void RemoveBackgroundForObject(AIMaskingObject maskingObject);
        public abstract void SetRefinementMode(RefinementMode mode);
        public abstract void SetTransparentBackground(bool isTransparent);
        public abstract void StartBackgroundRemovalPreview();
        /// <summary>
        /// SAM refinment if layer already has a mask. The current state of refinment process is in DetectedLayers in previous step.
        /// </summary>
        public abstract void RemoveBackgroundForMask();

        #endregion

        /// <summary>
        /// Both pickers take a layer id and an IntPoint and return their result directly, unlike
        /// GetAutoHorizonAngle and GetAutoCropRect, which return void while AutoHorizonAngleChanged
        /// and AutoCropRectChanged carry a float and an IntRect.
        /// </summary>
        public abstract TemperatureTint GetWhiteBalanceForPickedPoint(String layerId, IntPoint point);
        public abstract LuminositySettings CalculateLuminosityBrackets(string layerId, IntPoint point);
        public abstract void GenerateDataForPartialImage(string layerId, IntSize size, IntPoint imageCenter);
        /// <summary>
        /// In this overload tokenSource is optional; the next one requires it and adds sharpenType.
        /// A call with four arguments or fewer binds here, so choosing a SharpenTypes value means
        /// passing all five.
        /// </summary>
        public abstract void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource tokenSource = null);

        public abstract void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource tokenSource, SharpenTypes sharpenType);

        public abstract Dictionary<string, List<IParameter>> GetToolParameters(String layerId, ToolDescription toolDescription);
        public abstract void GenerateDataWithoutCrop(IntSize size);
        public abstract void SetCropDescription(ICropAdjustment cropAdjustment);
        public abstract ICropAdjustment GetCropDescription();

        public abstract void GetAutoHorizonAngle(string layerId);
        public abstract void GetAutoCropRect(string layerId, float aspectX, float aspectY, IntSize originalSize);

        /// <summary>
        /// Disable HighResulution renderer if it was enabled.
        /// </summary>
        public abstract void DisableHighResolution();
        /// <summary>
        /// Enable HighResualution rendering and clipping for RealtimeProcessing
        /// </summary>
        public abstract void EnableHighResolution();
        public abstract void SetShowHotPixels(bool isShow);
        public abstract void SetShowColdPixels(bool isShow);

        public abstract bool SetLockedPaidTools(IEnumerable<string> lockedTools);

        #region Main processing settings

        /// <summary>
        /// StartSetup, FinishSetup, ShutDown and SetImageGUID take no layer id; the CancelRender
        /// documentation ties rendering to the state begun by StartSetup.
        /// </summary>
        public abstract void StartSetup();
        public abstract void FinishSetup();
        public abstract void ShutDown();
        public abstract void SetImageGUID(string guid);

        #region IDisposable Support
        /// <summary>
        /// Assigned only at the start of Dispose and never cleared; Dispose reads it so repeated
        /// calls do nothing, and RaiseStateChanged reads it to drop state events.
        /// </summary>
        bool _isDisposing;

        /// <summary>
        /// Subclass hook for native resources; Dispose calls it last, after the cached images have
        /// been disposed, and only on its first call.
        /// </summary>
        protected abstract void DisposeNative();

        /// <inheritdoc/>
        public void Dispose()
        {
            if (!_isDisposing)
            {
                // Set before any disposal step so RaiseStateChanged is already silenced while the
                // images and native resources are being released.
                _isDisposing = true;
                // The null-conditional calls skip images that were never cached; the cached
                // histogram is not disposed here.
                InitialImage?.Dispose();
                InitialCompareImage?.Dispose();
                InitialCompareLowRes?.Dispose();
                InitialLowRes?.Dispose();
                DisposeNative();
            }
        }
        #endregion
        #endregion
    }
}
