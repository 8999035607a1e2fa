/*
 * Wraps one MiplImageProcessor behind the processing interface. Queued operations go into a
 * RenderQueueProcessing built over this object, which later calls back into these methods; most of
 * them forward straight to the processor held in _processor. Rendering reads that processor,
 * scales the result when asked, reports start and finish through the callbacks, and records the
 * region it covered for GetUpdateRect. The brush and clone-and-stamp calls only collect stroke
 * points in one list, which every start, finish, cancel and reset empties. SetMiplProcessor can
 * swap the processor at any time, so each forwarded call reaches whichever processor was set last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Size = System.Drawing.Size;

namespace Common.Core.Processing
{
    /// <summary>
    /// One processing of a document: a queue of operations run in order on a thread of its own
    /// against the engine's processor. The editor keeps several, one for each view (fit to
    /// screen, zoom, low resolution, main), each with its copy of the processor.
    /// </summary>
    public class Processing : IProcessingExtended
    {
        /// <summary>
        /// Built in the constructor over this object, so queued operations call back into the
        /// methods below. Its stop and failure events are the only things that set
        /// IsProcessingStopped and raise OperationFailed.
        /// </summary>
        private readonly RenderQueueProcessing _queue;
        /// <summary>
        /// IDs of layouts added through SetRenderMask. Because it is a set, adding an ID twice or
        /// removing one that was never added changes nothing.
        /// </summary>
        private readonly HashSet<uint> _renderMasks = new HashSet<uint>();
        /// <summary>
        /// The points of the strokes of the brush or stamp being painted.
        /// </summary>
        private readonly List<(double X, double Y)> _strokes = new List<(double X, double Y)>();
        /// <summary>
        /// Never null, because SetEffectContext replaces a null argument with an empty dictionary.
        /// It holds the caller's dictionary itself, not a copy.
        /// </summary>
        private Dictionary<uint, IMiplImage> _effectContext = new Dictionary<uint, IMiplImage>();
        /// <summary>
        /// Not readonly: SetMiplProcessor replaces it, and every forwarding method reads the field
        /// again, so calls made after a swap reach the new processor.
        /// </summary>
        private MiplImageProcessor _processor;
        /// <summary>
        /// Invoked after each SetMiplProcessor. It stays null until
        /// SetMiplImageProcessorUpdateCallback sets it, and each new callback replaces the previous
        /// one.
        /// </summary>
        private Action _processorUpdated;
        /// <summary>
        /// Written only by Render, from the settings' ProcessingROI, or Rectangle.Empty when the
        /// render setting carries no processor settings.
        /// </summary>
        private Rectangle _updateRect;
        /// <summary>
        /// Set by CreateMiplBrushController and set back to 0 by ResetBrush.
        /// </summary>
        private uint _brushLayerID;
        /// <summary>
        /// Set by CreateMiplCloneAndStampController and set back to 0 by ResetCloneAndStampBrush.
        /// </summary>
        private uint _cloneAndStampLayerID;
        /// <summary>
        /// Set by ShowMaskLayerInResult; it stays null until the first call.
        /// </summary>
        private uint? _maskShownInResult;

        public Processing(ProcessingTypeEnum processingType, ProcessingSettings settings)
            : this(new MiplImageProcessor(), processingType, settings)
        {
        }

        public Processing(MiplImageProcessor processor, ProcessingTypeEnum processingType, ProcessingSettings settings)
        {
            // A null processor fails here, at construction, rather than at the first forwarded
            // call.
            _processor = processor ?? throw new ArgumentNullException(nameof(processor));
            ProcessingType = processingType;
            Settings = settings;
            // The handlers hooked next turn the queue's stop event into IsProcessingStopped and
            // its failure event into the OperationFailed callback.
            _queue = new RenderQueueProcessing(this);
            _queue.QueueStopped += OnQueueStopped;
            _queue.OperationFailed += OnOperationFailed;
        }

        public ProcessingSettings Settings { get; }

        #region IProcessing

        public ProcessingTypeEnum ProcessingType { get; }

        /// <summary>
        /// A new value for each instance, so two processings with the same type and settings can
        /// still be told apart.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        public bool IsProcessingStopped { get; private set; }

        public Action<IRenderSetting> RenderStarted { get; set; }

        public Action<IRenderResult> RenderFinished { get; set; }

        public Action<IProcessing> ProcessingStopped { get; set; }

        public Action<IPropagateExceptionEventArgs<IDisposable>> OperationFailed { get; set; }

        public void EnqueueOperation(ProcessingOperation operation) => _queue.Enqueue(operation);

        /// <summary>
        /// Plain operations return nothing to the caller; this overload returns the task that
        /// carries the waitable operation's result.
        /// </summary>
        public Task<T> EnqueueOperationAsync<T>(ProcessingOperationWaitable<T> operation) => _queue.Enqueue(operation);

        public void EnqueueOperations(IEnumerable<ProcessingOperation> operations) => _queue.Enqueue(operations);

        /// <summary>
        /// The region of the image the last render covered.
        /// </summary>
        public Rectangle GetUpdateRect() => _updateRect;

        public void SetRenderMask(uint idLayout, bool isRenderMask)
        {
            if (isRenderMask)
            {
                _renderMasks.Add(idLayout);
            }
            else
            {
                _renderMasks.Remove(idLayout);
            }
        }

        /// <summary>
        /// Replaces any earlier callback. Passing null stops the notifications, because the
        /// callback is invoked with a null check.
        /// </summary>
        public void SetMiplImageProcessorUpdateCallback(Action action) => _processorUpdated = action;

        /// <summary>
        /// Takes no more operations; the queue runs what it holds and then reports the stop.
        /// </summary>
        public void StopProcessing() => _queue.StopProcessing();

        /// <summary>
        /// Disposing does nothing beyond StopProcessing.
        /// </summary>
        public void Dispose() => StopProcessing();

        #endregion

        #region Layers and effects

        /// <summary>
        /// AddLayer takes the new ID, an image, an ID to insert after and a parent ID, in that
        /// order. An adjustment layer passes null for the last three, an image layer passes its
        /// image, and a filter passes its parent.
        /// </summary>
        public void AddAdjustmentLayer(uint idLayer) => _processor.AddLayer(idLayer, null, null, null);

        public void AddAdjustmentLayer(uint idLayer, uint insertAfterId) => _processor.AddLayer(idLayer, null, insertAfterId, null);

        public void SetImageAsOriginal(MiplImageData miplImage) => _processor.SetOriginal(miplImage);

        public void AddImageLayer(IMiplImage miplImage, uint idLayer) => _processor.AddLayer(idLayer, miplImage, null, null);

        public void AddImageLayer(IMiplImage miplImage, uint idLayer, AddLayerParameters parameters) => AddImageLayer(miplImage, idLayer);

        public void SetImageMappingMode(uint layerId, ImageMappingModes imageMappingMode, bool ignoreRotation) =>
            _processor.SetImageMappingMode(layerId, imageMappingMode);

        public void AddFilterLayer(uint idParentLayer, uint idLayer) => _processor.AddLayer(idLayer, null, null, idParentLayer);

        /// <summary>
        /// The trailing true is the only difference from AddFilterLayer.
        /// </summary>
        public void AddFilterLayerFirstChild(uint idParentLayer, uint idLayer) => _processor.AddLayer(idLayer, null, null, idParentLayer, true);

        public void RemoveLayer(uint idLayer) => _processor.RemoveLayer(idLayer);

        /// <summary>
        /// In the processor a filter is a layer with a parent, so the same RemoveLayer call serves
        /// both; MoveFilter below does the same with MoveLayer.
        /// </summary>
        public void RemoveFilter(uint idFilter) => _processor.RemoveLayer(idFilter);

        public void AddEffect(IMiplImage image, uint idLayer, uint idEffect, string nameEffect) => _processor.AddEffect(idLayer, idEffect, nameEffect);

        public void SetEffectParameter(uint idLayer, uint idEffect, string nameParameter, float value) =>
            _processor.SetEffectParameter(idLayer, idEffect, nameParameter, value);

        public void SetParameterOptionalData(uint idLayer, uint idEffect, string nameParameter, object optionalData) =>
            _processor.SetParameterOptionalData(idLayer, idEffect, nameParameter, optionalData);

        /// <summary>
        /// The image of each layer the effects work on.
        /// </summary>
        public void SetEffectContext(Dictionary<uint, IMiplImage> pairs) => _effectContext = pairs ?? new Dictionary<uint, IMiplImage>();

        public void RemoveEffect(uint idLayer, uint idEffect) => _processor.RemoveEffect(idLayer, idEffect);

        public List<IMiplParameter> GetEffectParameters(uint idLayer, uint idEffect) => _processor.GetEffectParameters(idLayer, idEffect);

        public void MoveLayer(uint idLayer, uint idMovedOver) => _processor.MoveLayer(idLayer, idMovedOver);

        public void MoveFilter(uint idFilter, uint idMovedOver) => _processor.MoveLayer(idFilter, idMovedOver);

        public int GetLayerPosition(uint idLayer) => _processor.GetLayerPosition(idLayer);

        public void ResetFilterParameters(uint idFilter) => _processor.ResetFilterParameters(idFilter);

        public void RemoveAllAboveLayer(uint idLayer) => _processor.RemoveAllAboveLayer(idLayer);

        public bool IsLayerEnabled(uint idLayer) => _processor.IsLayerEnabled(idLayer);

        /// <summary>
        /// A layer blends with the ones below unless it is opaque and blends normally.
        /// </summary>
        public bool IsLayerNeedBlend(uint idLayer) =>
            _processor.GetLayerOpacity(idLayer) < 1 || _processor.GetBlendMode(idLayer) != MiplBlendMode.Normal;

        /// <summary>
        /// Finding the sky takes the engine's image analysis, which the stand-in engine lacks.
        /// </summary>
        public bool IsLayerHasSky(uint idLayer) => false;

        public void SetLayerEnabled(uint idLayer, bool enabled) => _processor.SetLayerEnabled(idLayer, enabled);

        public void SetLayerOpacity(uint idLayer, float opacity) => _processor.SetLayerOpacity(idLayer, opacity);

        public void SetFiltersAmount(uint idLayer, float amount) => _processor.SetFiltersAmount(idLayer, amount);

        public uint GetLayerLevel(uint idLayer) => _processor.GetLayerLevel(idLayer);

        public float GetLayerOpacity(uint idLayer) => _processor.GetLayerOpacity(idLayer);

        public void SetBlendMode(uint layerID, MiplBlendMode blendMode) => _processor.SetBlendMode(layerID, blendMode);

        /// <summary>
        /// An empty size keeps the result's own width and height. Otherwise the whole image is
        /// scaled to the given size, for example from 4000x3000 to 800x600. Returns null when the
        /// processor has no result image.
        /// </summary>
        public IMiplImage GetCurrentImage(Size size)
        {
            var result = _processor.GetResultImage();
            return result == null ? null : new MiplImage(MiplImageProcessor.Scale(result, new Rectangle(0, 0, result.Width, result.Height), size.IsEmpty ? new Size(result.Width, result.Height) : size));
        }

        public IMiplImage GetCurrentCroppedImage()
        {
            // Renders again with only the crop applied, instead of reading the last result as
            // GetCurrentImage does.
            var result = _processor.Render(new ImageProcessorSettingsWrapper { IsApplyCrop = true });
            return result == null ? null : new MiplImage(result);
        }

        /// <summary>
        /// The stand-in engine caches no renders.
        /// </summary>
        public void ClearCache()
        {
        }

        public void SetCropDescription(ICropAdjustment cropAdjustment)
        {
            // A null adjustment clears the crop: an empty rectangle and an angle of 0.
            _processor.CropRect = cropAdjustment == null ? Rectangle.Empty : new Rectangle(cropAdjustment.CropLocation, cropAdjustment.CropSize);
            _processor.CropAngle = cropAdjustment?.CropAngle ?? 0;
        }

        #endregion

        #region Render

        public void SetMiplProcessor(MiplImageProcessor processor)
        {
            _processor = processor ?? throw new ArgumentNullException(nameof(processor));
            // Invoked after the field is set, so the callback already sees the new processor.
            _processorUpdated?.Invoke();
        }

        public MiplImageProcessor CopyMiplImageProcessor() => _processor.Copy();

        public MiplImageProcessor CopyMiplImageProcessorForPreview(List<string> noRenderEffectsNames) => _processor.CopyForPreview(noRenderEffectsNames);

        /// <summary>
        /// Renders what the setting asks for and reports the start and the result.
        /// </summary>
        public IRenderResult Render(long operationID, RenderSetting renderSetting)
        {
            // Raised before the processor renders, so listeners hear of the render even if Render
            // then throws.
            RenderStarted?.Invoke(renderSetting);
            var settings = renderSetting.ImageProcessorSettings;
            var image = _processor.Render(settings);
            // Scaling is skipped when the render returned null; an empty ImageResultSize keeps the
            // render's own size.
            if (image != null && !renderSetting.ImageResultSize.IsEmpty)
            {
                image = MiplImageProcessor.Scale(image, new Rectangle(0, 0, image.Width, image.Height), renderSetting.ImageResultSize);
            }

            // Recorded even when the render returned null, so GetUpdateRect always gives the
            // region last asked for.
            _updateRect = settings?.ProcessingROI ?? Rectangle.Empty;
            var result = new RenderResult(operationID)
            {
                ProcessingType = ProcessingType,
                ProcessingRender = renderSetting.ProcessingRender,
                ImageCurrent = CreateImageVary(image, renderSetting)
            };
            // Runs only when the flags include RenderOriginal and the processor holds an original.
            if ((renderSetting.ProcessingRender & ProcessingRenderEnum.RenderOriginal) != 0 && _processor.Original != null)
            {
                var original = _processor.Original;
                // The original is scaled to the current image's size so the two line up pixel for
                // pixel; for example, a 6000x4000 original is scaled to match a 1500x1000 render.
                // With no render, the original keeps its own size.
                var size = image == null ? new Size(original.Width, original.Height) : new Size(image.Width, image.Height);
                // Wrapped the same way as the current image, with the same region and flip-rotate
                // info.
                result.ImageOriginal = CreateImageVary(MiplImageProcessor.Scale(original, new Rectangle(0, 0, original.Width, original.Height), size), renderSetting);
            }

            // Raised with the same object that is returned.
            RenderFinished?.Invoke(result);
            return result;
        }

        public void ShowMaskLayerInResult(uint idLayer) => _maskShownInResult = idLayer;

        public IMiplImage GetCurrentImage(RenderSetting renderSetting)
        {
            // Unlike Render, this raises no callbacks, does no scaling and leaves _updateRect
            // unchanged.
            var image = _processor.Render(renderSetting.ImageProcessorSettings);
            return image == null ? null : new MiplImage(image);
        }

        private ImageVary CreateImageVary(MiplImageData image, RenderSetting renderSetting)
        {
            // Both rectangles of the ImageVary get the same region, which is Empty when there are
            // no processor settings. A null image gives a ResultSize of Size.Empty.
            var region = renderSetting.ImageProcessorSettings?.ProcessingROI ?? Rectangle.Empty;
            return new ImageVary(region, region, renderSetting.FlipRotateInfo)
            {
                MiplImage = image,
                ResultSize = image == null ? Size.Empty : new Size(image.Width, image.Height)
            };
        }

        #endregion

        #region Brush

        /// <summary>
        /// Binds the brush to a layer and drops any points left over from earlier strokes.
        /// </summary>
        public void CreateMiplBrushController(uint idLayer)
        {
            _brushLayerID = idLayer;
            _strokes.Clear();
        }

        /// <summary>
        /// Shares the processor's BrushSetting with SetCloneAndStampBrushSetting, so the later of
        /// the two calls wins. The two brush-mode setters likewise share BrushMode.
        /// </summary>
        public void SetBrushSetting(BrushSettingWrapper brushSetting) => _processor.BrushSetting = brushSetting;

        public void SetMaskSetting(MaskSettingWrapper brushSetting) => _processor.MaskSetting = brushSetting;

        /// <summary>
        /// The stand-in engine keeps the density and feather as they are set.
        /// </summary>
        public void ForceDensityFeatherApplying()
        {
        }

        public void SetBrushMode(BrushModeEnum brushMode) => _processor.BrushMode = brushMode;

        public void StartBrush() => _strokes.Clear();

        /// <summary>
        /// Points are appended in call order and kept until the next start, finish, cancel or
        /// reset. Clone-and-stamp uses the same list, so the two tools must not be stroked at the
        /// same time.
        /// </summary>
        public void Stroke(System.Windows.Point point) => _strokes.Add((point.X, point.Y));

        /// <summary>
        /// Ends the strokes. The stand-in engine paints nothing into the mask.
        /// </summary>
        public void FinishBrush() => _strokes.Clear();

        public void CancelBrush() => _strokes.Clear();

        public void ResetBrush()
        {
            _strokes.Clear();
            // Clears both the collected points and the layer ID.
            _brushLayerID = 0;
        }

        /// <summary>
        /// The stand-in engine blends nothing, so there is nothing to blend again.
        /// </summary>
        public void SetLayerNeedReblend(uint layerID)
        {
        }

        /// <summary>
        /// The same as GetCurrentImage with an empty size: the last result at full size.
        /// </summary>
        public IMiplImage PrepareCloneAndStamp() => GetCurrentImage(Size.Empty);

        public IMiplImage PrepareCloneAndStamp(Rectangle imageProcessingRect, Size imageResultSize, bool applyCrop)
        {
            // Renders only the given region at the given size, with or without the crop.
            // PrepareErase with the same arguments uses this method too.
            var image = _processor.Render(new ImageProcessorSettingsWrapper { ProcessingROI = imageProcessingRect, ProcessingSize = imageResultSize, IsApplyCrop = applyCrop });
            return image == null ? null : new MiplImage(image);
        }

        public void CreateMiplCloneAndStampController(uint idLayer)
        {
            _cloneAndStampLayerID = idLayer;
            _strokes.Clear();
        }

        public void SetCloneAndStampBrushSetting(BrushSettingWrapper brushSetting) => _processor.BrushSetting = brushSetting;

        public void SetCloneAndStampBrushMode(BrushModeEnum brushMode) => _processor.BrushMode = brushMode;

        /// <summary>
        /// Setting the clone point empties the list; stamp points and strokes after it are
        /// appended.
        /// </summary>
        public void SetClonePoint(System.Windows.Point point) => _strokes.Clear();

        public void SetStampPoint(System.Windows.Point point) => _strokes.Add((point.X, point.Y));

        public void StartCloneAndStampBrush() => _strokes.Clear();

        public void StrokeCloneAndStamp(System.Windows.Point point) => _strokes.Add((point.X, point.Y));

        public void PreviewCloneAndStamp(System.Windows.Point point)
        {
        }

        public void CancelPreviewCloneAndStamp()
        {
        }

        public void FinishCloneAndStampBrush() => _strokes.Clear();

        public void CancelCloneAndStampBrush() => _strokes.Clear();

        public void ResetCloneAndStampBrush()
        {
            _strokes.Clear();
            // Clears both the collected points and the layer ID.
            _cloneAndStampLayerID = 0;
        }

        /// <summary>
        /// The stamped layer's image: the stand-in engine stamps nothing, so it is the image as
        /// rendered.
        /// </summary>
        public IMiplImage GetCloneAndStampFullResult() => GetCurrentImage(Size.Empty);

        #endregion

        #region Gradients and transform

        /// <summary>
        /// The stand-in engine draws no gradients into masks.
        /// </summary>
        public void ApplyLinearGradient(LinearGradientSettingWrapper setting, bool isPreview)
        {
        }

        public void ApplyRadialGradient(RadialGradientSettingWrapper setting, bool isPreview)
        {
        }

        public void SetImageOrientation(ImageOrientationEnum imageOrientationEnum) => _processor.Orientation = imageOrientationEnum;

        /// <summary>
        /// The layer's image and the image rendered behind it.
        /// </summary>
        public TransformImages PrepareTransform(uint layerID, ImageProcessorSettingsWrapper foregroundSettings,
            ImageProcessorSettingsWrapper backgroundSettings, FlipRotateInfo flipRotateInfo)
        {
            // Null when the processor gives no image for the layer.
            var foreground = _processor.GetLayerImage(layerID)?.GetImageData();
            // A render under the given background settings, at whatever size those settings
            // produce.
            var background = _processor.Render(backgroundSettings);
            return new TransformImages
            {
                Foreground = foreground?.GetImage(foregroundSettings?.ProcessingSize ?? Size.Empty),
                Background = background?.GetImage(Size.Empty)
            };
        }

        /// <summary>
        /// affineTransform must not be null, because its Matrix is read here.
        /// </summary>
        public void SetTransformMatrix(uint layerID, AffineTransformWrapper affineTransform) => _processor.SetTransformMatrix(layerID, affineTransform.Matrix);

        public Matrix? GetTransformMatrix(uint idLayer, bool matrixForDoc) => _processor.GetTransformMatrix(idLayer);

        #endregion

        #region Masks

        public List<byte> GetMask(uint layerID) => _processor.GetMask(layerID);

        public void SetMask(uint layerID, List<byte> compressedMask) => _processor.SetMask(layerID, compressedMask);

        public void ClearMask(uint layerID) => _processor.ClearMask(layerID);

        public void RemoveMask(uint layerID) => _processor.RemoveMask(layerID);

        public void FillMask(uint layerID) => _processor.FillMask(layerID);

        public void CreateMaskWithSize(uint layerID, float value) => _processor.CreateMaskWithSize(layerID, value);

        public void InvertMask(uint layerID) => _processor.InvertMask(layerID);

        public void CopyMask(uint layerID) => _processor.CopyMask(layerID);

        public void PasteMask(uint layerID) => _processor.PasteMask(layerID);

        /// <summary>
        /// A small grey picture of the mask: white shows, black hides; a layout without a mask shows
        /// white.
        /// </summary>
        public BitmapSource GetMaskThumbnail(uint idLayer, FlipRotateInfo flipRotateInfo)
        {
            const int side = 64;
            var mask = _processor.GetMask(idLayer);
            // One value fills the whole thumbnail: the mean of the mask bytes, truncated by the
            // cast. For example, bytes 0 and 255 average 127.5 and give 127. A null or empty mask
            // gives 255.
            var value = mask == null || mask.Count == 0 ? (byte)255 : (byte)mask.Average(item => item);
            var pixels = Enumerable.Repeat(value, side * side).ToArray();
            // Gray8 uses one byte per pixel, so a row's stride equals its width of 64, and the
            // array holds 64 × 64 = 4096 bytes.
            var thumbnail = BitmapSource.Create(side, side, 96, 96, PixelFormats.Gray8, null, pixels, side);
            // Frozen so the bitmap can be used on threads other than the one that made it; the
            // queue runs on a thread of its own.
            thumbnail.Freeze();
            return thumbnail;
        }

        /// <summary>
        /// This setting and the two overlay setters after it apply to the whole processor, not to
        /// one layer.
        /// </summary>
        public void SetShowHotPixels(bool show) => _processor.ShowHotPixels = show;

        public void SetShowColdPixels(bool show) => _processor.ShowColdPixels = show;

        public void SetOverlayPixelsType(OverlayPixelsTypeEnum pixelsType) => _processor.OverlayPixelsType = pixelsType;

        public MiplMaskEmptyParameters GetMaskEmptyParameters(uint layerID) => _processor.GetMaskEmptyParameters(layerID);

        public IMiplImage PrepareErase() => GetCurrentImage(Size.Empty);

        /// <summary>
        /// Erasing is prepared exactly like clone-and-stamp, with the same render at the same
        /// settings.
        /// </summary>
        public IMiplImage PrepareErase(Rectangle imageProcessingRect, Size imageResultSize, bool applyCrop) =>
            PrepareCloneAndStamp(imageProcessingRect, imageResultSize, applyCrop);

        /// <summary>
        /// The layer with the masked area erased: the stand-in engine erases nothing, so the layer's
        /// image comes back as it is.
        /// </summary>
        public IMiplImage Erase(uint operateOnLayerID, ImageInpaintProgressDelegate progress = null)
        {
            // Progress is reported once, with the value 1, before the image is fetched.
            progress?.Invoke(1);
            // Falls back to the whole result image when the layer has no image.
            var image = _processor.GetLayerImage(operateOnLayerID)?.GetImageData() ?? _processor.GetResultImage();
            return image == null ? null : new MiplImage(image);
        }

        public IMiplMaskImage GetLuminosityMask()
        {
            var image = _processor.GetResultImage();
            // Null when there is no result image yet.
            return image == null ? null : MiplMaskImage.FromLuminosity(image);
        }

        /// <summary>
        /// The mask is compressed before it reaches the processor; a null mask is passed on as
        /// null.
        /// </summary>
        public void SetMask(uint layerId, IMiplMaskImage mask) => _processor.SetMask(layerId, mask?.CompressMaskData());

        #endregion

        #region Export and canvas

        public void ExportImage(MiplExportParameters parameters, ImageProcessorSettingsWrapper imageProcessorSettings)
        {
            // A null render writes no file and raises nothing.
            var image = _processor.Render(imageProcessorSettings);
            if (image != null)
            {
                // The wrapper is disposed once the write ends, whether or not the write throws.
                using (var miplImage = new MiplImage(image))
                {
                    MiplImageReader.WriteImageToFile(miplImage, parameters);
                }
            }
        }

        /// <summary>
        /// The stand-in engine writes the flattened image: the layers end in the same file.
        /// </summary>
        public void ExportImage(MiplExportParameters parameters, ImageProcessorSettingsWrapper imageProcessorSettings, List<ILayer> layers) =>
            ExportImage(parameters, imageProcessorSettings);

        /// <summary>
        /// Sets the same Orientation property as SetImageOrientation, so the later of the two calls
        /// wins.
        /// </summary>
        public void SetBrushImageOrientation(ImageOrientationEnum imageOrientation) => _processor.Orientation = imageOrientation;

        /// <summary>
        /// Renders of the stand-in engine end at once, so any can be given up.
        /// </summary>
        public bool GetCanAbortRendering() => true;

        public void AbortProcessing()
        {
        }

        /// <summary>
        /// The stand-in engine has no canvas apart from the layers' images, which keep their sizes.
        /// </summary>
        public void ChangeCanvasSize(Size oldCanvasSize, List<ILayer> textureLayers)
        {
        }

        #endregion

        private void OnQueueStopped()
        {
            // The flag is set before the callback runs, so the handler already sees
            // IsProcessingStopped as true.
            IsProcessingStopped = true;
            ProcessingStopped?.Invoke(this);
        }

        private void OnOperationFailed(Exception exception)
        {
            // Wraps the exception with this processing as the model, so a listener can tell which
            // processing failed.
            OperationFailed?.Invoke(new PropagateProcessingExceptionEventArgs { Exception = exception, Model = this });
        }
    }
}
