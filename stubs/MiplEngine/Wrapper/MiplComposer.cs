// Stand-in for the engine wrapper's composer (part of the image engine's wrapper, not rebuilt): it
// opens the image through the stand-in engine, keeps in memory what is set (layers and their order, edits,
// stored states with their crop and preset, masks (MiplComposer.Masks.cs), crop, context, colour profile,
// locked tools) and gives it back. It renders no effect (an export is the top image layer, cut and scaled;
// the histogram is that image's, see MiplComposer.History.cs), finds no objects and loads no ML framework.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;
using ImageProcessing;

namespace MiplWrapper
{
    /// <summary>
    /// An image document of the engine: its layers, edits, masks and settings.
    /// </summary>
    public sealed partial class MiplComposer : BaseComposer
    {
        private readonly MiplApi _api = new MiplApi();
        private readonly string _miplImageId = Guid.NewGuid().ToString();
        private readonly Dictionary<string, (List<MiplLayer> Layers, ICropAdjustment Crop, PresetSettings Preset)> _states = new();
        private readonly Dictionary<string, MiplLayer> _removedLayers = new();
        private readonly Dictionary<string, object> _stored = new();
        private List<MiplLayer> _layers = new();
        private List<string> _layersToMerge;
        private ICropAdjustment _crop;
        private PresetSettings _preset;
        private string _mode;

        public MiplComposer(bool isExportComposer)
        {
            _api.SetProcessingMode(isExportComposer);
        }

        public string ImagePath { get; private set; }
        public string ColorProfile { get; private set; }
        public string ImageGuid { get; private set; }
        public ImageContext Context { get; private set; }
        public IReadOnlyCollection<string> LockedTools { get; private set; } = Array.Empty<string>();
        public IReadOnlyList<ILayer> Layers => _layers;
        public BrushModesEnum BrushMode { get; private set; }
        public bool IsMaskShown { get; private set; }
        public bool ShowHotPixels { get; private set; }
        public bool ShowColdPixels { get; private set; }
        public bool IsTransparentBackground { get; private set; }

        /// <summary>
        /// Reads the size of an image through the engine; a file it can't read throws.
        /// </summary>
        internal static unsafe IntSize ReadImageSize(string imagePath)
        {
            mipl.Image* image;
            mipl.ImageReaderErrorCode code = mipl.Engine.ReadImage(imagePath, 0, &image);
            if (code == mipl.ImageReaderErrorCode.IR_FILE_NOT_EXIST)
                throw new FileNotFoundException("The image does not exist.", imagePath);
            if (code != mipl.ImageReaderErrorCode.IR_OK)
                throw new InvalidDataException($"The image can't be read: {code}.");
            var size = new IntSize(image->Width, image->Height);
            mipl.Engine.DestroyImage(image);
            return size;
        }

        public override string GetMiplImageId() => _miplImageId;

        public override ILayer CreateLayer(string imagePath, float opacity, IMiplBlendMode blendMode, ScaleMode scaleMode)
        {
            var layer = new MiplLayer(this, imagePath, imagePath == null ? default : ReadImageSize(imagePath), opacity, blendMode, scaleMode);
            _layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// Opens the image as the document's first layer. The engine keeps no state files, so the
        /// state settings are not read.
        /// </summary>
        public override void Load(string imagePath, StateSettings stateSettings)
        {
            IntSize size = ReadImageSize(imagePath);
            ImagePath = imagePath;
            _layers = new List<MiplLayer> { new MiplLayer(this, imagePath, size, 1, null, ScaleMode.Center) };
            RaiseHistogram();
        }

        private MiplLayer Find(string layerId) => _layers.FirstOrDefault(layer => layer.Id == layerId);

        public override ImgMetadata GetMetadata(string layerId) => default;

        /// <summary>
        /// Starts a merge of two layers or more; the engine asks for its finish once the call has
        /// returned (MergeLayerFinishRequested).
        /// </summary>
        public override bool MergeLayers(List<string> layerIds)
        {
            _layersToMerge = layerIds?.Where(id => Find(id) != null).ToList();
            if (!(_layersToMerge?.Count > 1)) return false;
            Answer(RaiseMergeLayerFinished);
            return true;
        }

        /// <summary>
        /// The merge is a new layer over the highest of the merged ones, which stay (the image
        /// composer undoes a merge by removing it): the top one's image, as nothing is rendered.
        /// </summary>
        public override string FinalizeMergeLayers()
        {
            if (!(_layersToMerge?.Count > 1)) return null;
            int top = _layers.FindLastIndex(layer => _layersToMerge.Contains(layer.Id));
            var merged = new MiplLayer(this, _layers[top].ImagePath, _layers[top].Size, 1, null, ScaleMode.Center);
            _layers.Insert(top + 1, merged);
            _layersToMerge = null;
            return merged.Id;
        }

        public override void BeginEditLayerProperties(string layerId) => _mode = "LayerProperties";
        public override void FinishEditLayerProperties(string layerId) => _mode = null;
        public override void UpdatePostCropVignette(string layerId) { }

        public override void RemoveLayer(string layerId)
        {
            MiplLayer layer = Find(layerId);
            if (layer == null) return;
            _removedLayers[layerId] = layer;
            _layers.Remove(layer);
        }

        public override string DuplicateLayer(string layerId)
        {
            MiplLayer layer = Find(layerId);
            if (layer == null) return null;
            MiplLayer copy = layer.Copy(false);
            _layers.Insert(_layers.IndexOf(layer) + 1, copy);
            return copy.Id;
        }

        public override void RemoveInactiveEdits(string layerId) => Find(layerId)?.RemoveInactiveEdits();

        public override void ResetLayer(string layerId)
        {
            Find(layerId)?.ResetEditCollection();
            Find(layerId)?.ResetLayerProperties();
        }

        public override void ResurrectLayer(string layerId, int position)
        {
            if (!_removedLayers.Remove(layerId, out MiplLayer layer)) return;
            _layers.Insert(Math.Clamp(position, 0, _layers.Count), layer);
        }

        public override string StoreState()
        {
            string id = Guid.NewGuid().ToString();
            _states[id] = (_layers.Select(layer => layer.Copy(true)).ToList(), _crop?.Copy(), _preset);
            return id;
        }

        public override bool RestoreState(string stateId)
        {
            if (stateId == null || !_states.TryGetValue(stateId, out var state)) return false;
            _layers = state.Layers.Select(layer => layer.Copy(true)).ToList();
            _crop = state.Crop?.Copy();
            _preset = state.Preset;
            RaiseStateRestored((int)ProcessingStatusEnum.Finish);
            return true;
        }

        public override void ResetState()
        {
            _layers.RemoveRange(Math.Min(1, _layers.Count), Math.Max(0, _layers.Count - 1));
            _layers.ForEach(layer => { layer.ResetEditCollection(); layer.ResetLayerProperties(); });
            _crop = null;
            _preset = null;
            RaiseStateReseted();
        }

        public override void FinishCurrentEdit(string layerId) => Find(layerId)?.FinishCurrentEdit();
        public override void GetImageDetection(string layerId) => Answer(() => RaiseImageDetectionChanged(default));

        public override void ApplyWhitePreset(PresetSettings settings, IEnumerable<string> lockedTools)
        {
            RaisePresetApplyingStatusChanged((int)ProcessingStatusEnum.Start);
            _preset = settings;
            KeepPresetUuid(settings);
            RaisePresetApplyingStatusChanged((int)ProcessingStatusEnum.Finish);
        }

        public override PresetInfo GetPresetInfo() =>
            _preset == null ? default : new PresetInfo(Path.GetFileNameWithoutExtension(_preset.Path), _presetUuids.GetValueOrDefault(_preset), _preset.DirectoryName, _preset.Amount);

        public override bool HasOnlyPresetChanges() => _preset != null && _layers.All(layer => layer.GetEdits().Count == 0);
        public override IReadOnlyCollection<ExtendedLayerInfo> GetLayersInfo() => _layers.Select((layer, index) =>
            new ExtendedLayerInfo { Layer = layer, ImagePath = layer.ImagePath, IsEnable = layer.IsEnabled, IsBaseLayer = index == 0, HasMask = !layer.Mask.IsEmpty }).ToList();

        public override void MoveLayers(int sourceIdx, int destinationId)
        {
            _api.MoveLayers((ulong)sourceIdx, (ulong)destinationId);
            MiplLayer layer = _layers[sourceIdx];
            _layers.RemoveAt(sourceIdx);
            _layers.Insert(destinationId, layer);
        }

        /// <summary>
        /// The engine writes no state file: the state it gives back names none.
        /// </summary>
        public override void DumpState()
        {
            _api.DumpState();
            Answer(() => RaiseStateChanged(new CreatedImageState { Resources = new List<string>() }));
            RaiseHistogram();
        }
        public override void CancelRender() => _api.CancelRender();
        public override void CancelBackgroundRemove() => _api.CancelBackgroundRemove();
        public override void CancelTiledRender(string layerId) { }
        public override void ForceShutDown() => _api.ForceShutDown();
        public override void PreProcessTool(ToolDescription toolDescription, string layerId, string editId) { }
        public override void CancelProcessTool(ToolDescription toolDescription, string layerId, string editId) { }

        public override void ExportCurrentImageToDNG(string path, int rating, CancellationTokenSource tokenSource = null) =>
            Answer(() => RaiseExportStatusChanged(false, "The engine writes no DNG."));

        /// <summary>
        /// The watermark is kept (an empty path removes it), not drawn.
        /// </summary>
        public override void AddImageWatermark(string imagePath, WatermarkSettings settings)
        {
            WatermarkImagePath = string.IsNullOrEmpty(imagePath) ? null : imagePath;
            WatermarkText = null;
            WatermarkSettings = settings;
            RaiseWatermarkApplied();
        }

        public override void AddTextWatermark(string text, WatermarkFontSettings fontSettings, WatermarkSettings settings)
        {
            WatermarkImagePath = null;
            WatermarkText = text;
            WatermarkSettings = settings;
            RaiseWatermarkApplied();
        }

        public override void SetWatermarkSettings(WatermarkSettings settings) => WatermarkSettings = settings;

        public string WatermarkImagePath { get; private set; }
        public string WatermarkText { get; private set; }
        public WatermarkSettings WatermarkSettings { get; private set; }

        public override void SetContext(ImageContext imageContext)
        {
            Context = imageContext;
            RaiseSetContextStatusChanged((int)ProcessingStatusEnum.Finish);
        }

        public override void SetColorProfile(string profile) => ColorProfile = profile;

        public override void SetBrushMode(BrushModesEnum mode) => BrushMode = mode;

        public override void SetShowMask(bool isShowMask) => IsMaskShown = isShowMask;
        public override void SetMaskFeatherExpandDensity(float feather, float expand, float density) { }
        public override MaskSettings GetMaskSettingForLayer(string layerId) => default;
        public override MaskSettings GetMaskSettingForEdit(string layerId, string editId) => default;
        public override void CopyMask() => _api.CopyMask();
        public override void PasteMask() => _api.PasteMask();

        public override void AppendLuminosity(LuminositySettings settings, bool applyToPreview) => _api.AddLuminosity(settings, applyToPreview);
        public override void ResetLuminosityMask() => _api.ResetLuminosityMask();
        public override void InitLuminosityMasking() => Answer(() => RaiseLuminosityMaskingInitialized(true));
        public override void InitColorSelection() => Answer(() => RaiseColorSelectionMaskingInitialized(true));
        public PixelRGBFloat ColorSelectionColor { get; private set; }
        public override void SetColorSelectionColor(PixelRGBFloat color, bool applyToPreview) => ColorSelectionColor = color;
        public override void SetColorSelectionRange(float range, bool applyToPreview) => _api.SetColorSelectionRange(range, applyToPreview);
        public override void ResetColorSelection() => _api.ResetColorSelection();
        public override void BeginCompareBlindMode() => _api.BeginCompareBlindMode();
        public override void FinishCompareBlindMode() => _api.FinishCompareBlindMode();
        public override void Preview(Offset point, RoundBrushSettings brushSettings) { }
        public override void CancelPreview() => _api.CancelPreview();

        // The engine loads no ML framework: no object is found.
        public override void ObtainAiMaskingObjects() => Answer(() => RaiseAiMaskingObtained(Array.Empty<AIMaskingObject>()));
        public override void HasAiObject(AIMaskingObject maskingObject) => Answer(() => RaiseHasAiObject(false));
        public override void AddObjectMask(AIMaskingObject maskingObject) => _api.AddObjectMask(maskingObject);
        public override void TakeAwayObjectMask(AIMaskingObject maskingObject) => _api.TakeAwayObjectMask(maskingObject);
        public override void StartDetectSAMPreview() => Answer(() => RaiseSAMPreviewsDetected(false));
        public override void FinishSAMPreviewMode() => _api.FinishSAMPreviewMode();
        public override void ToggleObjectAtPoint(Offset point) { }
        public override void PreviewObjectAtPoint(Offset point) { }
        public override void CancelMaskingPreview() => _api.CancelMaskingPreview();
        public override void RemoveBackgroundForObject(AIMaskingObject maskingObject) => Answer(RaiseBackgroundRemoved);
        public override void SetRefinementMode(RefinementMode mode) => _api.SetRefinementMode(mode);
        public override void SetTransparentBackground(bool isTransparent) => IsTransparentBackground = isTransparent;
        public override void StartBackgroundRemovalPreview() => Answer(() => RaiseBackgroundRemovalObtained(Array.Empty<AIMaskingObject>()));
        public override void RemoveBackgroundForMask() => Answer(RaiseMaskBackgroundRemoved);
        public override TemperatureTint GetWhiteBalanceForPickedPoint(string layerId, IntPoint point) => default;
        public override LuminositySettings CalculateLuminosityBrackets(string layerId, IntPoint point) => default;

        public override void GenerateDataForPartialImage(string layerId, IntSize size, IntPoint imageCenter) { }

        /// <summary>
        /// The engine renders no effect: the export is the top image layer as it is, cut to the crop
        /// and fitted into the size (a render error when no layer's image can be read).
        /// </summary>
        public override void GenerateDataForExport(IntSize size, bool saveTransparency, bool collectPerformanceLog, CancellationTokenSource tokenSource = null)
        {
            MiplImageData image = null;
            MiplLayer top = _layers.LastOrDefault(layer => layer.IsEnabled && File.Exists(layer.ImagePath));
            if (top != null)
            {
                using var reader = new MiplImageReader(new ResultFactory(), null);
                var result = reader.OpenImage(top.ImagePath, -1).GetData();
                if (result.LoadResult == MiplReaderErrorCode.IR_OK)
                {
                    using (result.Image) image = result.Image.GetImageData();
                }
            }

            if (image != null)
            {
                var region = GetCropRegion(image.Width, image.Height);

                var scale = size.Width > 0 && size.Height > 0 && region.Width > 0 && region.Height > 0
                    ? Math.Min((double)size.Width / region.Width, (double)size.Height / region.Height) : 1.0;
                image = MiplImageProcessor.Scale(image, region, new System.Drawing.Size(Math.Max(1, (int)(region.Width * scale)), Math.Max(1, (int)(region.Height * scale))));
            }

            ExportImageInfo export = image == null
                ? new ExportImageInfo(null, WrapRenderResultStatusEnum.RENDER_ERROR, string.Empty)
                : new ExportImageInfo(new CreatedImageInfo(image), WrapRenderResultStatusEnum.Success, string.Empty);
            Answer(() => RaiseExportRequested(export));
        }

        public override Dictionary<string, List<IParameter>> GetToolParameters(string layerId, ToolDescription toolDescription)
        {
            var result = new Dictionary<string, List<IParameter>>();
            foreach (IEdit edit in Find(layerId)?.GetEdits().Where(e => e.Name == toolDescription.ToolName) ?? Enumerable.Empty<IEdit>())
                foreach (var pair in Find(layerId).GetEditParameters(edit.Id))
                    result[pair.Key] = pair.Value;
            return result;
        }

        public override void GenerateDataWithoutCrop(IntSize size) { }
        public override void SetCropDescription(ICropAdjustment cropAdjustment) => _crop = cropAdjustment?.Copy();
        public override ICropAdjustment GetCropDescription() => _crop?.Copy() ?? new CropAdjustment { CropSize = _layers.FirstOrDefault()?.Size ?? default };
        public override void GetAutoHorizonAngle(string layerId) => Answer(() => RaiseAutoHorizonAngleChanged(0));

        public override void GetAutoCropRect(string layerId, float aspectX, float aspectY, IntSize originalSize) =>
            Answer(() => RaiseAutoCropRectChanged(new IntRect(0, 0, originalSize.Width, originalSize.Height)));

        public override void DisableHighResolution() => _api.DisableHighResolution();
        public override void EnableHighResolution() => _api.EnableHighResolution();
        public override void SetShowHotPixels(bool isShow) => ShowHotPixels = isShow;
        public override void SetShowColdPixels(bool isShow) => ShowColdPixels = isShow;

        public override bool SetLockedPaidTools(IEnumerable<string> lockedTools)
        {
            LockedTools = lockedTools?.ToList() ?? new List<string>();
            return true;
        }

        public override void StartSetup() => _api.StartSetup();
        public override void FinishSetup() => _api.FinishSetup();
        public override void ShutDown() => _api.ShutDown();
        public override void SetImageGUID(string guid) => ImageGuid = guid;
        protected override void DisposeNative() => _api.Dispose();
    }
}
