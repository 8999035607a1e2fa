using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing.Layers;

namespace Common.Infrastructure.ImageProcessing.Composer
{
    /// <summary>
    /// The engine's composer of one image as the mask tools use it: strokes into the current mask,
    /// luminosity and colour selection masks, and object masking at a point.
    /// </summary>
    public interface IImageComposer : IBaseImageComposer, IDisposable
    {
        ILayerModel CurrentLayer { get; }

        /// <summary>
        /// Asks the engine for the angle that levels the layer's horizon; the angle comes with
        /// AutoHorizonAngleChanged.
        /// </summary>
        void GetAutoHorizonAngle(string layerId);

        event Action<float> AutoHorizonAngleChanged;

        /// <summary>
        /// Asks the engine for the crop that composes the layer's image best, at the aspect given
        /// (0 and 0 for none); the rectangle comes with AutoCropRectChanged.
        /// </summary>
        void GetAutoCropRect(string layerId, float aspectX, float aspectY, IntSize originalSize);

        event Action<IntRect> AutoCropRectChanged;

        /// <summary>
        /// Gives the image this crop, and raises CropChanged.
        /// </summary>
        void SetCropDescription(ICropAdjustment cropAdjustment);

        /// <summary>
        /// The size of the image itself, before its crop.
        /// </summary>
        IntSize GetImageSize();

        /// <summary>
        /// The layer of the image itself, under the others.
        /// </summary>
        ILayerModel BaseLayer { get; }

        /// <summary>
        /// The guid of the image in the catalogue.
        /// </summary>
        string ImageGuid { get; }

        /// <summary>
        /// Takes the applied look off the image, back to the state cached before it was applied.
        /// </summary>
        void ResetPreset();

        /// <summary>
        /// Whether the image is one of the tutorial's lesson images, and the lesson it belongs to.
        /// </summary>
        bool IsImageTutorial { get; }

        int TutorialId { get; }

        /// <summary>
        /// What the engine found the image shows, with the weight of each class.
        /// </summary>
        ImageClassificationResults ImageClassificationResults { get; }

        /// <summary>
        /// Raised when the engine's classification of the image changes.
        /// </summary>
        event System.Action ImageClassificationChanged;

        /// <summary>
        /// Raised when the crop of the image is applied.
        /// </summary>
        event System.Action CropResultReceived;

        /// <summary>
        /// Asks the engine to classify the layer's image; the result comes with
        /// ImageClassificationChanged.
        /// </summary>
        void GetImageDetection(string layerId);

        /// <summary>
        /// The crop the image is shown with.
        /// </summary>
        ICropAdjustment GetFinalCropDescription();

        /// <summary>
        /// The ISO of the current layer's image; 0 with no current layer.
        /// </summary>
        float ISO { get; }

        /// <summary>
        /// True between the start and the end of drawing into a mask.
        /// </summary>
        bool IsDrawingActive { get; }

        /// <summary>
        /// What the engine found in the current layer's image (sky, faces, portrait...); null
        /// until it has looked.
        /// </summary>
        ILayerDetection LayerDetection { get; }

        /// <summary>
        /// Raised when LayerDetection has changed.
        /// </summary>
        event Action DetectionChanged;

        void StartStroke();

        void FinishStroke();

        /// <summary>
        /// Paints the brush at the point, between StartStroke and FinishStroke.
        /// </summary>
        void Stroke(Offset point, RoundBrushSettings brushSetting);

        void SetBrushMode(BrushModesEnum mode);

        /// <summary>
        /// The clone and stamp mode of a layer: the source and target points, a preview of the
        /// stamp under the brush, and its end.
        /// </summary>
        void BeginCloneAndStampModeOnLayer(string layerId);

        void SetClonePoint(Offset clonePoint);

        void SetStampPoint(Offset stampPoint);

        void Preview(Offset point, RoundBrushSettings brushSettings);

        void CancelPreview();

        void FinishCloneAndStampMode();

        /// <summary>
        /// Stores the mask, the erase result or the stamps as they are now and gives their id;
        /// the restore calls bring a stored one back.
        /// </summary>
        string StoreMask();

        void RestoreMask(string maskId);

        string StoreErase();

        void RestoreErase(string eraseId);

        string StoreCloneAndStamp();

        void RestoreCloneAndStamp(string cloneId);

        /// <summary>
        /// The layer's properties are being edited, from the begin to the finish.
        /// </summary>
        void BeginEditLayerProperties(string layerId);

        void FinishEditLayerProperties(string layerId);

        void SetShowMask(bool showMask);

        string ClearMask();

        string FillMask();

        string InvertMask();

        void SetShowHotPixels(bool isShow);

        void SetShowColdPixels(bool isShow);

        /// <summary>
        /// Draws a linear gradient into the mask through the point, turned by the rotation.
        /// </summary>
        void AppendGradient(float blend, Offset point, float rotation, bool applyToPreview, bool subtract);

        /// <summary>
        /// Draws a radial gradient into the mask: its centre and radii in image pixels, its rotation
        /// in degrees, the ratio of its width to its height.
        /// </summary>
        void AppendRadialGradient(Offset point, float rotation, float innerRadius, float outerRadius, float aspectRatio, bool invert, bool applyToPreview);

        /// <summary>
        /// Drawing into the layer's own mask, from the begin to the finish.
        /// </summary>
        void BeginDrawingForLayer(string layerId);

        /// <summary>
        /// Drawing into the mask of an edit of a layer, from the begin to the finish.
        /// </summary>
        void BeginDrawingForEdit(string editId, string layerId);

        void FinishDrawing();

        void CopyMask();

        void PasteMask();

        /// <summary>
        /// With justMask set, the settings only go to the mask, not to the preview.
        /// </summary>
        void AppendLuminosity(LuminositySettings settings, bool justMask);

        void ResetLuminosity();

        LuminositySettings CalculateLuminosityBrackets(string layerId, IntPoint point);

        SelectedPixel GetColorForPickedPoint(string layerId, IntPoint point);

        void SetColorSelectionColor(PixelRGBFloat color, bool applyToPreview);

        /// <summary>
        /// The range is a fraction, from 0 to 1.
        /// </summary>
        void SetColorSelectionRange(float range, bool applyToPreview);

        void ResetColorSelection();

        void ToggleObjectAtPoint(Offset point);

        void PreviewObjectAtPoint(Offset point);

        void CancelMaskingPreview();

        /// <summary>
        /// Builds the luminosity and colour selection masks; each tells with its event whether it could.
        /// </summary>
        void InitLuminosityMasking();

        event Action<bool> LuminosityMaskInitialized;

        void InitColorSelection();

        event Action<bool> ColorSelctionMaskInitialized;

        /// <summary>
        /// Object selection at a point: the preview mode starts and finishes around it.
        /// </summary>
        void StartDetectSAMPreview();

        void FinishSAMPreviewMode();

        event Action<bool> SmartObjectMaskInitialized;

        /// <summary>
        /// Asks the engine for the objects it finds; they come with AiMaskingObtained.
        /// </summary>
        void ObtainAiMasking();

        event Action<IReadOnlyCollection<AIMaskingObject>> AiMaskingObtained;

        /// <summary>
        /// Adds a found object to the current edit's mask.
        /// </summary>
        void AddObjectMask(AIMaskingObject maskingObject);

        /// <summary>
        /// Takes a found object out of the current edit's mask.
        /// </summary>
        void TakeAwayObjectMask(AIMaskingObject maskingObject);

        void HasAiObject(AIMaskingObject maskingObject);

        event Action<bool> HasAiObjectObtained;

        void StartBackgroundRemovalPreview();

        event Action<IReadOnlyCollection<AIMaskingObject>> BackgroundRemovalObtained;

        void RemoveBackgroundForObject(AIMaskingObject maskingObject);

        void RemoveBackgroundForMask();

        event Action BackgroundRemoved;

        event Action MaskBackgroundRemoved;

        void SetRefinementMode(RefinementMode mode);

        void SetTransparentBackground(bool isTransparent);

        /// <summary>
        /// Sets a value of the current edit, against its previous value; a stored value records a
        /// history step, a preview does not.
        /// </summary>
        void SetEffectParameter(string effectName, string paramName, float newValue, float oldValue, bool isPreview = false);

        /// <summary>
        /// The same with the effect's optional data (a file, curve points...) against its previous data.
        /// </summary>
        void SetEffectParameter(string effectName, string paramName, float newValue, float oldValue, object newOptionalData, object oldOptionalData, bool isPreview);

        void SetEffectParameters(List<Tuple<string, string, float>> parameters, List<Tuple<string, string, float>> oldParameters, bool isPreview);

        bool IsCurrentLayerInRawMode { get; }

        /// <summary>
        /// The current layer's edits: a new one for the tool, the current one removed or reset,
        /// the inactive ones dropped.
        /// </summary>
        Layers.Edits.IEditModel CreateEdit(ToolDescription toolDescription);

        void RemoveCurrentEdit();

        void ResetCurrentEdit(string layerId);

        void RemoveInactiveEdits();

        /// <summary>
        /// Tells the engine that a tool starts or stops working on the layer's edit.
        /// </summary>
        void PreProcessTool(ToolDescription toolDescription, string layerId, string editId);

        void CancelProcessTool(ToolDescription toolDescription, string layerId, string editId);

        /// <summary>
        /// While stopped, DumpState writes no state.
        /// </summary>
        void StartDumpStates();

        void StopDumpStates();

        void DisableHighResolution();

        void EnableHighResolution();

        /// <summary>
        /// Records a history step of the current edit with its undo and redo.
        /// </summary>
        void RecordEditAction(Func<Task> undo, Func<Task> redo);

        /// <summary>
        /// Asks the engine to write the image's state, to be saved when isNeedSave; gives the
        /// dump's number, or 0 while dumps are stopped.
        /// </summary>
        IReadOnlyCollection<ILayerModel> GetLayers();

        void SetCurrentLayer(ILayerModel layer);

        void SetCurrentEdit(Layers.Edits.IEditModel currentEdit);

        /// <summary>
        /// Moves a layer from one place in the order to another, as a history step.
        /// </summary>
        void MoveLayers(int sourceIdx, int destinationId);

        int DumpState(bool isNeedSave = false);

        /// <summary>
        /// Records a step that returns the current edit to the state stored before; stepReached
        /// is told once a redo (true) or an undo (false) of the step has restored its state.
        /// </summary>
        void RecordRestoreEdit(string oldEditStateId, Action<bool> stepReached = null);

        /// <summary>
        /// The white balance that makes the picked point neutral.
        /// </summary>
        TemperatureTint GetWhiteBalanceForPickedPoint(string layerId, IntPoint point);

        /// <summary>
        /// Marks the named paid tools as locked in the image's edits.
        /// </summary>
        void SetLockedPaidTools(IEnumerable<string> lockedTools);

        /// <summary>
        /// Resets the layer's edits.
        /// </summary>
        void ResetLayer(ILayerModel layer);

        void FinishCurrentEdit(string layerId);

        /// <summary>
        /// Whether the current layer's edits were discarded and the image is not in its original state.
        /// </summary>
        bool IsCurrentLayerDiscardedEdits();

        /// <summary>
        /// Adds a layer of the image file over the others.
        /// </summary>
        void CreateLayer(string filePath, float opacity, IMiplBlendMode miplBlendMode, ScaleMode scaleMode);

        void RemoveLayer(string layerId, string name);

        void DuplicateLayer(string layerId, string name);

        /// <summary>
        /// Saves the image's edits as a preset; PresetCreated tells when it is written.
        /// </summary>
        void CreatePreset(SavePresetSettings settings);

        /// <summary>
        /// Applies the preset file at the settings' amount as one history step; the locked tools keep their edits.
        /// </summary>
        void ApplyWhitePreset(PresetSettings settings, IEnumerable<string> lockedTools);
    

        string MiplImageId { get; }

        bool IsComposerInProgress { get; }

        IPresetPreviewGenerator PresetPreviewGenerator { get; set; }

        event Action<RenderImageArgs> ImageDataChanged;

        event Action<RenderImageArgs> LowImageDataChanged;

        event Action<IImageHistogram> HistogramChanged;

        event Action<ICommonImageInfo> DepthMaskChanged;

        event Action LayerReseted;

        event Action CurrentEditChanged;

        event Action<CurrentLayerChangedEventArgs> CurrentLayerChanged;

        event Action<string> LayerEnabled;

        event Action<string> LayerDisabled;

        event Action<PresetInfo> PresetCreated;

        /// <summary>
        /// Whether the image has any edit.
        /// </summary>
        bool IsAnyChangesExist();

        event Action PresetApplied;

        event Action<ProcessingStatusEnum, string> PresetApplyingStatusChanged;

        event Action<string> EditRemoved;

        event Action<string> EditResurrect;

        event Action CropChanged;

        void CleanComposer();

        void UpdatSavedImageState();

        void CancelRender();

        void ShutDown();

        void ForceShutDown();

        Task SaveLastStateAsync();

        void RaiseUpdateComposer();

        bool IsRenderVisibleRect(IntRect renderRect);

        void ReinitRender();

        /// <summary>
        /// Draws the image file over the exported and shown image; an empty path removes the
        /// watermark. WatermarkApplied tells when it is rendered.
        /// </summary>
        void AddImageWatermark(string imagePath, WatermarkSettings settings);

        void AddTextWatermark(string text, WatermarkFontSettings fontSettings, WatermarkSettings settings);

        /// <summary>
        /// Moves, sizes and blends the watermark already added.
        /// </summary>
        void SetWatermarkSettings(WatermarkSettings settings);

        event System.Action WatermarkApplied;

        /// <summary>
        /// Renders the image at the size for export; the image comes with ExportRequested.
        /// </summary>
        void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, System.Threading.CancellationTokenSource tokenSource = null);

        void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, System.Threading.CancellationTokenSource tokenSource, SharpenTypes sharpenType);

        event Action<IExportImageInfo> ExportRequested;

        /// <summary>
        /// Whether a DNG export succeeded, with the engine's performance log.
        /// </summary>
        event Action<bool, string> ExportStatusRequested;

        void ExportCurrentImageToDNG(string path, int rating, System.Threading.CancellationTokenSource tokenSource = null);

        /// <summary>
        /// The amount of the preset applied to the image, or none when no preset is applied.
        /// </summary>
        float? GetPresetAmount();

        /// <summary>
        /// Keeps the current state, to which a preset's undo goes back.
        /// </summary>
        void CacheCurrentState();

        /// <summary>
        /// Fits the vignette made after the crop to the layer's new placement.
        /// </summary>
        void UpdatePostCropVignette(string layerId);

        void DisableLayer(string layerId, string name);

        void EnabledLayer(string layerId, string name);

        bool MergeLayers(System.Collections.Generic.List<string> layerIds);

    }
}
