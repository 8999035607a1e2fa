/*
 * Builds a preview bitmap of a preset applied to an image document by queueing operations on the
 * document's processing manager and returning the task of a final render operation.
 * GetPreviewImage runs the steps in a fixed order: switch to the requested layer and drop its
 * mask, force opacity and filter amount to 1, replace the layer's filter group with the preset,
 * then enqueue a render of a centered region scaled to a fixed 272x170 preview. Each step checks
 * the document's cancellation token. Nothing is rendered until the queued operations run, so the
 * order of enqueueing is the order of execution on the layer.
 */
using Common.Core.Containers;
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.DTO;
using Common.Core.EnvironmentProvider;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.FlipRotate;
using Common.Core.Operations;
using Common.Core.Operations.Layers;
using Common.Core.Operations.Mask;
using Common.Core.Processing;
using Common.Core.Processing.RenderSettings;
using Common.Core.Storages;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using Common.Native.Models;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Common.Core.Models.Presets
{
    internal class PresetUpdateModel
    {
        /// <summary>
        /// Effect names that mark a develop-layer filter to be left out of preview processing;
        /// GetFiltersGroupDTOForProcessing drops any develop-layer filter whose own effects include
        /// one of these names.
        /// </summary>
        internal static readonly List<string> ListNoRenderEffects = new List<string>
        {
            "MIPLDenoiseLaplacianEffect",
            "MIPLSharpenEffect",
            "MIPLDetailsEffect"
        };
        /// <summary>
        /// Creates the render settings for the preview from the flip/rotate info, the source
        /// rectangle and the preview size.
        /// </summary>
        private readonly Common.Core.Processing.RenderSettings.PresetSettingsHelper _presetSettingsHelper;
        /// <summary>
        /// Fixed output size of every preview; it also sets the aspect ratio of the source
        /// rectangle taken from the image.
        /// </summary>
        private readonly Size _previewSize = new Size(272, 170);
        /// <summary>
        /// Static, so each new instance overwrites it for all instances; the static AddDevelopLayer
        /// reads whatever value the last constructor stored.
        /// </summary>
        private static IFiltersInfo _filtersInfo;

        internal PresetUpdateModel(IFiltersInfo filtersInfo)
        {
            _filtersInfo = filtersInfo;
            _presetSettingsHelper = new Common.Core.Processing.RenderSettings.PresetSettingsHelper();
        }

        /// <summary>
        /// On the .NET Framework this attribute lets the catch below also catch corrupted-state
        /// exceptions such as access violations from native code, which are then reported as
        /// cancellation. Only failures in the synchronous part are translated; a failure inside the
        /// returned render task surfaces when that task is awaited. The cropAdjustment argument is
        /// not read here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public Task<BitmapSource> GetPreviewImage(IImageDocument document, ICommonLayersManager layersManager, IFiltersGroupDTO preset, ILayer currentLayer, ICropAdjustment cropAdjustment)
        {
            try
            {
                var token = document.CancellationToken;
                token.ThrowIfCancellationRequested();
                // Must run first: it may change document.CurrentLayer, and every later step
                // targets the current layer by ID.
                RemoveAboveLayers(document, layersManager, currentLayer, token);
                SetLayerProperties(document, token);
                AddPresetToProcessing(document, layersManager, preset, token);
                // The rectangle is derived from CurrentImageSize, which is read after the preset
                // has been queued, not after it has run.
                var renderSetting = GetRenderSettings(_presetSettingsHelper, document.ImageStorage.FlipRotateInfo, _previewSize, document.ImageStorage.ImageInfo.CurrentImageSize);
                return AddRenderOperation(document, renderSetting, token);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Crop is compared by reference, so a different instance with equal values still queues a
        /// crop. When it differs, it queues the crop, stores it, resets the image size from
        /// ImageInfo.ImageSize so that CurrentImageSize reflects the new crop, and then waits for a
        /// fresh render at the preview size.
        /// </summary>
        private static async Task SetCropAdjuctment(IImageDocument document, ICropAdjustment cropAdjustment, PresetSettingsHelper settingsHelper, Size previewSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (document.ImageStorage.CropAdjustment != cropAdjustment)
            {
                document.ProcessingManager.EnqueueOperationMain(new CropOperation(cropAdjustment));
                document.ImageStorage.CropAdjustment = cropAdjustment;
                document.ImageStorage.SetImageSize(document.ImageStorage.ImageInfo.ImageSize);
                var renderSettings = GetRenderSettings(settingsHelper, document.ImageStorage.FlipRotateInfo, previewSize,
                    document.ImageStorage.ImageInfo.CurrentImageSize);
                await AddRenderOperation(document, renderSettings, token);

            }
        }

        /// <summary>
        /// Finds the develop adjustment-layer description and flattens every effect parameter from
        /// the preset's develop filter sub-filters into one list. Then it builds the full develop
        /// filter tree as the first child of the current layer. If the preset has no develop
        /// filter, the list is empty and the tree is built with default values.
        /// </summary>
        private static void AddDevelopLayer(IImageDocument document, IFiltersGroupDTO preset, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var filter = _filtersInfo.GetAdjustmentLayerInfo(FilterNamesCollection.ToFiltersName(Filters.AdjustmentLayerDevelopLayerType));
            if (filter == null || token.IsCancellationRequested)
                return;

            var developFilter = preset.Filters.FirstOrDefault(x => x.FilterType == Filters.AdjustmentLayerDevelopLayerType);

            var presetEffects = new List<IEffectDTO>();
            token.ThrowIfCancellationRequested();

            if (developFilter != null)
            {
                developFilter.SubFilters?.ForEach(x => presetEffects.AddRange(x.Effects));
            }

            AddDevelopFilter(document, document.CurrentLayer, filter, presetEffects, document.CurrentLayer.ID, token, true);
        }

        /// <summary>
        /// Recursive. It allocates an ID, queues a filter layer under parentID, and adds one effect
        /// per distinct effect name that the description reports for this layer type and raw state.
        /// It then recurses into child descriptions with the new filter ID as their parent; only
        /// the top call passes isFirstChild as true.
        /// </summary>
        private static void AddDevelopFilter(IImageDocument document, ILayer layer, AdjustmentLayerInfo filter, List<IEffectDTO> presetEffects, uint parentID, CancellationToken token, bool isFirstChild = false)
        {
            token.ThrowIfCancellationRequested();
            var filterID = document.NumberGeneratorService.GetNextID();
            token.ThrowIfCancellationRequested();
            document.ProcessingManager.EnqueueOperationMain(new AddFilterLayerOperation(parentID, filterID, isFirstChild));

            // Grouping by EffectName turns the flat parameter list into one AddEffectOperation per
            // effect, with that effect's parameters in the group.
            foreach (var group in filter.GetEffects(layer.LayerType, layer.IsRaw).ToList().GroupBy(p => p.EffectName, x => x))
            {
                token.ThrowIfCancellationRequested();
                var effectName = group.Key;
                var effectID = document.NumberGeneratorService.GetNextID();
                token.ThrowIfCancellationRequested();
                // The cast requires the layer to be the concrete Layer type; another ILayer
                // implementation throws InvalidCastException.
                document.ProcessingManager.EnqueueOperationMain(new AddEffectOperation(((Layer)layer).ImageSource, filterID, effectID, effectName));
                group.ToList().ForEach(dto =>
                {
                    // Each parameter is cloned so the shared description is not modified. The
                    // preset value is matched by ParamName alone across the whole flattened list,
                    // so when two effects share a parameter name the first match wins.
                    SetEffectValue(document, filterID, effectID, (IEffectDTO)dto.Clone(), presetEffects.FirstOrDefault(x => x.ParamName == dto.ParamName), token);
                });
                SetDevelopParameters(document, layer, filterID, effectID, effectName, token);
            }

            token.ThrowIfCancellationRequested();
            filter.Child?.ForEach(x => AddDevelopFilter(document, layer, x, presetEffects, filterID, token));
        }

        /// <summary>
        /// Queues a parameter change only when the preset holds a matching parameter marked as
        /// changed; otherwise the effect keeps its default.
        /// </summary>
        private static void SetEffectValue(IImageDocument document, uint filterID, uint effectID, IEffectDTO parameter,
            IEffectDTO presetParameter, CancellationToken token)
        {
            if (presetParameter == null || token.IsCancellationRequested)
            {
                return;
            }

            if (!((EffectDTO)presetParameter).IsEffectChanged())
            {
                return;
            }

            // Reference check: when both refer to the same object, the value is already in place
            // and no copy is needed.
            if (parameter != presetParameter)
            {
                ((EffectDTO)parameter).Value = presetParameter.Value;
            }

            // The value sent to processing comes from GetValue, which may differ from the stored
            // Value.
            var value = ((IEffectMIPL)parameter).GetValue();
            token.ThrowIfCancellationRequested();
            document.ProcessingManager.EnqueueOperationMain(new SetEffectParameterOperation(filterID, effectID, parameter.ParamName, value));
            switch (parameter.OptionalDataType)
            {
                case OptionalDataTypes.TextureParameter:
                    // A sibling file named "<name>_tumb.jpeg" is used instead of the texture when
                    // it exists. For example, "wood.png" becomes "wood_tumb.jpeg" in the same
                    // folder. A missing or empty path is still passed on unchanged.
                    var pathTexture = presetParameter.OptionalData as string;
                    if (!string.IsNullOrEmpty(pathTexture) && File.Exists(pathTexture))
                    {
                        var tumbImagePath = Path.Combine(Path.GetDirectoryName(pathTexture),
                            Path.GetFileNameWithoutExtension(pathTexture) + "_tumb.jpeg");
                        if (File.Exists(tumbImagePath))
                        {
                            pathTexture = tumbImagePath;
                        }
                    }
                    token.ThrowIfCancellationRequested();
                    document.ProcessingManager.EnqueueOperationMain(new SetOptionalDataParameterOperation(filterID, effectID, parameter.ParamName, pathTexture));
                    break;
                case OptionalDataTypes.ArrayReal:
                case OptionalDataTypes.NamedString:
                    token.ThrowIfCancellationRequested();
                    document.ProcessingManager.EnqueueOperationMain(new SetOptionalDataParameterOperation(filterID, effectID, parameter.ParamName, presetParameter.OptionalData));
                    break;
            }
        }

        /// <summary>
        /// Sent for every effect of the develop filter, not only the ones that use these settings,
        /// so each effect receives the layer's lens correction, chromatic aberration and defringe
        /// flags as floats.
        /// </summary>
        private static void SetDevelopParameters(IImageDocument document, ILayer layer, uint filterID, uint effectID, string effectName, CancellationToken token)
        {
            SetDevelopParameterValue(document, filterID, effectID, "AutoLensCorrectionOn", (float)layer.DevelopParameters.FixLensDistortion, token);
            SetDevelopParameterValue(document, filterID, effectID, "ChromaticAberrationOn", (float)layer.DevelopParameters.RemoveChromaticAberration, token);
            SetDevelopParameterValue(document, filterID, effectID, "DefringeOn", (float)layer.DevelopParameters.Defringe, token);
        }

        /// <summary>
        /// Opacity and filter amount are set to 1 so the preview shows the preset at full strength,
        /// whatever the layer's saved values are.
        /// </summary>
        private static void SetLayerProperties(IImageDocument document, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            document.ProcessingManager.EnqueueOperationMain(new SetLayerOpacityOperation(document.CurrentLayer.ID, 1));
            if (token.IsCancellationRequested)
            {
                return;
            }
            document.ProcessingManager.EnqueueOperationMain(new SetFiltersAmountOperation(document.CurrentLayer.ID, 1));
        }

        /// <summary>
        /// Both matrices are read before the switch because document.CurrentLayer refers to a
        /// different layer afterwards. The mask removal is queued asynchronously and not awaited,
        /// but it is still queued before the later operations.
        /// </summary>
        private static void RemoveAboveLayers(IImageDocument document, ICommonLayersManager layersManager, ILayer currentLayer, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            var previousLayerMatrix = document.CurrentLayer.TransformMatrix;
            var newLayerMatrix = currentLayer.TransformMatrix;
            if (token.IsCancellationRequested)
            {
                return;
            }

            if (document.CurrentLayer.ID != currentLayer.ID)
            {
                layersManager.SetCurrentLayer(document, currentLayer.ID);
            }

            SyncLayersTransform(document, layersManager, previousLayerMatrix, newLayerMatrix);
            if (token.IsCancellationRequested)
            {
                return;
            }

            document.ProcessingManager.EnqueueOperationMainAsync(new RemoveMaskOperation(document.CurrentLayer.ID));
        }

        /// <summary>
        /// Matrix is a value type, so the comparison is by value. When the old and new current
        /// layers differ in transform, the new current layer's own matrix is applied through the
        /// layers manager.
        /// </summary>
        private static void SyncLayersTransform(IImageDocument document, ICommonLayersManager layersManager, Matrix previous, Matrix current)
        {
            document.CancellationToken.ThrowIfCancellationRequested();
            if (previous != current)
            {
                var parameters = new SetTransformMatrixParameters
                {
                    LayerID = document.CurrentLayer.ID,
                    Matrix = current,
                };

                layersManager.SetTransformMatrixFromDocument(document, parameters);
            }
        }

        private static void SetDevelopParameterValue(IImageDocument document, uint filterID, uint effectID, string parameterName, float value, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            document.ProcessingManager.EnqueueOperationMain(new SetEffectParameterOperation(filterID, effectID, parameterName, value));
        }

        /// <summary>
        /// The cast requires the concrete FiltersGroupDTO, and the caller's preset object is
        /// changed in place: its Filters list is replaced by the filtered one before being handed
        /// to UpdateFilterGroup.
        /// </summary>
        private static void AddPresetToProcessing(IImageDocument document, ICommonLayersManager layersManager, IFiltersGroupDTO preset, CancellationToken token)
        {
            ((FiltersGroupDTO)preset).Filters = GetFiltersGroupDTOForProcessing(preset.Filters);
            layersManager.UpdateFilterGroup(document, document.CurrentLayer.ID, preset, token);
        }

        /// <summary>
        /// Keeps input order and recurses into the sub-filters of kept filters, replacing their
        /// SubFilters lists in place. A dropped filter's sub-filters are not visited.
        /// </summary>
        private static List<IFilterDTO> GetFiltersGroupDTOForProcessing(List<IFilterDTO> filters)
        {
            var result = new List<IFilterDTO>();
            for (int i = 0; i < filters.Count; i++)
            {
                var filter = filters[i];
                if (IsFilterConsistNoRenderEffect(filter) &&
                    filter.FilterType == Filters.AdjustmentLayerDevelopLayerType)
                {
                    continue;
                }

                if (filter.SubFilters != null)
                {
                    filter.SubFilters = GetFiltersGroupDTOForProcessing(filter.SubFilters);
                }

                result.Add(filter);
            }

            return result;
        }

        /// <summary>
        /// A null filter or null effects list counts as having no such effect.
        /// </summary>
        private static bool IsFilterConsistNoRenderEffect(IFilterDTO filter)
        {
            var effects = filter?.Effects;
            if (effects == null)
            {
                return false;
            }

            return effects.Any(e => ListNoRenderEffects.Contains(e.EffectName));
        }

        private static Task<BitmapSource> AddRenderOperation(IImageDocument document, RenderSetting renderSetting, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Runs on the processing pipeline once earlier queued operations are done. It returns
            // null when there is no processing or no image. When flip/rotate is needed, the
            // transform is applied to a writable copy, which is frozen so it can be used from
            // other threads.
            var operation = new PauseOperation<BitmapSource>(processing =>
            {
                var image = processing?.GetCurrentImage(renderSetting)?.GetImage(MonitorInfo.ColorContext, MonitorInfo.MiplColorProfile);
                BitmapSource bitmap = image;
                if (bitmap != null && FlipRotateHelper.CheckForFlipRotate(renderSetting.FlipRotateInfo))
                {
                    bitmap = FlipRotateHelper.ApplyFlipRotateTransform(new WriteableBitmap(bitmap), renderSetting.FlipRotateInfo);
                    if (bitmap.CanFreeze)
                    {
                        bitmap.Freeze();
                    }
                }
                return bitmap;
            });

            token.ThrowIfCancellationRequested();
            // The returned task completes with the bitmap the delegate produces.
            var task = document.ProcessingManager.EnqueueOperationMainAsync(operation);
            token.ThrowIfCancellationRequested();
            return task;
        }

        private static RenderSetting GetRenderSettings(PresetSettingsHelper helper, FlipRotateInfo flipRotateInfo, Size previewSize, Size imageSize)
        {
            var rectangle = GetProcessingRectangle(imageSize, previewSize);
            return helper.CreateRenderSettingForPreset(flipRotateInfo, rectangle, previewSize);
        }

        /// <summary>
        /// Picks the centered region of the image that has the preview's aspect ratio and fills the
        /// image along one axis. For an image of 4000x2000, xs=0.068 and ys=0.085, so scale=0.085
        /// and the region is 3200x2000 at (400,0). Taking the larger scale keeps the region inside
        /// the image.
        /// </summary>
        private static Rectangle GetProcessingRectangle(Size imageSize, Size previewSize)
        {
            var xs = Convert.ToDouble(previewSize.Width) / Convert.ToDouble(imageSize.Width);
            var ys = Convert.ToDouble(previewSize.Height) / Convert.ToDouble(imageSize.Height);
            var scale = Math.Max(xs, ys);
            var rectangle = new Size((int)Math.Round(previewSize.Width / scale), (int)Math.Round(previewSize.Height / scale));
            return new Rectangle(new Point((imageSize.Width - rectangle.Width) / 2, (imageSize.Height - rectangle.Height) / 2), rectangle);
        }
    }
}
