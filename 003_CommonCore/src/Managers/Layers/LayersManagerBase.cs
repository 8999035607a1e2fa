/*
 * Keeps an image document's layer and filter model in step with its processing pipelines. Each
 * edit first changes the in-memory Layer, FilterDTO or EffectDTO objects and bumps their state
 * with ChangeState, then turns the edit into a ProcessingOperation for the document's
 * ProcessingManager. Enqueue and EnqueueWithoutRender either send operations straight to all main
 * processors or hold them in a queue while a BeginUpdate/EndUpdate batch is open, flushing it with
 * a single render at the outermost EndUpdate. Preview methods send only to the low or zoom
 * pipelines, and Async methods await main-pipeline results. Filters nest through SubFilters, so
 * lookups and state changes walk the tree recursively.
 */
using Common.Core.Adjustments;
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.DataModels.WorkspaceDataModels;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.SessionHistory;
using Common.Core.Models;
using Common.Core.Models.CloneAndStamp;
using Common.Core.Operations;
using Common.Core.Operations.CloneAndStamp;
using Common.Core.Operations.Layers;
using Common.Core.MiplModels.FilterAdjustmentLayers;
using Common.Core.Models.Mask;
using Common.Core.Processing;
using Common.Core.Processing.RenderSettings;
using Common.Core.Storages;
using Common.Infrastructure.Enums;
using static Common.Infrastructure.Enums.Filters;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Native.Models;
using MiplWrapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using Common.Infrastructure.Common.Converter;
using Common.Infrastructure.Common;
using Common.Native;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media.Imaging;
using AdjustmentLayerInfo = Common.Core.DataModels.AdjustmentLayerInfo;
using PixelRect = System.Drawing.Rectangle;
using Common.Core.MiplModels;
using Common.Core.Processing.AdjustmentsProcessing;
using Common.Infrastructure;
using PixelRGBFloat = Common.ImageProcessing.Primitives.PixelRGBFloat;

namespace Common.Core.Managers.Layers
{
    /// <summary>
    /// The only instance state is the batch counter and its two queues, the settings helper used to
    /// build render settings, a disposed flag and the two injected catalogues of filters and
    /// workspaces. The document is passed into every call rather than stored, so one manager can
    /// serve any document handed to it, while batch state is shared across all of them.
    /// </summary>
    public class LayersManagerBase
    {
        /// <summary>
        /// Nesting depth of open BeginUpdate calls. While it is above zero, Enqueue and
        /// EnqueueWithoutRender divert operations into _batchUpdateQueue instead of sending them to
        /// the processors at once.
        /// </summary>
        private int _countBatchUpdateMode;
        /// <summary>
        /// Main-pipeline operations collected during a batch. A new queue is created only when the
        /// outermost BeginUpdate opens, so nested batches share it and their operations keep their
        /// order.
        /// </summary>
        private ConcurrentQueue<ProcessingOperation> _batchUpdateQueue;
        /// <summary>
        /// Low-resolution counterpart of _batchUpdateQueue, created alongside it; when the
        /// outermost batch ends it is flushed through the low pipeline before the main queue.
        /// </summary>
        private ConcurrentQueue<ProcessingOperation> _batchUpdateLowQueue;
        /// <summary>
        /// Builds RenderSetting values for low, fit-to-screen and zoom renders, decides whether
        /// zoom processing may run for the current image state, and records the lens-correction
        /// preview flag.
        /// </summary>
        private LayersSettingsHelper _layersSettingsHelper;
        /// <summary>
        /// Set once by Dispose; CheckEffectDefault stops before asking the layer's image for raw
        /// defaults once it is set.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Catalogue of filter definitions (AdjustmentLayerInfo) from which new filters, their
        /// effects and their sub-filters are built by name.
        /// </summary>
        private IFiltersInfo _filtersInfo;
        /// <summary>
        /// Source of workspace filter groups, looked up by workspace and by the layer's type and
        /// raw flag.
        /// </summary>
        private IWorkspacesList _workspacesList;

        /// <summary>
        /// Stores the two catalogues and resets the batch state through Init; no document is bound
        /// at construction.
        /// </summary>
        public LayersManagerBase(IFiltersInfo filterInfo, IWorkspacesList workspacesList)
        {
            _filtersInfo = filterInfo;
            _workspacesList = workspacesList;

            Init();
        }

        #region LayersManager Base Methods

        /// <summary>
        /// Opens a batch. Every call must be paired with EndUpdate or EndUpdateRenderOriginal,
        /// which flush only when the depth returns to zero. Example: Begin, Begin, End leaves the
        /// depth at 1, so operations keep collecting until the second End.
        /// </summary>
        public void BeginUpdate()
        {
            // Only the outermost call creates fresh queues, so operations already queued by an
            // outer batch survive when an inner batch starts.
            if (_countBatchUpdateMode == 0)
            {
                _batchUpdateQueue = new ConcurrentQueue<ProcessingOperation>();
                _batchUpdateLowQueue = new ConcurrentQueue<ProcessingOperation>();
            }

            _countBatchUpdateMode++;
        }

        /// <summary>
        /// Closes one batch level. When the depth reaches zero, low-queue operations go out first
        /// with a low render, then main-queue operations go to all main processors followed by one
        /// fit-to-screen and zoom render, so a batch of many edits costs one render instead of one
        /// per edit.
        /// </summary>
        public void EndUpdate(IImageDocument document)
        {
            _countBatchUpdateMode--;

            // The queues are not cleared after flushing; the next outermost BeginUpdate replaces
            // them with new ones, and outside a batch Enqueue does not touch them.
            if (_countBatchUpdateMode == 0)
            {
                if (_batchUpdateLowQueue.Any())
                {
                    RaiseLayerLowBatchOperationRequested(document, _batchUpdateLowQueue);
                }

                if (_batchUpdateQueue.Any())
                {
                    RaiseLayerBatchOperationRequested(document, _batchUpdateQueue);
                }
            }
        }

        /// <summary>
        /// Forces the depth to zero whatever the nesting, then sends the main batch queue through
        /// LayerOperationsWaitRenderAsync. The returned task completes when the fit-to-screen
        /// render from the Original source and, if allowed, the zoom render have finished. The low
        /// queue is not flushed here.
        /// </summary>
        internal Task<IRenderResult[]> EndUpdateWaitRenderAsync(IImageDocument document, CancellationToken cancellationToken)
        {
            _countBatchUpdateMode = 0;

            return RaiseLayerBatchOperationRequestedWaitRender(document, _batchUpdateQueue, cancellationToken);
        }

        /// <summary>
        /// Эту функцию следует вызывать после "SetCurrentLayer" функции
        /// и для режимов: преобразовать, замена неба, копировать этот слой, добавить здесь новый слой, копировать этот фильтр, для операции со слоями,
        /// так как копирование к операции с зумом самое последнее, и до окончания процессора зума, менеджер изображения не должен копировать 
        /// "процессор зума" в процессинг оригинала. Это позволит создавать неограниченное количество новых слоёв 
        /// </summary>
        public void EndUpdateRenderOriginal(IImageDocument document)
        {
            // Uses the same depth rule as EndUpdate; only the outermost call flushes.
            _countBatchUpdateMode--;

            if (_countBatchUpdateMode == 0)
            {
                if (_batchUpdateLowQueue.Any())
                {
                    RaiseLayerLowBatchOperationRequested(document, _batchUpdateLowQueue);
                }

                if (_batchUpdateQueue.Any())
                {
                    // The batch is enqueued here rather than through BatchLayerOperationRequested
                    // so that the fit-to-screen render can use ProcessingRenderEnum.Original
                    // instead of the Zoom source that the default overload uses.
                    document.ProcessingManager.EnqueueOperationsAllMain(_batchUpdateQueue);
                    AddRenderFitToScreenZoom(document, ProcessingRenderEnum.Original);
                }

            }
        }

        /// <summary>
        /// Копирование процессора из камневого процессинга
        /// </summary>
        /// <param name="document"></param>
        public Task CopyProcessorFromZoomBaseAsync(IImageDocument document)
        {
            // The selector runs inside the zoom pipeline through a PauseOperation, so the zoom
            // processor is copied only after every zoom operation queued before it has run. The
            // task from the zoom queue is handed straight back to the caller.
            Func<IProcessingExtended, Task<IRenderResult>> selector = (p) =>
                CopyProcessorAndRenderAsync(document, p);
            PauseOperation<Task<IRenderResult>> copyOperation = new PauseOperation<Task<IRenderResult>>(selector);
            return document.ProcessingManager.EnqueueOperationZoomAsync(copyOperation);
        }

        /// <summary>
        /// Получить слой по идентификатору
        /// </summary>
        /// <param name="document"></param>
        /// <param name="layerID">идентификатор слоя</param>
        /// <returns>слой</returns>
        public ILayer GetLayer(IImageDocument document, uint layerID)
        {
            // Matches top-level layers only and returns null for an unknown ID; filter IDs are not
            // matched here, which is what GetLayout adds.
            return document.Layers.Find(x => x.ID == layerID);
        }

        /// <summary>
        /// Получить размер канвы
        /// </summary>
        public Size GetPreferredCanvasSize(IImageDocument document)
        {
            return document.Original.GetSize();
        }

        /// <summary>
        /// Casts to the concrete Layer, so any other ILayer implementation causes an
        /// InvalidCastException.
        /// </summary>
        internal void SetLayerOriginalTextureModyfiedBase(ILayer layer)
        {
            ((Layer)layer).SetLayerOriginalTextureModyfied();
        }

        /// <summary>
        /// Resolves a filter or sub-filter within one layer, searching nested SubFilters
        /// recursively; null when the layer or the filter is missing.
        /// </summary>
        protected internal IFilterDTO GetFilter(IImageDocument document, uint layerID, uint filterID)
        {
            return GetFilterByID(document, layerID, filterID);
        }

        /// <summary>
        /// Searches every layer in list order and returns the first match, nested sub-filters
        /// included; null when nothing matches, for example for an ID that belongs to a layer
        /// rather than a filter.
        /// </summary>
        internal IFilterDTO GetFilter(IImageDocument document, uint filterID)
        {
            IFilterDTO result = null;
            for (int i = 0; i < document.Layers.Count; i++)
            {
                var resultFilter = GetFilterByID(document, document.Layers[i].ID, filterID);
                if (resultFilter != null)
                {
                    return resultFilter;
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves an ID that may name either a layer or a filter. Layers are visited by index,
        /// and at each index the layer's own ID is checked before its filter tree is searched.
        /// Example: ID 7 naming a sub-filter in the layer at index 2 is returned once index 2 is
        /// reached, unless an earlier layer's tree already holds it.
        /// </summary>
        protected internal ILayout GetLayout(IImageDocument document, uint layoutId)
        {
            ILayout result = null;
            for (int i = 0; i < document.Layers.Count; i++)
            {
                if (document.Layers[i].ID == layoutId)
                {
                    result = document.Layers[i];
                    break;
                }
                else
                {
                    var resultFilter = GetFilterByID(document, document.Layers[i].ID, layoutId);
                    if (resultFilter != null)
                    {
                        result = resultFilter;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Falls back to the first layer when the ID is unknown, and changes nothing only when the
        /// document has no layers. Selecting a layer always makes it the current layout and clears
        /// the current filter, so the layer, layout and filter selections stay consistent.
        /// </summary>
        protected internal void SetCurrentLayerBase(IImageDocument document, uint layerID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                layer = document.Layers.FirstOrDefault();
            }

            if (layer == null)
            {
                return;
            }

            document.CurrentLayer = layer;
            document.CurrentLayout = layer;
            document.CurrentFilter = null;
        }

        /// <summary>
        /// Unlike SetCurrentLayerBase, an unknown ID is ignored rather than falling back to the
        /// first layer. When the layer is already current only the layout and filter selection are
        /// reset; otherwise the full layer switch runs.
        /// </summary>
        internal void SetCurrentLayoutBase(IImageDocument document, uint layoutID)
        {
            var layer = document.Layers.Find(x => x.ID == layoutID);
            if (layer == null)
            {
                return;
            }

            if (document.CurrentLayer != layer)
            {
                SetCurrentLayerBase(document, layer.ID);
            }
            else
            {
                document.CurrentFilter = null;
                document.CurrentLayout = layer;
            }
        }
     
        /// <summary>
        /// Recomputes each layer's enabled state relative to the index of currentLayer and returns
        /// only the layers whose LayerEnabled value actually changed. A null currentLayer returns
        /// an empty list without touching any layer.
        /// </summary>
        protected internal List<ILayer> ChangeLayersEnabled(IImageDocument document, ILayer currentLayer)
        {
            var changedLayerList = new List<ILayer>();
            if (currentLayer == null)
            {
                return changedLayerList;
            }

            // Layers with a higher index than this become Dependent while they are Default, and
            // Dependent layers at or below it return to Default; see CheckLayerEnabled for the
            // full rule and an example.
            var indexCurrentLayer = document.Layers.IndexOf((Layer)currentLayer);

            document.Layers.ForEach(x =>
            {
                if (CheckLayerEnabled(document, (Layer)x, indexCurrentLayer))
                {
                    changedLayerList.Add(x);
                }
            });

            return changedLayerList;
        }

        /// <summary>
        /// Appends an image layer backed by document.Original with a fresh ID and enqueues the
        /// matching AddImageLayerOperation, so processing creates a layer under the same ID; inside
        /// a batch the operation waits in the queue and renders with it.
        /// </summary>
        protected internal ILayer AddInitialImageLayer(IImageDocument document,
            string cacheNameImageFile, string layerName, bool isHideLayer = false)
        {
            var layerID = document.NumberGeneratorService.GetNextID();
            Layer newLayer = new Layer(layerID, layerName, cacheNameImageFile, document.Original, isHideLayer, true);
            document.Layers.Add(newLayer);

            Enqueue(document, new AddImageLayerOperation(document.Original, layerID));
            return newLayer;
        }

        /// <summary>
        /// The model is updated only when the layer exists, but the processing operation is
        /// enqueued in every case with the given ID.
        /// </summary>
        public void SetImageMappingModeBase(IImageDocument document, uint layerId, ImageMappingModes imageMappingMode, bool ignoreRotation)
        {
            var layer = document.Layers.Find(x => x.ID == layerId) as Layer;
            if (layer != null)
            {
                layer.ImageMappingMode = imageMappingMode;
                layer.ChangeState();
            }

            Enqueue(document, new SetImageMappingModeOperation(layerId, imageMappingMode, ignoreRotation));
        }

        /// <summary>
        /// Creates an adjustment layer whose image source is the original image, names it with the
        /// next layer-name number, appends it at the end and makes it current. The operation passes
        /// null as the after-layer ID and is queued without its own render.
        /// </summary>
        internal ILayer AddInitialAdjustmentLayer(IImageDocument document)
        {
            var adjustmentLayerId = document.NumberGeneratorService.GetNextID();
            var imageFileName = document.ImageStorage.ImageInfo.FileInfo.Name;
            var layerNameNumber = document.NumberGeneratorService.GetNextLayerNameNumber(document.Layers);
            var newLayer = new Layer(adjustmentLayerId, layerNameNumber);
            newLayer.SetImageSourceForInitialLayer(document.Original, imageFileName);

            document.Layers.Add(newLayer);

            EnqueueWithoutRender(document, new AddAdjustmentLayerOperation(
                adjustmentLayerId, null));
            SetCurrentLayerBase(document, adjustmentLayerId);
            return newLayer;
        }

        /// <summary>
        /// Adds the DevelopFilter as a hidden first child, so it sits at index 0 of the layer's
        /// filter list and gets develop parameters and the default profile through AddFilter.
        /// Returns null when the catalogue has no entry for it.
        /// </summary>
        protected internal IFilterDTO AddInitialFilters(IImageDocument document, ILayer layer, CancellationToken cancellationToken)
        {
            var filterInfo = _filtersInfo.GetAdjustmentLayerInfo(FilterNamesCollection.ToFiltersName(Infrastructure.Enums.Filters.DevelopFilter));
            if (filterInfo == null)
            {
                return null;
            }

            return AddFilter(document, layer, filterInfo, null, cancellationToken, isFirstChild: true, isHidden: true);
        }

        /// <summary>
        /// Uses the supplied ID when present, otherwise draws a new one from the document's
        /// generator, which also issues filter and effect IDs.
        /// </summary>
        protected internal ILayer AddAdjustmentLayerAfterLayerBase(IImageDocument document, uint afterLayerID, uint? id)
        {
            uint adjustmentLayerId;
            if (id.HasValue)
            {
                adjustmentLayerId = id.Value;
            }
            else
            {
                adjustmentLayerId = document.NumberGeneratorService.GetNextID();
            }

            var layerNameNumber = document.NumberGeneratorService.GetNextLayerNameNumber(document.Layers);
            var newLayer = new Layer(adjustmentLayerId, layerNameNumber);

            // The new layer goes directly after afterLayerID in the list. If that ID is not found,
            // IndexOf returns -1 and the layer is inserted at index 0.
            var index = document.Layers.IndexOf(document.Layers.Find(x => x.ID == afterLayerID));
            document.Layers.Insert(index + 1, newLayer);

            EnqueueWithoutRender(document, new AddAdjustmentLayerOperation(
                adjustmentLayerId, afterLayerID));

            return newLayer;
        }

        internal ILayer AddImageLayerWithInitialFilterBase(IImageDocument document, AddImageLayerParameters parameters, CancellationToken cancellationToken)
        {
            return AddImageLayerAfterLayerBase(document, parameters, cancellationToken, true);
        }

        /// <summary>
        /// Wraps the insertion in its own batch so the add-layer operation and any initial filter
        /// operations reach the processors together with one render at EndUpdate; if an outer batch
        /// is already open, they join it instead and wait for its end.
        /// </summary>
        protected internal ILayer AddImageLayerAfterLayerBase(IImageDocument document, AddImageLayerParameters parameters, CancellationToken cancellationToken, bool addInitialFilters = false)
        {
            //заставляет взаимодествовать "CopyProcessorAndRenderAsync" и "addLayer"
            BeginUpdate();
            // When the parameters carry a HistoryId, initial filters are not generated, even if
            // addInitialFilters is true.
            var generateLayerDcp = !parameters.HistoryId.HasValue;

            var layerID = document.NumberGeneratorService.GetNextID();
            Layer newLayer = new Layer(layerID, parameters);

            // Same insertion rule as for adjustment layers: directly after LayerAfterId, or at
            // index 0 when that ID is absent.
            var index = document.Layers.IndexOf(document.Layers.Find(x => x.ID == parameters.LayerAfterId));
            document.Layers.Insert(index + 1, newLayer);

            EnqueueWithoutRender(document, new AddImageLayerAfterLayerOperation(
                layerID, parameters));

            if (addInitialFilters && generateLayerDcp)
            {
                AddInitialFilters(document, newLayer, cancellationToken);
            }

            EndUpdate(document);
            // Set after EndUpdate, so the flag changes once the batch has already been handed to
            // the processing manager (or to an outer batch).
            SetLayerOriginalTextureModyfiedBase(newLayer);
            return newLayer;
        }

        /// <summary>
        /// Копировать слой, так же копирует кэш превью текущего слоя
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        internal ILayer AddCopyLayerWithInitialFilterBase(IImageDocument document, CancellationToken cancellationToken)
        {
            return AddCopyLayerAfterLayerBase(document, cancellationToken);
        }

        /// <summary>
        /// Duplicates the current layer under a new ID and inserts it directly after the current
        /// layer. The processing operation depends on the layer type: an image layer is re-added
        /// from the current layer's image source and cache file, an adjustment layer is added after
        /// the current layer's ID, and any other type throws NotImplementedException.
        /// </summary>
        protected internal ILayer AddCopyLayerAfterLayerBase(IImageDocument document, CancellationToken cancellationToken)
        {
            var layerID = document.NumberGeneratorService.GetNextID();
            var newLayer = (Layer)document.CurrentLayer.Copy(layerID);
            
            var index = document.Layers.IndexOf(document.Layers.Find(x => x.ID == document.CurrentLayer.ID));
            document.Layers.Insert(index + 1, newLayer);

            BeginUpdate();

            switch (newLayer.LayerType)
            {
                case LayerTypeEnum.ImageLayer:
                    AddImageLayerParameters parameters = new AddImageLayerParameters(
                        document.CurrentLayer.ImageSource,
                        newLayer.Name,
                        document.CurrentLayer.CacheNameImageFile,
                        document.CurrentLayer.ID,
                        false);

                    EnqueueWithoutRender(document, new AddImageLayerAfterLayerOperation(
                        newLayer.ID, parameters));
                    break;

                case LayerTypeEnum.AdjustmentLayer:
                    EnqueueWithoutRender(document, new AddAdjustmentLayerOperation(
                        newLayer.ID, document.CurrentLayer.ID));
                    break;

                default:
                    throw new NotImplementedException();
            }

            EndUpdate(document);
            return newLayer;
        }

        /// <summary>
        /// Queued without a render of its own, so the orientation change becomes visible with the
        /// next render that reaches the main pipelines, or with the batch's render when a batch is
        /// open.
        /// </summary>
        internal void SetImageOrientationBase(IImageDocument document, ImageOrientationEnum imageOrientationEnum)
        {
            EnqueueWithoutRender(document, new SetImageOrientationOperation(imageOrientationEnum));
        }

        /// <summary>
        /// Renaming changes only the model and its state; no processing operation is sent.
        /// </summary>
        protected internal void SetLayerNameBase(ILayer layer, string name)
        {
            (layer as Layer).Name = name;
            (layer as Layer).ChangeState();
        }

        /// <summary>
        /// Prepares clone-and-stamp over the whole current image: the rectangle starts at (0,0) and
        /// has the current image size. The task yields the image produced by the main pipeline,
        /// bypassing any open batch.
        /// </summary>
        internal Task<IMiplImage> PrepareCloneAndStampBaseAsync(IImageDocument document)
        {
            Size imageOriginalSize = document.ImageStorage.ImageInfo.CurrentImageSize;
            PixelRect rect = new PixelRect(Point.Empty, imageOriginalSize);
            return EnqueueOperationForMainWithoutRenderAsync<IMiplImage>(document, new PrepareCloneAndStampOperation(rect, imageOriginalSize));
        }

        /// <summary>
        /// Clone-and-stamp mode is exited right after the completion is queued, without waiting for
        /// it to finish.
        /// </summary>
        internal Task<IMiplImage> CompleteCloneAndStampBaseAsync(IImageDocument document)
        {
            var result = EnqueueOperationCloneAndStampAsync<IMiplImage>(document, new CompleteCloneAndStampOperation());
            document.ProcessingManager.ExitCloneAndStampMode();
            return result;
        }

        /// <summary>
        /// Задать маску слоя (при включении режима "НАСТРОИТЬ ПОВЕДЕНИЕ НЕБА")
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="layoutID"> идентификатор слоя для выделения в отдельный слой</param>
        /// <returns>слой</returns>
        internal async Task<ILayout> SetLuminosityMaskBaseAsync(IImageDocument document, uint layoutID)
        {
            // The ID may name a layer or a filter, and a layer match wins. An unknown ID returns
            // null before anything is queued.
            ILayout layout = GetLayer(document, layoutID);
            layout = layout ?? GetFilter(document, layoutID);
            if (layout == null)
            {
                return null;
            }

            // The mask is computed once on the main pipeline, then the same mask object is applied
            // to all four pipelines (main, fit-to-screen, low and zoom), and all four are awaited
            // together so every view shows the same mask.
            var processingMask = await EnqueueOperationForMainWithoutRenderAsync<IMiplMaskImage>(document, new GetLuminosityMaskOperation());
            var layoutSetMaskTasks = new List<Task<bool>>(){
                document.ProcessingManager.EnqueueOperationMainAsync(new SetUncompressedMaskOperation(layoutID, processingMask)),
                document.ProcessingManager.EnqueueOperationFitToScreenAsync(new SetUncompressedMaskOperation(layoutID, processingMask)),
                document.ProcessingManager.EnqueueOperationLowAsync(new SetUncompressedMaskOperation(layoutID, processingMask)),
                document.ProcessingManager.EnqueueOperationZoomAsync(new SetUncompressedMaskOperation(layoutID, processingMask))};
            await Task.WhenAll(layoutSetMaskTasks);
            // Renders and waits for the render; this also forces the batch depth to zero, as
            // EndUpdateWaitRenderAsync does.
            await EndUpdateWaitRenderAsync(document, document.CancellationToken);
            // The model keeps the compressed form of the mask, stored only after the render has
            // completed.
            layout.Mask = processingMask.CompressMaskData();

            return layout;
        }

        /// <summary>
        /// Asks the main pipeline for a merged image at the current image size; no render is
        /// requested.
        /// </summary>
        internal Task<IMiplImage> GetMergedImageBaseAsync(IImageDocument document)
        {
            return document.ProcessingManager.EnqueueOperationMainAsync(new GetMergedImageOperation(
                document.ImageStorage.ImageInfo.CurrentImageSize));
        }

        /// <summary>
        /// Ignored for adjustment layers; for other layer types the cast to Layer must succeed.
        /// </summary>
        internal void SetLayerCacheNameImageFileBase(ILayer layer, string cacheNameImageFile)
        {
            if (layer.LayerType == LayerTypeEnum.AdjustmentLayer)
            {
                return;
            }

            ((Layer)layer).CacheNameImageFile = cacheNameImageFile;
        }

        /// <summary>
        /// Removes the layer from the model, refreshes the state of every layer that shifted,
        /// enqueues the removal and returns the layer just before it in the list. Example: removing
        /// index 3 returns the layer still at index 2; removing index 0 returns the layer that
        /// moves into index 0.
        /// </summary>
        protected internal ILayer RemoveLayerBase(IImageDocument document, uint layerID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return null;
            }

            // Computed before removal because it needs the layer's index in the list.
            var layerPos = GetPosPreviosLayer(document, (Layer)layer);

            var layerOldPos = document.Layers.IndexOf(layer);
            document.Layers.Remove(layer);

            //меняем позиции у следующих слоёв
            ChangeLayersStateAfterPos(document, layerOldPos);

            Enqueue(document, new RemoveLayerOperation(layerID));

            return document.Layers[layerPos];
        }

        /// <summary>
        /// Only the layer's top-level filters are considered, so a sub-filter ID makes the call do
        /// nothing. A DevelopFilter on a non-adjustment layer is hidden and reset instead of
        /// removed; every other filter is removed from processing and from the model.
        /// </summary>
        protected internal void RemoveFilterBase(IImageDocument document, ILayer layer, uint filterID, CancellationToken cancellationToken)
        {
            if (layer == null)
            {
                return;
            }

            var filter = layer.FiltersGroup.Filters.ToList().Find(x => x.ID == filterID);
            if (filter == null)
            {
                return;
            }

            // Stays 0 when the develop filter is only hidden, so the state of every filter from
            // index 0 is refreshed. IndexOf cannot return -1 here because the filter was found in
            // the same list.
            int layerPos = 0;
            if (!TryRemoveDevelopAdjustmentLayer(document, layer, filter, cancellationToken))
            {
                Enqueue(document, new RemoveFilterOperation(filterID));

                layerPos = layer.FiltersGroup.Filters.IndexOf(filter);
                layer.FiltersGroup.Filters.Remove(filter);
            }

            (layer as Layer).ChangeState();

            if (layerPos >= 0)
            {
                //меняем позиции у следующих фильтров, если есть
                ChangeFiltersStateAfterPos(layer, layerPos);
            }
        }

        /// <summary>
        /// Replaces the original image in the processors; document.Original in the model is not
        /// changed here.
        /// </summary>
        internal void ChangeOriginal(IImageDocument document, MiplImageData imageData)
        {
            Enqueue(document, new SetImageAsOriginalOperation(imageData));
        }

        /// <summary>
        /// Marks the preset as edited and clears the group Uuid, so a later SetPresetBase with the
        /// same preset is no longer treated as already applied.
        /// </summary>
        internal void SetIsPresetChanged(ILayer layer)
        {
            (layer as Layer).IsPresetChanged = true;
            (layer as Layer).FiltersGroup.Uuid = string.Empty;
        }

        /// <summary>
        /// Stores a fresh random workspace ID, so the layer no longer matches the identifier of the
        /// workspace it came from and SetWorkspaceBase will apply that workspace again.
        /// </summary>
        internal void SetIsWorkspaceChanged(ILayer layer)
        {
            (layer as Layer).IsWorkspaceChanged = true;
            (layer as Layer).SetWorkspaceId(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Replaces the layer's whole filter group with a new group holding the given filters under
        /// a fresh ID and clears IsPresetChanged. No processing operations are sent;
        /// CreateFilterGroupBase creates the filters in processing through CreateNewFilterBase
        /// before calling this. Returns null when the layer is not a Layer.
        /// </summary>
        internal IFiltersGroupDTO SetFilterGroupBase(IImageDocument document, ILayer layer, List<IFilterDTO> filters)
        {
            var castLayer = layer as Layer;
            if (castLayer == null)
            {
                return null;
            }

            FiltersGroupDTO filtersGroupDTO = new FiltersGroupDTO
            {
                Filters = filters,
                ID = document.NumberGeneratorService.GetNextID()
            };

            castLayer.FiltersGroup = filtersGroupDTO;
            castLayer.ChangeState();
            castLayer.IsPresetChanged = false;
            return filtersGroupDTO;
        }

        /// <summary>
        /// Moves a layer to the index currently held by moveOverLayerID; both IDs must exist or
        /// nothing happens. Example: oldPos 1 and newPos 4 remove the layer and reinsert it at
        /// index 4, then refresh the states at indices 1 to 3.
        /// </summary>
        protected internal void MoveLayerBase(IImageDocument document, uint layerID, uint moveOverLayerID)
        {
            var oldPos = document.Layers.FindIndex(x => x.ID == layerID);
            if (oldPos == -1)
            {
                return;
            }

            var newPos = document.Layers.FindIndex(x => x.ID == moveOverLayerID);
            if (newPos == -1)
            {
                return;
            }

            var layer = document.Layers[oldPos];
            document.Layers.RemoveAt(oldPos);
            document.Layers.Insert(newPos, layer);

            ChangeLayersStateRange(document, oldPos, newPos);

            // Processing receives the two IDs, not indices, so it resolves the move against its
            // own layer order.
            Enqueue(document, new MoveLayerOperation(layerID, moveOverLayerID));
        }

        /// <summary>
        /// The opacity is stored and forwarded as given; no range check or clamping happens here.
        /// </summary>
        protected internal void SetLayerOpacityBase(IImageDocument document, uint layerID, double opacity)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return;
            }

            layer.Opacity = opacity;
            layer.ChangeState();

            Enqueue(document, new SetLayerOpacityOperation(
                layerID, opacity));
        }

        /// <summary>
        /// Matches the target by reference rather than by ID, so a clone of the layer is not found
        /// and null is returned.
        /// </summary>
        protected internal ILayer SetFiltersAmountBase(IImageDocument document, ILayer target, double newAmount)
        {
            var layer = document.Layers.Find(x => x == target) as Layer;
            if (layer == null)
            {
                return null;
            }

            layer.FiltersAmount = newAmount;
            layer.ChangeState();

            Enqueue(document, new SetFiltersAmountOperation(
                layer.ID, newAmount));

            return layer;
        }

        /// <summary>
        /// Layer and filter IDs come from the same NumberGeneratorService, and the filter ID is
        /// what SetLayerOpacityOperation receives here.
        /// </summary>
        protected internal void SetFilterOpacityBase(IImageDocument document, uint layerID,
                                    uint filterID, double opacity)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return;
            }

            (filter as FilterDTO).Opacity = opacity;

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(layer, filterID);

            Enqueue(document, new SetLayerOpacityOperation(
                filterID, opacity));
        }

        /// <summary>
        /// Enabling maps to LayerEnabledEnum.Default and disabling to Turned; Dependent is never
        /// set by this method.
        /// </summary>
        protected internal void SetFilterEnabledBase(IImageDocument document, uint layerID,
                                    uint filterID, bool isEnable)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return;
            }

            if (isEnable)
            {
                ((FilterDTO)filter).LayerEnabled = LayerEnabledEnum.Default;
            }
            else
            {
                ((FilterDTO)filter).LayerEnabled = LayerEnabledEnum.Turned;
            }

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(layer, filterID);

            Enqueue(document, new SetLayerEnableOperation(
                filterID, isEnable));
        }

        /// <summary>
        /// Only the model flag changes; no state change or processing operation follows.
        /// </summary>
        internal void SetFilterWrappedBase(IImageDocument document, uint layerID, uint filterID, bool isFilterWrapped)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return;
            }

            ((FilterDTO)filter).IsFilterWrapped = isFilterWrapped;
        }

        /// <summary>
        /// Sends disable operations to the processors but leaves each filter's LayerEnabled value
        /// in the model unchanged. Filters already Turned are skipped; Dependent ones are disabled
        /// here, while the enable counterpart re-enables only those whose model value is Default.
        /// </summary>
        internal void SetAllFilterDisableForExtraFilterBase(IImageDocument document, uint layerID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var filters = layer.FiltersGroup.Filters.ToList();
            for (int i = 0; i < filters.Count; i++)
            {
                // Index 0 of an image layer keeps running; that slot is where first-position
                // filters such as the DevelopFilter are inserted.
                if (i == 0 && layer.LayerType == LayerTypeEnum.ImageLayer)
                {
                    continue;
                }

                if (filters[i].LayerEnabled == LayerEnabledEnum.Turned)
                {
                    continue;
                }

                Enqueue(document, new SetLayerEnableOperation(filters[i].ID, false));
            }
        }

        internal void SetAllFilterEnableForExtraFilterBase(IImageDocument document, uint layerID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var filters = layer.FiltersGroup.Filters.ToList();
            for (int i = 0; i < filters.Count; i++)
            {
                if (i == 0 && layer.LayerType == LayerTypeEnum.ImageLayer)
                {
                    continue;
                }

                // Only filters whose model value is Default are switched back on, so filters the
                // user turned off stay off after the extra filter is closed.
                if (filters[i].LayerEnabled != LayerEnabledEnum.Default)
                {
                    continue;
                }

                Enqueue(document, new SetLayerEnableOperation(filters[i].ID, true));
            }
        }

        /// <summary>
        /// Works on a clone of the group and removes the first FilterLensCorrection from the
        /// clone's filter list before returning it; null when the layer is unknown.
        /// </summary>
        internal IFiltersGroupDTO CloneFiltersGroupForNewPresetBase(IImageDocument document, uint layerID)
        {
            ILayer layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return null;
            }

            IFiltersGroupDTO filtersGroup = layer.FiltersGroup.Clone();
            IFilterDTO filter = filtersGroup.Filters.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterLensCorrection);
            if (filter != null)
            {
                filtersGroup.Filters.Remove(filter);
            }

            return filtersGroup;
        }

        /// <summary>
        /// IsBlendModeChanged records that the blend mode was set explicitly; the flag is set to
        /// true and never cleared here.
        /// </summary>
        protected internal void SetLayerBlendModeBase(IImageDocument document, uint layerID,
                                                            MiplBlendMode blendMode)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;

            if (layer == null)
            {
                return;
            }

            layer.BlendMode = blendMode;
            layer.IsBlendModeChanged = true;
            layer.ChangeState();

            Enqueue(document, new SetBlendModeOperation(
                layerID, blendMode));
        }

        /// <summary>
        /// Предпросмотр режима наложения
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="layerID">ID слоя/фильтра</param>
        /// <param name="blendMode">режим наложения</param>
        internal void PreviewBlendModeBase(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            // Preview goes only to the low pipeline with a low render; the layer's stored
            // BlendMode is not changed, so the committed value is unaffected.
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            EnqueuePreview(document, new SetBlendModeOperation(
                layerID, blendMode));
        }

        /// <summary>
        /// Restores the given blend mode in the low pipeline without a render, then sends a no-op
        /// PauseOperation to the zoom pipeline with rendering enabled, which triggers a zoom render
        /// when zoom processing is allowed.
        /// </summary>
        internal void ReturnBlendModeAfterPreviewBase(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            EnqueuePreview(document, new SetBlendModeOperation(
                layerID, blendMode), false); //false чтобы не делать ренерд

            EnqueueOperationOnlyForZoom(document, new PauseOperation<bool>(p => true),
                      true);
        }

        /// <summary>
        /// A PauseOperation that returns true does no work, but enqueuing it still runs the normal
        /// render path, or joins the open batch.
        /// </summary>
        internal void AddEmptyOperationBase(IImageDocument document)
        {
            var emptyOperation = new PauseOperation<bool>(p => true);
            Enqueue(document, emptyOperation);
        }

        /// <summary>
        /// No separate layer check is needed: GetFilterByID already returns null for an unknown
        /// layer.
        /// </summary>
        protected internal void SetFilterBlendModeBase(IImageDocument document, uint layerID,
                                uint filterID, MiplBlendMode blendMode)
        {
            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return;
            }

            (filter as FilterDTO).BlendMode = blendMode;
            (filter as FilterDTO).IsBlendModeChanged = true;

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            Enqueue(document, new SetBlendModeOperation(
                filterID, blendMode));
        }

        /// <summary>
        /// The new state comes from LayerEnableEnumConverter.ChangeEnabledConvert, given the
        /// current state and whether the layer's index is greater than the current layer's. Because
        /// layer is typed Layer here, the private overload of ChangeLayerEnabled runs, which
        /// enqueues an operation only when the boolean enabled value actually changes.
        /// </summary>
        internal void ChangeLayerEnabledBase(IImageDocument document, uint layerID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return;
            }

            layer.ChangeState();

            var layerCurretPos = document.Layers.IndexOf(layer) > document.Layers.IndexOf(document.CurrentLayer);
            var layerNewEnabled = LayerEnableEnumConverter.ChangeEnabledConvert(layer.LayerEnabled, layerCurretPos);
            ChangeLayerEnabled(document, layer, layerNewEnabled);
        }

        /// <summary>
        /// Sets up a dodge-and-burn filter in the zoom pipeline only. Under the top-level filter
        /// filterDodgeBurnID it finds the FilterDodgeBurnPixels sub-filter and its black and white
        /// sub-filters. If the black filter already has a mask it stops; otherwise black effects
        /// become 1 for parameter "A" and 0 otherwise, white effects all become 1, the parent
        /// switches to Overlay and the black filter gets a mask filled with 0.5. Any failure,
        /// including a missing filter, is rethrown as a plain Exception carrying only the original
        /// message.
        /// </summary>
        internal void PrepareFilterDodgeBurnBase(IImageDocument document, uint layerID, uint filterDodgeBurnID)
        {
            try
            {
                var layer = document.Layers.Find(x => x.ID == layerID);
                var filterDodgeBurn = layer.FiltersGroup.Filters.FirstOrDefault(x => x.ID == filterDodgeBurnID).SubFilters.FirstOrDefault
                                                (x => x.FilterType == Infrastructure.Enums.Filters.FilterDodgeBurnPixels);
                var filterBlack = filterDodgeBurn.SubFilters.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterBlackPixels);
                var filterWhite = filterDodgeBurn.SubFilters.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterWhitePixels);

                if (filterBlack.Mask != null)
                {
                    return;
                }

                filterBlack.Effects.ForEach(x =>
                {
                    var effect = (IEffectMIPL)x;
                    // black minubBlack Additions effects should come with unity weight
                    if (effect.ParamName == "A")
                    {
                        ((EffectDTO)x).Value = 1;
                    }
                    else
                    {
                        ((EffectDTO)x).Value = 0;
                    }
                    // Each value goes only to the zoom pipeline with a zoom render; the main,
                    // fit-to-screen and low pipelines are not updated here.
                    SetEffectParameterForDodgeBurn(document, layerID, filterBlack.ID, effect.EffectID, effect.ParamName, effect.GetValue());
                    x.ChangeState();
                });

                ChangeStatesIfFilterChanged(layer, filterBlack.ID);

                filterWhite.Effects.ForEach(x =>
                {
                    var effect = (IEffectMIPL)x;
                    ((EffectDTO)x).Value = 1;
                    SetEffectParameterForDodgeBurn(document, layerID, filterWhite.ID, effect.EffectID, effect.ParamName, effect.GetValue());
                    x.ChangeState();
                });

                ChangeStatesIfFilterChanged(layer, filterWhite.ID);

                ((FilterDTO)filterDodgeBurn).BlendMode = MiplBlendMode.Overlay;
                // The blend mode is queued without a render and the mask creation with one, so a
                // single zoom render covers both.
                EnqueueOperationOnlyForZoom(document, new SetBlendModeOperation(filterDodgeBurn.ID, MiplBlendMode.Overlay), false);
                EnqueueOperationOnlyForZoom(document, new CreateMaskWithSizeOperation(filterBlack.ID, 0.5f), true);
            }
            catch (Exception e)
            {
                throw new Exception($"Changed layer logic. {e.Message}");
            }
        }

        /// <summary>
        /// Unlike the blend-mode preview, this preview writes the opacity into the model too; only
        /// the processing side is limited to the low pipeline.
        /// </summary>
        internal void PreviewSetOpacityBase(IImageDocument document, uint layerID, double newOpacity)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;

            if (layer == null)
            {
                return;
            }

            layer.Opacity = newOpacity;
            layer.ChangeState();
            EnqueuePreview(document, new SetLayerOpacityOperation(
                        layerID, newOpacity));
        }

        /// <summary>
        /// Matches by reference like SetFiltersAmountBase; the model is updated and only the low
        /// pipeline receives the operation.
        /// </summary>
        internal ILayer PreviewSetFiltersAmountBase(IImageDocument document, ILayer target, double newAmount)
        {
            var layer = document.Layers.Find(x => x == target) as Layer;

            if (layer == null)
            {
                return null;
            }

            layer.FiltersAmount = newAmount;
            layer.ChangeState();

            EnqueuePreview(document, new SetFiltersAmountOperation(layer.ID, newAmount));

            return layer;
        }

        /// <summary>
        /// The model opacity is updated and the state is refreshed along the filter path, but the
        /// operation goes only to the low pipeline with a low render.
        /// </summary>
        internal void PreviewSetOpacityFilterBase(IImageDocument document, uint layerID, uint filterID,
                                            double newOpacity)
        {
            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return;
            }

            (filter as FilterDTO).Opacity = newOpacity;

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            EnqueuePreview(document, new SetLayerOpacityOperation(
                filterID, newOpacity));
        }

        /// <summary>
        /// Only the first top-level DevelopFilter of the layer is used; the parameter itself is
        /// searched among its sub-filters.
        /// </summary>
        internal void SetDevelopParameterValueBase(IImageDocument document, uint layerID, string paramName, double value)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var developFilter = layer.FiltersGroup.Filters.FirstOrDefault(filter => filter.FilterType == Infrastructure.Enums.Filters.DevelopFilter);
            if (developFilter == null)
            {
                return;
            }

            SetDevelopParameterValue(document, layer, developFilter, paramName, value);
        }

        /// <summary>
        /// Finds the live effect matching the incoming effect's ParamName and EffectName, refreshes
        /// the state of the layer, the filter path and the effect, then applies the history
        /// effect's value, going through normalized values when both effects are
        /// NormalizedEffectDTO.
        /// </summary>
        protected internal IEffectDTO SetEffectParameterBase(IImageDocument document, IEffectDTO effect, IEffectDTO historyEffect, bool clearCache = false)
        {
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            var filterEffect = filter.Effects.Find(y => y.ParamName == effect.ParamName && y.EffectName == effect.EffectName);

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            filterEffect.ChangeState();

            return InternalSetEffectParameter(document, filterEffect, historyEffect, clearCache);
        }

        /// <summary>
        /// Same lookup as the history overload, but the value is applied directly without any
        /// normalization.
        /// </summary>
        protected internal IEffectDTO SetEffectParameterBase(IImageDocument document, IEffectDTO effect, double value, bool clearCache = false)
        {
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            var filterEffect = filter.Effects.Find(y => y.ParamName == effect.ParamName && y.EffectName == effect.EffectName);

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            filterEffect.ChangeState();

            return InternalSetEffectParameter(document, filterEffect, value, clearCache);
        }

        /// <summary>
        /// Previews a value on a clone of the live effect, so the model keeps its committed value
        /// while the returned clone carries the preview. Smart sharpen, selective color correction
        /// and the two chromatic-aberration parameters of lens correction go only to the zoom
        /// pipeline; every other preview goes to the low pipeline with a low render.
        /// </summary>
        public IEffectDTO PreviewSetEffectParameterBase(IImageDocument document, IEffectDTO effect, double value)
        {
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;
            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            var filterOrigEffect = filter.Effects.Find(y => y.ParamName == effect.ParamName && y.EffectName == effect.EffectName);
            var previewEffect = ((EffectDTO)filterOrigEffect).Clone() as EffectDTO;
            previewEffect.Value = value;
            var filterEffect = (IEffectMIPL)previewEffect;

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            // The settings helper records a lens-correction preview flag from the effect and
            // parameter names before the operation is queued, so later render settings can take it
            // into account.
            _layersSettingsHelper.SetIsLensCorrectionPreviewFlag(effect.EffectName, effect.ParamName);

            if (filter.FilterType == Infrastructure.Enums.Filters.FilterSmartSharpen ||
                filter.FilterType == Infrastructure.Enums.Filters.FilterSelectiveColorCorrection ||
                (filter.FilterType == Infrastructure.Enums.Filters.FilterLensCorrection && (effect.ParamName == "ChromaticAberrationB" || effect.ParamName == "ChromaticAberrationR")))
            {
                SetPreviewEffectParameterWithoutLowRes(document, filterEffect.FilterID, filterEffect.EffectID, filterEffect.ParamName, filterEffect.GetValue());
                return previewEffect;
            }

            SetPreviewEffectParameter(document, filterEffect.FilterID, filterEffect.EffectID, filterEffect.ParamName, filterEffect.GetValue());
            return previewEffect;
        }

        /// <summary>
        /// Установить необязательные данные и сохранить данные в асинхронном эффекте
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="effect">эффект</param>
        /// <param name="optionalData">необязательные данные</param>
        /// <returns>клонированный наследник интерфейса IEffect с установленным данными</returns>
        public IEffectDTO SetParameterOptionalDataBase(IImageDocument document, IEffectDTO effect, object optionalData, CancellationToken cancellationToken)
        {
            // The optional data is first passed through CacheOptionalData, which copies file-based
            // data into the document cache and stores the cached path, then sent to processing.
            // The state refresh happens before that, and null optional data returns null without
            // changing the effect.
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            var filterEffect = filter.Effects.Find(y => y.ParamName == effect.ParamName && y.EffectName == effect.EffectName);

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            filterEffect.ChangeState();

            return InternalSetParameterOptionalData(document, filterEffect, optionalData, cancellationToken);
        }

        /// <summary>
        /// Установить необязательные вторичные данные
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="effect">эффект</param>
        /// <param name="optionalDataInfo">вторичные необязательные данные</param>
        /// <returns>клонированный наследник интерфейса IEffect с установленным данными</returns>
        public IEffectDTO SetParameterOptionalDataInfoBase(IImageDocument document, IEffectDTO effect, object optionalDataInfo)
        {
            // Only stores the info on the live effect; nothing is sent to processing and no state
            // is refreshed.
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            var filterEffect = filter.Effects.Find(y => y.ParamName == effect.ParamName && y.EffectName == effect.EffectName);

            return InternalSetParameterOptionalDataInfo(filterEffect, optionalDataInfo);
        }

        /// <summary>
        /// Предпросмотр необязательных данных
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="effect">эффект</param>
        /// <param name="newOptionalData">необязательные данные</param>
        /// <returns>клонированный наследник интерфейса IEffect с установленным данными</returns>
        public IEffectDTO PreviewSetOptionalDataBase(IImageDocument document, IEffectDTO effect, object newOptionalData)
        {
            // Sends the new optional data on a clone to the low pipeline with a render, then
            // returns the original, unchanged effect rather than the clone. The data is not cached
            // first, unlike SetParameterOptionalDataBase.
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(document, layerID, filterID);

            var filterEffectOrig = filter.Effects.Find(y => y.ParamName == effect.ParamName && y.EffectName == effect.EffectName);

            var filterEffect = ((EffectDTO)filterEffectOrig).Clone() as EffectDTO;
            filterEffect.OptionalData = newOptionalData;

            var filterID2 = ((IEffectMIPL)filterEffect).FilterID;
            var effectID = ((IEffectMIPL)filterEffect).EffectID;
            var effectName = ((IEffectMIPL)filterEffect).ParamName;
            var optionalData = ((IEffectMIPL)filterEffect).OptionalData;

            SetPreviewParameterOptinalData(document, filterID2, effectID, effectName, optionalData);
            return filterEffectOrig;
        }

        /// <summary>
        /// Adds a filter by catalogue name. A DevelopFilter that the layer already has is not
        /// duplicated: the existing one is unhidden and returned. A DevelopFilter goes to index 0
        /// and is queued as first child, others are appended; a history filter supplies the ID, the
        /// hidden flag and the sub-filter tree.
        /// </summary>
        protected internal IFilterDTO AddFilterBase(IImageDocument document, uint layerID, string filterName, IFilterDTO historyFilter)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return null;
            }

            var filterInfo = _filtersInfo.GetAdjustmentLayerInfoByFilterName(filterName);
            if (filterInfo == null)
            {
                return null;
            }

            var filterType = FilterNamesCollection.ToFilterNamesEnum(filterInfo.Identifier);
            var historyFilterDodgeBurn = CheckDevelopAdjustmentLayer(filterType, layer);
            if (historyFilterDodgeBurn != null)
            {
                return historyFilterDodgeBurn;
            }

            var isFirstChild = IsFilterCanAddInFirstPosition(filterType);
            bool isHidden = false;
            if (historyFilter != null)
            {
                isHidden = historyFilter.IsHidden;
            }
            // Effects depend on the layer type and raw flag, and raw layers use NameRaw when the
            // catalogue provides one.
            var effectDTOs = filterInfo.GetEffects(layer.LayerType, layer.IsRaw);
            var name = filterInfo.Name;
            if (layer.IsRaw && !string.IsNullOrEmpty(filterInfo.NameRaw))
            {
                name = filterInfo.NameRaw;
            }

            // Unlike the private AddFilter, no develop parameters or default profile are applied
            // here; SetWorkspaceBase and ForceSetPresetBase copy values onto the filter
            // afterwards.
            var filter = CreateNewFilterBase(document, layer, layer.ID, name, filterType, effectDTOs, filterInfo.Child, historyFilter, isFirstChild, isHidden);

            if (isFirstChild)
            {
                layer.FiltersGroup.Filters.Insert(0, filter);
            }
            else
            {
                layer.FiltersGroup.Filters.Add(filter);
            }

            layer.ChangeState();

            return filter;
        }

        /// <summary>
        /// Builds a fresh filter tree from a workspace definition: every filter and effect gets new
        /// IDs and processing operations, and the finished list replaces the layer's group through
        /// SetFilterGroupBase. The workspace identifier is stored on the layer first.
        /// </summary>
        protected internal IFiltersGroupDTO CreateFilterGroupBase(IImageDocument document, ILayer layer,
                                                         WorkspaceInfo workspace)
        {
            var filtersGroup = _workspacesList.GetWorkspaceFiltersGroup(workspace, layer.LayerType, layer.IsRaw);
            (layer as Layer)?.SetWorkspaceId(workspace.Identifier);
            var filters = new List<IFilterDTO>();

            foreach (var filter in filtersGroup.Filters)
            {
                var newFilter = CreateNewFilterBase(document, layer, layer.ID, filter.Name,
                    filter.FilterType, filter.Effects.Cast<EffectDTO>().ToList(), filter.SubFilters, null);
                filters.Add(newFilter);
            }

            return SetFilterGroupBase(document, layer, filters);
        }

        /// <summary>
        /// Resolves the workspace's filter group for the layer's type and raw flag; null when the
        /// layer is unknown.
        /// </summary>
        private IFiltersGroupDTO GetWorkspaceFilterGroupBase(IImageDocument document, uint layerID, string workspaceId)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return null;
            }

            return _workspacesList.GetWorkspaceFiltersGroup(
                                        workspaceId, layer.LayerType, layer.IsRaw);
        }

        /// <summary>
        /// Image layers hold their own lens correction. For an adjustment layer at index 1 the
        /// request is redirected to the layer at index 0, and adjustment layers elsewhere get null.
        /// With isCreate the filter is added at first position when missing.
        /// </summary>
        internal IFilterDTO GetLensCorrectionBase(IImageDocument document, uint layerID, CancellationToken cancellationToken, bool isCreate = false)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return null;
            }

            switch (layer.LayerType)
            {
                case LayerTypeEnum.ImageLayer:
                    return GetLensCorrection(document, (Layer)layer, cancellationToken, isCreate);

                case LayerTypeEnum.AdjustmentLayer:
                    if (document.Layers.IndexOf(layer) == 1)
                    {
                        return GetLensCorrection(document, (Layer)document.Layers[0], cancellationToken, isCreate);
                    }
                    break;
            }
            return null;
        }

        internal bool IsCanContainLensCorrectionFilterBase(IImageDocument document, uint layerID)
        {
            // Requires the lens-correction permission and a document that has not been cancelled;
            // after that the same placement rule as GetLensCorrectionBase applies.
            if (!ApplicationHelper.Instance.IsEnabled(PermissionEnum.FilterLensCorrection) ||
                document.CancellationToken.IsCancellationRequested)
            {
                return false;
            }

            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return false;
            }

            switch (layer.LayerType)
            {
                case LayerTypeEnum.ImageLayer:
                    return true;
                case LayerTypeEnum.AdjustmentLayer:
                    if (document.Layers.IndexOf(layer) == 1)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        internal Task<bool> GetLayerHasSkyBaseAsync(IImageDocument document, uint layerID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return Task.FromResult(false);
            }

            // The check runs on the main processor through a PauseOperation, so it sees the
            // processing state after all main operations queued before it.
            return EnqueueOperationForMainWithoutRenderAsync<bool>(document, new PauseOperation<bool>(processing => processing.IsLayerHasSky(layerID)));
        }

        /// <summary>
        /// Searches only the top-level filters of the current layer; an unknown ID, or no current
        /// layer, sets both CurrentFilter and CurrentLayout to null.
        /// </summary>
        internal IFilterDTO SelectFilterBase(IImageDocument document, uint filterID)
        {
            var layer = document.CurrentLayer;
            var selectedFilter = layer?.FiltersGroup.Filters.Where(x => x.ID == filterID).FirstOrDefault();

            document.CurrentFilter = selectedFilter;
            document.CurrentLayout = selectedFilter;

            return selectedFilter;
        }

        /// <summary>
        /// Walks two fixed levels, FilterDodgeBurnPixels and then its FilterBlackPixels child,
        /// which is the black filter that PrepareFilterDodgeBurnBase fills.
        /// </summary>
        internal IFilterDTO GetFilterDodgeBurnBase(IFilterDTO filterDodgeBurn)
        {
            var dodgeBurnPixelsFilter = filterDodgeBurn.SubFilters.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterDodgeBurnPixels);

            if (dodgeBurnPixelsFilter == null)
            {
                return null;
            }

            return dodgeBurnPixelsFilter.SubFilters.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterBlackPixels);
        }

        /// <summary>
        /// Looks the parent layer up again by ID in the document, then returns its first top-level
        /// dodge-and-burn filter.
        /// </summary>
        internal IFilterDTO GetParentFilterDodgeBurnBase(IImageDocument document, ILayer parentLayer)
        {
            if (parentLayer == null)
            {
                return null;
            }

            var currentLayer = document.Layers.Find(x => x.ID == parentLayer.ID);
            if (currentLayer == null)
            {
                return null;
            }

            return currentLayer.FiltersGroup.Filters.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterDodgeBurn);
        }

        /// <summary>
        /// Resets every top-level filter of the layer; each reset also recurses into that filter's
        /// sub-filters.
        /// </summary>
        internal void ResetAllFiltersBase(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return;
            }

            ResetFilterGroup(document, layer, cancellationToken);
        }

        /// <summary>
        /// Acts only when the layer is the one at index 1, and then resets the entire filter group
        /// of layer 0, not just its lens-correction filter.
        /// </summary>
        internal void ResetLensCorrection(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return;
            }

            if (IsFirstAdjustmentLayer(document, layer))
            {
                ResetFilterGroup(document, (Layer)document.Layers[0], cancellationToken);
            }
        }

        /// <summary>
        /// Sub-filter IDs are accepted as well, since GetFilterByID searches the whole tree.
        /// </summary>
        internal void ResetFilterBase(IImageDocument document, uint layerID, uint filterID, CancellationToken cancellationToken)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            var filterDTO = GetFilterByID(document, layerID, filterID);
            if (filterDTO == null)
            {
                return;
            }

            ResetFilter(document, layer, filterDTO as FilterDTO, cancellationToken);
        }

        /// <summary>
        /// Processing is told about the move before the model list changes, and both use the
        /// positions read before the move. Example: oldPos 0 and newPos 2 remove the filter and
        /// reinsert it at index 2, then refresh the states at indices 0 and 1.
        /// </summary>
        protected internal void MoveFilterBase(IImageDocument document, uint layerID, uint filterID, uint moveOverFilterID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return;
            }

            var oldPos = layer.FiltersGroup.Filters.ToList().FindIndex(x => x.ID == filterID);
            var newPos = layer.FiltersGroup.Filters.ToList().FindIndex(x => x.ID == moveOverFilterID);

            Enqueue(document, new MoveFilterOperation(filterID, moveOverFilterID));

            var filter = layer.FiltersGroup.Filters[oldPos];
            layer.FiltersGroup.Filters.RemoveAt(oldPos);
            layer.FiltersGroup.Filters.Insert(newPos, filter);

            layer.ChangeState();
            ChangeFiltersStateRange(layer, oldPos, newPos);
        }

        /// <summary>
        /// Only the layer's top-level filters are scanned; dodge-and-burn filters nested in
        /// sub-filters are not included.
        /// </summary>
        internal List<IFilterDTO> GetFiltersListDodgeBurnBase(ILayer layer)
        {
            return layer.FiltersGroup.Filters.Where(x =>
                        x.FilterType == Infrastructure.Enums.Filters.FilterDodgeBurn).ToList();
        }

        internal List<IFilterDTO> GetFiltersListSunLightRaysBase(ILayer layer)
        {
            return layer.FiltersGroup.Filters.Where(x =>
                        x.FilterType == Infrastructure.Enums.Filters.FilterSunLightRays).ToList();
        }

        /// <summary>
        /// Each layer is cloned through Layer.Clone, and the result keeps the order of
        /// document.Layers.
        /// </summary>
        internal List<ILayer> CloneLayersBase(IImageDocument document)
        {
            var result = new List<ILayer>();
            document.Layers.ForEach(x =>
            {
                result.Add((Layer)x.Clone());
            });
            return result;
        }

        /// <summary>
        /// Works for any layout, layer or filter: the model receives the compressed mask bytes and
        /// processing receives the same list keyed by the layout ID. A null mask is passed through
        /// unchanged, which InternalSetMask relies on.
        /// </summary>
        protected internal void SetMaskBase(IImageDocument document, ILayout layout, List<byte> mask)
        {
            layout.Mask = mask;

            Enqueue(document, new SetMaskOperation(layout.ID, mask));
        }

        /// <summary>
        /// Applies a preset's values onto the layer's existing filters without adding or removing
        /// any, except that lens correction may be created. It is skipped when the same preset Uuid
        /// is already applied and unchanged. Filters with no counterpart in the preset are reset to
        /// defaults; matching is by FilterType and the first match wins.
        /// </summary>
        internal IFiltersGroupDTO SetPresetBase(IImageDocument document, uint layerID, IFiltersGroupDTO presetData, CancellationToken cancellationToken)
        {
            if (presetData == null)
            {
                return null;
            }

            if (!(document.Layers.Find(x => x.ID == layerID) is Layer layer))
            {
                return null;
            }

            // Example: group Uuid "a", preset Uuid "a" and IsPresetChanged false return null and
            // change nothing; once SetIsPresetChanged has cleared the Uuid, the same call applies
            // the preset.
            if (!string.IsNullOrEmpty(layer.FiltersGroup.Uuid) && layer.FiltersGroup.Uuid == presetData.Uuid && !layer.IsPresetChanged)
            {
                return null;
            }

            layer.IsPresetChanged = true;
            // The amount comes from the preset itself, not from the per-preset amounts stored on
            // the layer that ForceSetPresetBase uses.
            SetFiltersAmountBase(document, layer, presetData.Amount);

            var lensCorrectionPreset = presetData.Filters?.FirstOrDefault(x => x.FilterType == Infrastructure.Enums.Filters.FilterLensCorrection);
            if (lensCorrectionPreset != null)
            {
                // isCreate is true, so a preset with lens correction adds the filter to a layer
                // that lacks it; for the adjustment layer at index 1 it lands on layer 0.
                var lensCorrection = GetLensCorrectionBase(document, layer.ID, cancellationToken, true);
                if (lensCorrection != null)
                {
                    InternalSetFilterValues(document, layerID, lensCorrectionPreset, lensCorrection, cancellationToken);
                }
            }

            // Lens correction was handled above, so it is not applied a second time here.
            foreach (var filter in layer.FiltersGroup.Filters)
            {
                if (filter.FilterType == Infrastructure.Enums.Filters.FilterLensCorrection)
                {
                    continue;
                }

                IFilterDTO filterPreset = null;
                if (presetData.Filters != null)
                {
                    filterPreset = presetData.Filters.FirstOrDefault(x => x.FilterType == filter.FilterType);
                }

                InternalSetFilterValues(document, layerID, filterPreset, filter, cancellationToken);
            }
            // Afterwards the layer matches the preset but no workspace: a random workspace ID is
            // stored, so SetWorkspaceBase will not skip the next workspace it is given.
            layer.IsPresetChanged = false;
            layer.IsWorkspaceChanged = true;
            layer.SetWorkspaceId(Guid.NewGuid().ToString());
            layer.FiltersGroup.Uuid = presetData.Uuid;
            layer.ChangeState();
            return layer.FiltersGroup;
        }

        /// <summary>
        /// Replaces the layer's filters with the workspace's: every current filter is removed (a
        /// DevelopFilter on a non-adjustment layer is only hidden and reset), then each workspace
        /// filter is added by name and its values are copied in. Skipped when the layer already
        /// uses that workspace and has not changed since.
        /// </summary>
        internal IFiltersGroupDTO SetWorkspaceBase(IImageDocument document, uint layerID, string workspaceId, CancellationToken cancellationToken)
        {
            var workspace = GetWorkspaceFilterGroupBase(document, layerID, workspaceId);
            if (workspace == null)
            {
                return null;
            }

            var layer = document.Layers.Find(x => x.ID == layerID) as Layer;
            if (layer == null)
            {
                return null;
            }

            if (layer.WorkspaceIdentifier == workspaceId && !layer.IsWorkspaceChanged)
            {
                return null;
            }

            // Iterates a ToList copy because RemoveFilterBase changes the live list.
            layer.FiltersGroup.Filters.ToList().ForEach(x =>
            {
                RemoveFilterBase(document, layer, x.ID, cancellationToken);
            });

            foreach (var filter in workspace.Filters)
            {
                var filterName = FilterNamesCollection.ToFiltersName(filter.FilterType);

                // For a DevelopFilter kept hidden during removal, AddFilterBase returns that same
                // filter unhidden instead of creating a second one.
                var adjustmentFilter = AddFilterBase(document, layerID, filterName, null);
                if (adjustmentFilter == null)
                {
                    continue;
                }

                // Develop filters copy effects across their sub-filters by parameter name instead
                // of using the general per-filter path.
                if (adjustmentFilter.FilterType == Infrastructure.Enums.Filters.DevelopFilter)
                {
                    InternalSetDevelopFilterValues(document, layerID, filter, adjustmentFilter, cancellationToken);
                    continue;
                }

                InternalSetFilterValues(document, layerID, filter, adjustmentFilter, cancellationToken);
            }

            layer.IsWorkspaceChanged = false;
            layer.SetWorkspaceId(workspaceId);
            layer.FiltersGroup.Uuid = workspace.Uuid;
            layer.ChangeState();

            return layer.FiltersGroup;
        }

        /// <summary>
        /// Like SetWorkspaceBase but driven by preset data and without the already-applied check:
        /// the filters are rebuilt from the preset, and the amount is taken from the layer's stored
        /// amount for the preset's Uuid.
        /// </summary>
        protected internal IFiltersGroupDTO ForceSetPresetBase(IImageDocument document, uint layerID, IFiltersGroupDTO presetData, CancellationToken cancellationToken)
        {
            if (presetData == null)
            {
                return null;
            }

            if (!(document.Layers.Find(x => x.ID == layerID) is Layer layer))
            {
                return null;
            }

            UpdateAmount(document, presetData, layer);

            layer.FiltersGroup.Filters.ToList().ForEach(x =>
            {
                RemoveFilterBase(document, layer, x.ID, cancellationToken);
            });

            if (presetData.Filters != null)
            {
                foreach (var filter in presetData.Filters)
                {
                    var filterInfo = _filtersInfo.GetAdjustmentLayerInfo(FilterNamesCollection.ToFiltersName(filter.FilterType));
                    var adjustmentFilter = AddFilterBase(document, layerID, FilterNamesCollection.ToFiltersName(filter.FilterType), null);
                    if (adjustmentFilter == null)
                    {
                        continue;
                    }

                    if (adjustmentFilter.FilterType == Infrastructure.Enums.Filters.DevelopFilter)
                    {
                        InternalSetDevelopFilterValues(document, layerID, filter, adjustmentFilter, cancellationToken);
                        continue;
                    }

                    InternalSetFilterValues(document, layerID, filter, adjustmentFilter, cancellationToken);
                }
            }

            layer.IsPresetChanged = false;
            layer.IsWorkspaceChanged = true;
            layer.SetWorkspaceId(Guid.NewGuid().ToString());
            layer.FiltersGroup.Uuid = presetData.Uuid;
            layer.ChangeState();

            return layer.FiltersGroup;
        }

        /// <summary>
        /// A preset without Uuid leaves the amount untouched. Example: LayerPresetAmounts holding
        /// 0.4 for the Uuid gives amount 0.4; no entry gives 1.0.
        /// </summary>
        private void UpdateAmount(IImageDocument document, IFiltersGroupDTO presetData, Layer layer)
        {
            if (presetData.Uuid == null)
            {
                return;
            }

            var amount = layer.LayerPresetAmounts.ContainsKey(presetData.Uuid) ? layer.LayerPresetAmounts[presetData.Uuid] : 1.0;
            SetFiltersAmountBase(document, layer, amount);
        }

        /// <summary>
        /// Finds the last image layer at or before layerID in list order, and returns null when
        /// layerID is absent or no image layer comes at or before it. The foreground is sized from
        /// the current layer, the background from the current image with crop applied, and both
        /// images are produced on the main pipeline.
        /// </summary>
        public async Task<TransformPreparedImages> PrepareTransformAsync(IImageDocument document, uint layerID)
        {
            Layer imageLayer = null;
            var isLayerIDExist = false;
            foreach (var documentLayer in document.Layers)
            {
                if (documentLayer.LayerType == LayerTypeEnum.ImageLayer)
                {
                    imageLayer = (Layer)documentLayer;
                }

                if (documentLayer.ID == layerID)
                {
                    isLayerIDExist = true;
                    break;
                }
            }

            if (!isLayerIDExist || imageLayer == null)
            {
                return null;
            }

            var foregroundProcessorSettings = GetTransformImageProcessorSettings(document.CurrentLayer.GetImageSize());

            var backgroundProcessorSettings = GetTransformImageProcessorSettings(document.ImageStorage.ImageInfo.CurrentImageSize);
            backgroundProcessorSettings.IsApplyCrop = true;

            // images may be null, in which case the result still carries the layer while both
            // images are null.
            var images = await EnqueueOperationForMainWithoutRenderAsync(document,
                new PrepareTransformOperation(imageLayer.ID, foregroundProcessorSettings, backgroundProcessorSettings, document.ImageStorage.FlipRotateInfo));
            var preparedResult = new TransformPreparedImages()
            {
                ForegroundImageLayer = imageLayer,
                ForegroundImage = images?.Foreground,
                BackgroundImage = images?.Background
            };

            return preparedResult;
        }

        /// <summary>
        /// Inputs larger than 1700 pixels on either side are reduced with the fit-to-screen sizing;
        /// smaller ones are processed at full size. Example: 4000×3000 is shrunk, 1600×1200 stays
        /// as it is. The processing ROI always covers the whole input size.
        /// </summary>
        private ImageProcessorSettingsWrapper GetTransformImageProcessorSettings(Size size)
        {
            var imageResize = new ImageResizing();
            Size fitsToScreenSize = (size.Width > 1700 ||
                size.Height > 1700) ?
            imageResize.GetFitToScreenImageSize(size)
            : size;

            var processorSettings = new ImageProcessorSettingsWrapper()
            {
                ProcessingROI = new Rectangle(Point.Empty, size),
                ProcessingSize = fitsToScreenSize,
                FinalRect = Rectangle.Empty,
                IsApplyCrop = false,
                IsExportMode = false,
                IsLensCorrectionPreview = false,
                IsPreviewQuality = false,
                IsUseCache = false
            };

            return processorSettings;
        }
        /// <summary>
        /// Stores the matrix on the layer, then narrows IsPreviewProcessing so it stays true only
        /// for image layers whose texture is not synthetic. The same matrix object, cast to
        /// AffineTransformWrapper, carries the document transform, crop, canvas size and flags to
        /// processing.
        /// </summary>
        public void SetTransformMatrixBase(IImageDocument document, SetTransformMatrixParameters parameters)
        {
            var layer = (Layer)document.Layers.First(l => l.ID == parameters.LayerID);
            if (layer != null)
            {
                layer.TransformMatrix = parameters.Matrix;
                layer.ChangeState();
                if (parameters.IsPreviewProcessing)
                {
                    parameters.IsPreviewProcessing = layer.LayerType == LayerTypeEnum.ImageLayer && !layer.GetIsSyntheticTexture();
                }
            }

            var transform = (AffineTransformWrapper)parameters.Matrix;
            transform.DocumentTransform = parameters.TransformFromDoc;
            transform.AppendCropTransform = parameters.AppendCropTransform;
            transform.PreferredCanvasSize = parameters.PreferredCanvasSize;
            transform.IsOriginalLayer = parameters.IsOriginalLayer;
            transform.IsPreviewProcessing = parameters.IsPreviewProcessing;
            Enqueue(document, new SetTransformMatrixOperation(parameters.LayerID, transform));
        }

        public Task<Matrix?> GetTransformMatrixBase(IImageDocument document, uint layerID, bool matrixForDoc)
        {
            // Read on the main pipeline after all operations queued before it; matrixForDoc is
            // passed through to the operation unchanged.
            return EnqueueOperationForMainWithoutRenderAsync<Matrix?>(document, new GetTransformMatrixOperation(layerID, matrixForDoc));
        }

        /// <summary>
        /// Uses the last image layer in list order whose state is Default; null when there is none
        /// or it has no image source.
        /// </summary>
        protected TemperatureTintData GetTemperatureTintBase(IImageDocument document, Point pixelPosition)
        {
            var layer = document.Layers.LastOrDefault(l => l.LayerType == LayerTypeEnum.ImageLayer && l.LayerEnabled == LayerEnabledEnum.Default);
            return layer?.ImageSource?.GetTemperatureTintForImagePoint(pixelPosition);
        }

        /// <summary>
        /// Same layer choice as the point overload, but the temperature and tint are derived from a
        /// given pixel value instead of a position.
        /// </summary>
        protected TemperatureTintData GetTemperatureTintBase(IImageDocument document, PixelRGBFloat pixel)
        {
            var layer = document.Layers.LastOrDefault(l => l.LayerType == LayerTypeEnum.ImageLayer && l.LayerEnabled == LayerEnabledEnum.Default);
            return layer?.ImageSource?.GetTemperatureTintForImagePixel(pixel);
        }

        /// <summary>
        /// Both the mask state and the layer state are refreshed; nothing is sent to processing.
        /// </summary>
        protected void ChangeLayerMaskStateBase(ILayer layer)
        {
            (layer as Layer)?.ChangeMaskState();
            (layer as Layer)?.ChangeState();
        }

        /// <summary>
        /// The filter's mask state changes, then the layer, the filter and, for a sub-filter, each
        /// of its ancestors get a new state.
        /// </summary>
        protected void ChangeFilterMaskStateBase(IImageDocument document, IFilterDTO filter, uint layerID)
        {
            if (filter != null)
            {
                (filter as FilterDTO)?.ChangeMaskState();
                ChangeStatesIfFilterChanged(document, layerID, filter.ID);
            }
        }

        /// <summary>
        /// MaskUpdateModel drives the update and reports back through maskChanged with the preview
        /// bitmap and the compressed mask bytes.
        /// </summary>
        protected void LayoutMaskUpdateBase(IImageDocument document, MaskUpdateParameters maskUpdateParameters, Action<IImageDocument, MaskUpdateParameters, BitmapSource, List<byte>> maskChanged)
        {
            MaskUpdateModel maskUpdateModel = new MaskUpdateModel(document, maskUpdateParameters, maskChanged);
            maskUpdateModel.Update();
        }

        /// <summary>
        /// The preview bitmap is always stored. Unless only the preview is being updated, the
        /// compressed mask is stored when the layer has a non-empty mask state, and with
        /// IsCacheMask it is also cached under parameters.MaskState, marking the layer cached only
        /// when that state is the layer's current one. Returns the bitmap, or null for missing
        /// parameters.
        /// </summary>
        protected BitmapSource LayerMaskChangedBase(IImageDocument document, MaskUpdateParameters parameters, BitmapSource imageMask, List<byte> compressedMask)
        {
            BitmapSource result = null;
            if (parameters != null && parameters.Layout != null)
            {
                var layer = parameters.Layout as Layer;
                layer.ImageMask = imageMask;
                if (!parameters.IsUpdateOnlyPreview)
                {
                    if (layer.MaskState != Guid.Empty)
                    {
                        layer.Mask = compressedMask;
                    }

                    if (parameters.IsCacheMask)
                    {
                        document.CacheManager.AddMaskToResources(parameters.MaskState, compressedMask);
                        if (layer.MaskState != Guid.Empty && layer.MaskState == parameters.MaskState)
                        {
                            layer.SetMaskCachedFlag();
                        }
                    }
                }

                result = imageMask;
            }
            return result;
        }


        /// <summary>
        /// Same rules as LayerMaskChangedBase, applied to a filter: each layer's tree is searched
        /// for the layout ID and only the first match is updated.
        /// </summary>
        protected BitmapSource FilterMaskChangedBase(IImageDocument document, MaskUpdateParameters parameters, BitmapSource imageMask, List<byte> compressedMask)
        {
            BitmapSource result = null;
            if (parameters != null && parameters.Layout != null)
            {
                foreach (var documentLayer in document.Layers)
                {
                    var filter = GetFilterByID(document, documentLayer.ID, parameters.Layout.ID);
                    if (filter != null)
                    {
                        var filterDTO = filter as FilterDTO;
                        filterDTO.ImageMask = imageMask;
                        if (!parameters.IsUpdateOnlyPreview)
                        {
                            if (filterDTO.MaskState != Guid.Empty)
                            {
                                filterDTO.Mask = compressedMask;
                            }

                            if (parameters.IsCacheMask)
                            {
                                document.CacheManager.AddMaskToResources(parameters.MaskState, compressedMask);
                                if (filterDTO.MaskState != Guid.Empty && filterDTO.MaskState == parameters.MaskState)
                                {
                                    filterDTO.SetMaskCachedFlag();
                                }
                            }
                        }

                        result = imageMask;
                        break;
                    }
                }
            }

            return result;
        }

        protected Task<MiplMaskEmptyParameters> GetMaskEmptyParametersBaseAsync(IImageDocument document, uint layerID)
        {
            var selectedLayer = GetLayer(document, layerID);
            if (selectedLayer == null)
            {
                return null;
            }

            var maskGetEmpty = new GetEmptyMaskModel();
            return maskGetEmpty.MaskGetIsEmptyAsync(document.ProcessingManager, selectedLayer.ID);
        }

        #endregion LayersManager Base Methods

        #region Change Filters

        #region Base Filter Functions

        /// <summary>
        /// Always sends the enable operation, even when the boolean value does not change, and then
        /// reports whether the enum value changed. Example: Turned to Turned returns false but
        /// still queues an operation.
        /// </summary>
        protected bool ChangeLayerEnabled(IImageDocument document, ILayer layer, LayerEnabledEnum layerEnabled)
        {
            var enable = LayerEnableEnumConverter.ConvertToBool(layerEnabled);
            Enqueue(document, new SetLayerEnableOperation(layer.ID, enable));

            var isStateChanged = !(layer.LayerEnabled == layerEnabled);
            ((Layer)layer).LayerEnabled = layerEnabled;

            return isStateChanged;
        }

        #endregion Base Filter Functions

        #region Methods For Colorcubes Workspaces

        /// <summary>
        /// Effects sharing an EffectName form one processing effect: the group gets a single new
        /// effect ID, each DTO is cloned under it, and one AddEffectOperation carries the whole
        /// group. Example: three entries, two named X and one named Y, create two effect IDs and
        /// two operations. Cancellation is checked before each effect.
        /// </summary>
        private List<IEffectDTO> CreateFilterEffectsList(IImageDocument document, ILayer layer, uint parentID, List<EffectDTO> infoEffectDTO)
        {
            var listEffects = new List<IEffectDTO>();
            var infoEffectGrouped = from p in infoEffectDTO
                                    group p by p.EffectName into g
                                    select g;

            foreach (var filter in infoEffectGrouped)
            {
                //группируем для колоркубов
                var effectID = document.NumberGeneratorService.GetNextID();
                var effectGroup = new List<EffectDTO>();
                foreach (var effect in filter)
                {
                    document.CancellationToken.ThrowIfCancellationRequested();

                    var effectDTO = CreateEffectDTO(layer, parentID, effectID, effect);
                    effectGroup.Add(effectDTO);
                }

                CreateEffectInMipl(document, ((Layer)layer).ImageSource, parentID, effectID, filter.Key, effectGroup);
                listEffects.AddRange(effectGroup);
            }
            return listEffects;
        }

        /// <summary>
        /// Temperature and Tint on raw image layers are wrapped as NormalizedEffectDTO, which
        /// InternalSetEffectParameter can carry over by normalized value; all other effects are
        /// plain clones. Each clone is tied to its layer, filter and effect ID.
        /// </summary>
        private EffectDTO CreateEffectDTO(ILayer layer, uint parentID, uint effectID, IEffectDTO effect)
        {
            var effectDTO = layer.IsRaw && layer.LayerType == LayerTypeEnum.ImageLayer && (effect.ParamName == "Temperature" || effect.ParamName == "Tint") ?
                    new NormalizedEffectDTO((EffectDTO)effect.Clone()) : (EffectDTO)effect.Clone();

            effectDTO.EffectID = effectID;
            effectDTO.LayerID = layer.ID;
            effectDTO.FilterID = parentID;

            CheckEffectDefault(layer, effectDTO);

            effectDTO.ChangeState();
            return effectDTO;
        }

        /// <summary>
        /// Only raw image layers take image-specific defaults: the image supplies a default for the
        /// effect, non-linear effects convert it to the model scale, and the value is reset to that
        /// default. A missing image gives 0 as the raw default.
        /// </summary>
        private void CheckEffectDefault(ILayer layer, EffectDTO effect)
        {
            if (!layer.IsRaw || layer.LayerType != LayerTypeEnum.ImageLayer)
            {
                return;
            }

            var image = ((Layer)layer).ImageSource;

            if (_disposed)
            {
                return;
            }

            var raw = image != null ? image.GetImageSpecificDefaultParameter(effect.EffectName, effect.ParamName) : 0f;

            if (effect.IsNonLinearForRaw)
            {
                effect.Default = effect.ConverterToModel(raw, effect);
            }
            else
            {
                effect.Default = raw;
            }

            effect.Value = effect.Default;
        }

        /// <summary>
        /// Creates a filter model and queues its creation before its effects and sub-filters, so
        /// processing has the parent before any child refers to it. A history filter's ID is
        /// reused, otherwise a new one is drawn. This overload takes sub-filters as filter DTOs and
        /// always creates the filter visible.
        /// </summary>
        private FilterDTO CreateNewFilterBase(IImageDocument document, ILayer layer, uint parentID, string name, Infrastructure.Enums.Filters filterType,
                                         List<EffectDTO> effectsDTO, List<IFilterDTO> subFilters, IFilterDTO historyFilter, bool isFirstChild = false)
        {
            uint newFilterID;
            if (historyFilter != null)
            {
                newFilterID = historyFilter.ID;
            }
            else
            {
                newFilterID = document.NumberGeneratorService.GetNextID();
            }

            var filter = new FilterDTO(filterType, name, newFilterID, parentID, false, layer.ID);

            Enqueue(document, new AddFilterLayerOperation(parentID,
                        newFilterID, isFirstChild));

            List<IFilterDTO> subFiltersFromHistory = null;
            if (historyFilter != null)
            {
                subFiltersFromHistory = historyFilter.SubFilters;
            }

            filter.Effects = CreateFilterEffectsList(document, layer, newFilterID, effectsDTO);
            filter.SubFilters = CreateSubFilters(document, layer, filter.ID, subFilters, subFiltersFromHistory);
            return filter;
        }

        /// <summary>
        /// Catalogue variant: sub-filters come from AdjustmentLayerInfo entries, and isHidden is
        /// passed to the new filter.
        /// </summary>
        private FilterDTO CreateNewFilterBase(IImageDocument document, ILayer layer, uint parentID, string name, Infrastructure.Enums.Filters filterType,
                                          List<EffectDTO> effectsDTO, List<AdjustmentLayerInfo> subFilters, IFilterDTO historyFilter, bool isFirstChild = false, bool isHidden = false)
        {
            uint newFilterID;
            if (historyFilter != null)
            {
                newFilterID = historyFilter.ID;
            }
            else
            {
                newFilterID = document.NumberGeneratorService.GetNextID();
            }

            var filter = new FilterDTO(filterType, name, newFilterID, parentID, isHidden, layer.ID);

            Enqueue(document, new AddFilterLayerOperation(parentID,
                        newFilterID, isFirstChild));

            List<IFilterDTO> subFiltersFromHistory = null;
            if (historyFilter != null)
            {
                subFiltersFromHistory = historyFilter.SubFilters;
            }

            filter.Effects = CreateFilterEffectsList(document, layer, newFilterID, effectsDTO);
            filter.SubFilters = CreateSubFilters(document, layer, filter.ID, subFilters, subFiltersFromHistory);
            return filter;
        }

        /// <summary>
        /// Resets the filter and, recursively, its sub-filters (queuing blend mode, opacity and
        /// reset operations for each), reapplies develop parameters and the default profile when it
        /// is a DevelopFilter, then refreshes states along the filter path.
        /// </summary>
        private void ResetFilter(IImageDocument document, ILayer layer, FilterDTO filterDTO, CancellationToken cancellationToken)
        {
            ResetFilterData(document, filterDTO);
            ResetSubFilters(document, filterDTO.SubFilters);

            SetDevelopParameters(document, layer, null, filterDTO, cancellationToken);
            //нужно, т.к. фильтр может быть подфильтром
            ChangeStatesIfFilterChanged(layer, filterDTO.ID);
        }

        /// <summary>
        /// Compares against index 1, the slot whose lens correction is redirected to layer 0; the
        /// list must hold at least two layers.
        /// </summary>
        private bool IsFirstAdjustmentLayer(IImageDocument document, Layer layer)
        {
            return layer == document.Layers[1];
        }

        /// <summary>
        /// Copies a source filter tree onto a destination: properties first (hidden flag, mask,
        /// opacity, blend mode, enabled), then effects matched by parameter name, then sub-filters
        /// matched by FilterType, recursively. A missing source resets the destination, except for
        /// lens correction, which is left as it is; a missing destination is skipped.
        /// </summary>
        private void InternalSetFilterValues(IImageDocument document, uint layerID, IFilterDTO filterSource, IFilterDTO filterDestination, CancellationToken cancellationToken)
        {
            if (filterDestination == null)
            {
                return;
            }

            if (filterSource == null)
            {
                if (filterDestination.FilterType == Infrastructure.Enums.Filters.FilterLensCorrection)
                {
                    return;
                }

                ResetFilterBase(document, filterDestination.ParentLayerID, filterDestination.ID, cancellationToken);
                return;
            }

            InternalSetFilterProperties(document, layerID, filterSource, filterDestination, cancellationToken);

            for (int i = 0; i < filterSource.Effects.Count; i++)
            {
                IEffectDTO filterDestinationEffect = null;
                // In the ContentSDK application effects must match on EffectName as well as
                // ParamName; elsewhere ParamName alone decides, so the first effect with that name
                // wins.
                if (ApplicationHelper.Instance.AppInfo.ApplicationID == ApplicationIDEnum.ContentSDK)
                {
                    filterDestinationEffect = filterDestination.Effects.FirstOrDefault(x => x.ParamName == filterSource.Effects[i].ParamName && x.EffectName == filterSource.Effects[i].EffectName);
                }
                else
                {
                    filterDestinationEffect = filterDestination.Effects.FirstOrDefault(x => x.ParamName == filterSource.Effects[i].ParamName);
                }

                if (filterDestinationEffect != null)
                {
                    InternalSetEffect(document, filterSource.Effects[i],
                        filterDestinationEffect, cancellationToken);
                }
            }

            ((FilterDTO)filterDestination).ChangeState();

            if (filterSource.SubFilters == null || filterDestination.SubFilters == null)
            {
                return;
            }

            for (int i = 0; i < filterSource.SubFilters.Count; i++)
            {
                var filterDestinationSubFilter = filterDestination.SubFilters.FirstOrDefault(x => x.FilterType == filterSource.SubFilters[i].FilterType);

                InternalSetFilterValues(document, layerID, filterSource.SubFilters[i],
                                        filterDestinationSubFilter, cancellationToken);
            }
        }

        /// <summary>
        /// Opacity, blend mode and enabled state are sent only when they differ, so an unchanged
        /// filter produces no such operations.
        /// </summary>
        private void InternalSetFilterProperties(IImageDocument document, uint layerID, IFilterDTO filterSource, IFilterDTO filterDestination, CancellationToken cancellationToken)
        {
            ((FilterDTO)filterDestination).SetIsHiddenFilter(filterSource.IsHidden);

            InternalSetMask(document, filterSource, filterDestination, cancellationToken);

            if (filterSource.Opacity != filterDestination.Opacity)
            {
                SetFilterOpacityBase(document, layerID, filterDestination.ID, filterSource.Opacity);
            }

            if (filterSource.BlendMode != filterDestination.BlendMode)
            {
                SetFilterBlendModeBase(document, layerID, filterDestination.ID, filterSource.BlendMode);
            }

            if (filterSource.LayerEnabled != filterDestination.LayerEnabled)
            {
                SetFilterEnabledBase(document, layerID, filterDestination.ID, filterSource.LayerEnabled == LayerEnabledEnum.Default);
            }
        }

        /// <summary>
        /// Masks are fetched from the document cache by the source's mask state. Equal states mean
        /// nothing to do. If the cache has no mask and the destination has none either, only the
        /// state is set to Guid.Empty; otherwise the mask, which may be null, is set and the state
        /// becomes the source's, or Guid.Empty when the cache had nothing.
        /// </summary>
        private void InternalSetMask(IImageDocument document, IFilterDTO filterSource, IFilterDTO filterDestination, CancellationToken cancellationToken)
        {
            if (filterDestination.MaskState.Equals(filterSource.MaskState))
            {
                return;
            }

            var mask = document.CacheManager.GetMaskFromResources(filterSource.MaskState, cancellationToken);
            if (mask == null && filterDestination.Mask == null)
            {
                ((FilterDTO)filterDestination).SetMaskStateFromHistory(Guid.Empty);
                return;
            }

            SetMaskBase(document, filterDestination, mask);

            Guid maskState = mask == null
                ? Guid.Empty
                : filterSource.MaskState;

            ((FilterDTO)filterDestination).SetMaskStateFromHistory(maskState);
        }

        /// <summary>
        /// Both filters must be DevelopFilter and have sub-filters. Effects are flattened across
        /// one level of sub-filters on each side and matched by parameter name only; afterwards
        /// develop parameters and the profile are copied from the source.
        /// </summary>
        private void InternalSetDevelopFilterValues(IImageDocument document, uint layerID, IFilterDTO filterSource, IFilterDTO filterDestination, CancellationToken cancellationToken)
        {
            if (filterDestination == null || filterSource == null)
            {
                return;
            }

            if (filterSource.SubFilters == null || filterDestination.SubFilters == null)
            {
                return;
            }

            if (filterSource.FilterType != Infrastructure.Enums.Filters.DevelopFilter ||
                filterSource.FilterType != filterDestination.FilterType)
            {
                return;
            }

            InternalSetFilterProperties(document, layerID, filterSource, filterDestination, cancellationToken);

            var listSourceEffects = new List<IEffectDTO>();
            filterSource.SubFilters.ForEach(x => listSourceEffects.AddRange(x.Effects));
            var listDestinationEffects = new List<IEffectDTO>();
            filterDestination.SubFilters.ForEach(x => listDestinationEffects.AddRange(x.Effects));

            foreach (IEffectDTO effect in listSourceEffects)
            {
                var filterDestinationEffect = listDestinationEffects.FirstOrDefault(x => x.ParamName == effect.ParamName);

                if (filterDestinationEffect != null)
                {
                    InternalSetEffect(document, effect, filterDestinationEffect, cancellationToken);
                }
            }

            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            SetDevelopParameters(document, layer, filterSource, filterDestination, cancellationToken);
        }

        /// <summary>
        /// Does nothing when neither side reports IsEffectChanged. Otherwise the optional data info
        /// is set first, then the optional data (cached and queued), then the value, going through
        /// normalization when the source is a NormalizedEffectDTO.
        /// </summary>
        private void InternalSetEffect(IImageDocument document, IEffectDTO effectSource, IEffectDTO effectDestination, CancellationToken cancellationToken)
        {
            if (effectDestination == null || effectSource == null)
            {
                return;
            }

            var isEffectChanged = ((EffectDTO)(effectSource)).IsEffectChanged();
            var isDestinationChanged = ((EffectDTO)effectDestination).IsEffectChanged();
            if (!isEffectChanged && !isDestinationChanged)
            {
                return;
            }

            InternalSetParameterOptionalDataInfo(effectDestination, effectSource.OptionalDataInfo);
            InternalSetParameterOptionalData(document, effectDestination, effectSource.OptionalData, cancellationToken);

            if (effectSource is NormalizedEffectDTO normalizedEffect)
            {
                InternalSetEffectParameter(document, effectDestination, normalizedEffect, false);
            }
            else
            {
                InternalSetEffectParameter(document, effectDestination, effectSource.Value, false);
            }
            effectDestination.ChangeState();
        }

        /// <summary>
        /// Finds the live effect for a source effect by its layer, filter, parameter name and
        /// effect name; null when the filter is missing.
        /// </summary>
        private IEffectDTO GetEffectDTO(IImageDocument document, IEffectDTO effectSource)
        {
            var layerID = ((EffectDTO)effectSource).LayerID;
            var filterID = ((EffectDTO)effectSource).FilterID;

            var filter = GetFilterByID(document, layerID, filterID);
            if (filter == null)
            {
                return null;
            }

            return filter.Effects.Find(y => y.ParamName == effectSource.ParamName && y.EffectName == effectSource.EffectName);
        }

        /// <summary>
        /// Searches the develop filter's sub-filters for the first effect with the parameter name
        /// and returns if there is none. The three switches are mirrored into
        /// layer.DevelopParameters, which SetDevelopParameters reads back on later resets; then the
        /// value is stored and queued with clearCache set.
        /// </summary>
        internal void SetDevelopParameterValue(IImageDocument document, ILayer layer, IFilterDTO developFilter, string paramName, double value)
        {
            IEffectDTO effect = null;
            foreach (var filter in developFilter.SubFilters)
            {
                effect = filter.Effects.FirstOrDefault(y => y.ParamName == paramName);
                if (effect != null)
                {
                    break;
                }
            }

            if (effect == null)
            {
                return;
            }

            switch (paramName)
            {
                case "DefringeOn":
                    layer.DevelopParameters.Defringe = value;
                    break;

                case "AutoLensCorrectionOn":
                    layer.DevelopParameters.FixLensDistortion = value;
                    break;

                case "ChromaticAberrationOn":
                    layer.DevelopParameters.RemoveChromaticAberration = value;
                    break;
            }


            ((EffectDTO)effect).Value = value;

            SetEffectParameter(document, ((IEffectMIPL)effect).FilterID,
                ((IEffectMIPL)effect).EffectID, paramName, (float)value, true);
        }
    
        /// <summary>
        /// When both the live and the history effect are normalized and the layer is an image
        /// layer, the history's normalized value (filled in first if NaN) is copied to the live
        /// effect and converted back using the live effect's Default rather than the history's. In
        /// every other case the history's plain value is used.
        /// </summary>
        private IEffectDTO InternalSetEffectParameter(IImageDocument document, IEffectDTO effectDTO, IEffectDTO historyEffect, bool clearCache = false)
        {
            var normalizedEffectOrig = effectDTO as NormalizedEffectDTO;
            var normalizedEffectHistory = historyEffect as NormalizedEffectDTO;
            if (normalizedEffectOrig == null || normalizedEffectHistory == null)
            {
                return InternalSetEffectParameter(document, effectDTO, historyEffect.Value, clearCache);
            }

            var layer = GetLayer(document, normalizedEffectOrig.LayerID);
            if (layer != null && layer.LayerType == LayerTypeEnum.ImageLayer)
            {
                //Если вдруг нормализованное значение осталось незаполненным - заполним его
                if (double.IsNaN(normalizedEffectHistory.NormalizedValue))
                {
                    normalizedEffectHistory.NormalizedValue = EffectDTONormalizeValueHelper.NormalizeValue(normalizedEffectHistory, normalizedEffectOrig.Default);
                }

                //Переносим нормализованное значение из истории в изображение
                normalizedEffectOrig.NormalizedValue = normalizedEffectHistory.NormalizedValue;

                var denormalizedValue = double.NaN;
                //Денормализуем его обратно относительно "сырого" изображения
                denormalizedValue = EffectDTONormalizeValueHelper.DenormalizeValue(normalizedEffectHistory, normalizedEffectOrig.Default);
                return InternalSetEffectParameter(document, normalizedEffectOrig, denormalizedValue, clearCache);
            }

            return InternalSetEffectParameter(document, effectDTO, historyEffect.Value, clearCache);
        }

        /// <summary>
        /// Processing receives effectMIPL.GetValue() as a float, not the value argument itself.
        /// </summary>
        private IEffectDTO InternalSetEffectParameter(IImageDocument document, IEffectDTO effectDTO, double value, bool clearCache = false)
        {
            ((EffectDTO)effectDTO).Value = value;
            var effectMIPL = (IEffectMIPL)effectDTO;

            SetEffectParameter(document, effectMIPL.FilterID,
                effectMIPL.EffectID, effectMIPL.ParamName, effectMIPL.GetValue(), clearCache);

            return effectDTO;
        }

        /// <summary>
        /// Null optional data is ignored and returns null; otherwise the cached form replaces the
        /// data on the effect before it is queued.
        /// </summary>
        private IEffectDTO InternalSetParameterOptionalData(IImageDocument document, IEffectDTO effectDTO, object optionalData, CancellationToken cancellationToken)
        {
            if (optionalData == null)
            {
                return null;
            }

            object cachedOptionalData = CacheOptionalData(document, effectDTO, optionalData, cancellationToken);
            ((EffectDTO)effectDTO).OptionalData = cachedOptionalData;
            var effectMIPL = (IEffectMIPL)effectDTO;
            SetParameterOptinalData(document, effectMIPL.FilterID,
                effectMIPL.EffectID, effectMIPL.ParamName, effectMIPL.OptionalData);
            return effectDTO;
        }

        private IEffectDTO InternalSetParameterOptionalDataInfo(IEffectDTO effectDTO, object optionalDataInfo)
        {
            effectDTO.OptionalDataInfo = optionalDataInfo;

            return effectDTO;
        }

        #endregion Methods For Colorcubes Workspaces

        #region Methods For ChangeLayersEnabled

        /// <summary>
        /// Example with the current layer at index 2: a Default layer at index 3 becomes Dependent
        /// (true), a Dependent layer at index 1 becomes Default (true), and a Turned layer has its
        /// disable operation sent again and returns false.
        /// </summary>
        private bool CheckLayerEnabled(IImageDocument document, ILayer layer, int indexCurrentLayer)
        {
            var index = document.Layers.IndexOf(layer);

            switch (layer.LayerEnabled)
            {
                case LayerEnabledEnum.Turned:
                    return ChangeLayerEnabled(document, layer, LayerEnabledEnum.Turned);

                case LayerEnabledEnum.Dependent:
                    if (indexCurrentLayer >= index)
                    {
                        return ChangeLayerEnabled(document, layer, LayerEnabledEnum.Default);
                    }
                    break;

                case LayerEnabledEnum.Default:
                    if (indexCurrentLayer < index)
                    {
                        return ChangeLayerEnabled(document, layer, LayerEnabledEnum.Dependent);
                    }
                    break;
            }
            return false;
        }

        #endregion Methods For ChangeLayersEnabled

        #region Base For ChangeFilters

        /// <summary>
        /// Iterates a copy of the filter list and refreshes the layer state once at the end.
        /// </summary>
        private void ResetFilterGroup(IImageDocument document, Layer layer, CancellationToken cancellationToken)
        {
            var filterDTOs = layer.FiltersGroup.Filters.ToList();
            foreach (var filter in filterDTOs)
            {
                ResetFilter(document, layer, filter as FilterDTO, cancellationToken);
            }
            layer.ChangeState();
        }

        /// <summary>
        /// The operation is sent only when the boolean form of the state changes, while the return
        /// value reports any change of the enum value itself.
        /// </summary>
        private bool ChangeLayerEnabled(IImageDocument document, Layer layer, LayerEnabledEnum layerEnabled)
        {
            var layerCurrentState = LayerEnableEnumConverter.ConvertToBool(layer.LayerEnabled);
            var layerNewState = LayerEnableEnumConverter.ConvertToBool(layerEnabled);
            if (layerCurrentState != layerNewState)
            {
                Enqueue(document, new SetLayerEnableOperation(layer.ID, layerNewState));
            }
            
            var isStateChanged = false;
            if (layer.LayerEnabled != layerEnabled)
            {
                layer.LayerEnabled = layerEnabled;
                isStateChanged = true;
            }

            return isStateChanged;
        }

        #endregion Base For ChangeFilters

        #region Methods For Effects

        /// <summary>
        /// For ColorModifycationsMask and Luts the data is a file path: the file is added to the
        /// document cache and the cached path is returned; masks also register a 200×200 preview
        /// for the filter when one loads. Other types are copied by CopyOptionalData.
        /// </summary>
        private object CacheOptionalData(IImageDocument document, IEffectDTO effect, object optionalData, CancellationToken cancellationToken)
        {
            var effectOptionalDataType = effect.OptionalDataType;

            switch (effectOptionalDataType)
            {
                case OptionalDataTypes.ColorModifycationsMask:
                    {
                        string cachedColorMask = document.CacheManager.AddImageFileToCache(optionalData as string);
                        var preview = LoadingPreview(cachedColorMask, cancellationToken);
                        if (preview != null)
                        {
                            document.CacheManager.AddPreviewToFiltersPreviewCollection(((IEffectMIPL)effect).FilterID, cachedColorMask, optionalData as string, preview);
                        }

                        return cachedColorMask;
                    }

                case OptionalDataTypes.Luts:
                    {
                        string cachedLUT = document.CacheManager.AddImageFileToCache(optionalData as string);
                        return cachedLUT;
                    }

                default:
                    return CopyOptionalData.Copy(optionalData, effect.OptionalDataType);
            }
        }

        /// <summary>
        /// Cancellation is checked once before the preview is loaded, not during the load.
        /// </summary>
        protected virtual BitmapSource LoadingPreview(string imagePath, CancellationToken cancellationToken)
        {
            var previewSize = new Size(200, 200);
            var previewLoader = new PreviewLoader();
            cancellationToken.ThrowIfCancellationRequested();
            var preview = previewLoader.GetPreview(imagePath, previewSize);
            return preview;
        }

        private void CreateEffectInMipl(IImageDocument document, IMiplImage image, uint filterID,
            uint effectID, string effectIdentifier, IEnumerable<EffectDTO> parameters)
        {
            Enqueue(document, new AddEffectOperation(image, filterID,
                            effectID, effectIdentifier, parameters));
        }

        private void SetFillMaskWith(IImageDocument document, uint filterID, float value)
        {
            Enqueue(document, new CreateMaskWithSizeOperation(filterID, value));
        }

        /// <summary>
        /// The layer lookup only stops unknown layers; the operation goes to the zoom pipeline
        /// alone, with a zoom render each time.
        /// </summary>
        private void SetEffectParameterForDodgeBurn(IImageDocument document, uint layerID, uint filterID, uint effectID, string parameterName, float newValue)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            EnqueueOperationOnlyForZoom(document, new SetEffectParameterOperation(
                filterID, effectID, parameterName, newValue, false), true);
        }

        /// <summary>
        /// Committed values go through Enqueue, so they join an open batch or go to all main
        /// processors with a render.
        /// </summary>
        private void SetEffectParameter(IImageDocument document, uint filterID, uint effectID,
            string parameterName, float newValue, bool clearCache = false)
        {
            Enqueue(document, new SetEffectParameterOperation(
                filterID, effectID, parameterName, newValue, clearCache));
        }

        /// <summary>
        /// Preview values go to the low pipeline with a low render.
        /// </summary>
        private void SetPreviewEffectParameter(IImageDocument document, uint filterID, uint effectID,
            string parameterName, float newValue)
        {
            EnqueuePreview(document, new SetEffectParameterOperation(
                filterID, effectID, parameterName, newValue, false));
        }

        /// <summary>
        /// Zoom only, without any low-resolution preview.
        /// </summary>
        private void SetPreviewEffectParameterWithoutLowRes(IImageDocument document, uint filterID, uint effectID,
            string parameterName, float newValue)
        {
            EnqueueOperationOnlyForZoom(document, new SetEffectParameterOperation(
                filterID, effectID, parameterName, newValue, false));
        }

        private void SetParameterOptinalData(IImageDocument document, uint filterID,
            uint effectID, string parameterName, object optionalData)
        {
            // Committed optional data follows the same batching and render rules as other edits.
            Enqueue(document, new SetOptionalDataParameterOperation(filterID, effectID, parameterName, optionalData));
        }

        private void SetPreviewParameterOptinalData(IImageDocument document, uint filterID,
            uint effectID, string parameterName, object optionalData)
        {
            // Preview optional data goes to the low pipeline with a low render, bypassing any
            // batch.
            EnqueuePreview(document, new SetOptionalDataParameterOperation(filterID, effectID, parameterName, optionalData));
        }

        #endregion Methods For Effects

        #region Methods For Filters

        /// <summary>
        /// filter.Reset restores the model values first, so the blend mode and opacity sent
        /// afterwards are the reset ones; ResetFilterOperation then resets the filter in
        /// processing.
        /// </summary>
        private void ResetFilterData(IImageDocument document, FilterDTO filter)
        {
            filter.Reset();

            Enqueue(document, new SetBlendModeOperation(filter.ID, filter.BlendMode));
            Enqueue(document, new SetLayerOpacityOperation(filter.ID, filter.Opacity));

            Enqueue(document, new ResetFilterOperation(filter.ID));
        }

        /// <summary>
        /// Children are reset before their parent, and black-pixel filters also have their mask
        /// cleared in processing.
        /// </summary>
        private void ResetSubFilters(IImageDocument document, List<IFilterDTO> subFilterList)
        {
            if (subFilterList == null)
            {
                return;
            }

            subFilterList.ForEach(filter =>
            {
                ResetSubFilters(document, filter.SubFilters);
                ResetFilterData(document, filter as FilterDTO);

                if (filter.FilterType == Infrastructure.Enums.Filters.FilterBlackPixels)
                {
                    Enqueue(document, new SetMaskOperation(filter.ID, null));
                }
            });
        }

        #endregion Methods For Filters

        #region Methods For Linsearch

        /// <summary>
        /// Returns the layer's first top-level lens-correction filter, or adds one at first
        /// position, but only when isCreate is true.
        /// </summary>
        private IFilterDTO GetLensCorrection(IImageDocument document, Layer layer, CancellationToken cancellationToken, bool isCreate = false)
        {
            if (layer == null)
            {
                return null;
            }

            var lensAdjustment = layer.FiltersGroup.Filters.FirstOrDefault((x) => x.FilterType == Infrastructure.Enums.Filters.FilterLensCorrection);
            if (lensAdjustment != null)
            {
                return lensAdjustment;
            }

            var filterInfo = _filtersInfo.GetAdjustmentLayerInfo(FilterNamesCollection.ToFiltersName(Infrastructure.Enums.Filters.FilterLensCorrection));
            if (filterInfo == null)
            {
                return null;
            }

            if (isCreate)
            {
                return AddFilter(document, layer, filterInfo, null, cancellationToken, isFirstChild: true);
            }

            return null;
        }

        /// <summary>
        /// Top-level search only; null for a null layer or no match.
        /// </summary>
        private IFilterDTO GetSunLightRays(Layer layer)
        {
            if (layer == null)
            {
                return null;
            }

            var filterInfo = layer.FiltersGroup.Filters.FirstOrDefault((x) => x.FilterType == Infrastructure.Enums.Filters.FilterSunLightRays);
            return filterInfo;
        }

        #endregion Methods For Linsearch

        #region Sub Filters

        /// <summary>
        /// Catalogue-based add used for initial filters and lens correction: there is no
        /// DevelopFilter de-duplication, the position follows isFirstChild, and develop parameters
        /// and the profile are applied when the filter is a DevelopFilter.
        /// </summary>
        private IFilterDTO AddFilter(IImageDocument document, ILayer layer, AdjustmentLayerInfo filterInfo,
                                     IFilterDTO historyFilter, CancellationToken cancellationToken, bool isFirstChild, bool isHidden = false)
        {
            if (filterInfo == null)
            {
                return null;
            }

            var filterType = FilterNamesCollection.ToFilterNamesEnum(filterInfo.Identifier);
            var effectDTOs = filterInfo.GetEffects(layer.LayerType, layer.IsRaw);
            var name = filterInfo.Name;
            if (layer.IsRaw && !string.IsNullOrEmpty(filterInfo.NameRaw))
            {
                name = filterInfo.NameRaw;
            }

            var filter = CreateNewFilterBase(document, layer, layer.ID, name, filterType,
                effectDTOs, filterInfo.Child, historyFilter, isFirstChild, isHidden);
            if (isFirstChild)
            {
                layer.FiltersGroup.Filters.Insert(0, filter);
            }
            else
            {
                layer.FiltersGroup.Filters.Add(filter);
            }

            SetDevelopParameters(document, layer, historyFilter, filter, cancellationToken);

            ((Layer)layer).ChangeState();

            return filter;
        }

        /// <summary>
        /// Acts only on a DevelopFilter. The three switches from layer.DevelopParameters are pushed
        /// first, then the profile effect is set: with no source filter the default profile for the
        /// image's camera is used (image layers only), otherwise the source's profile data is
        /// copied.
        /// </summary>
        private void SetDevelopParameters(IImageDocument document, ILayer layer, IFilterDTO filterSource, IFilterDTO filterDest, CancellationToken cancellationToken)
        {
            if (filterDest.FilterType != Infrastructure.Enums.Filters.DevelopFilter)
            {
                return;
            }

            SetDevelopParameterValue(document, layer, filterDest, "AutoLensCorrectionOn", layer.DevelopParameters.FixLensDistortion);
            SetDevelopParameterValue(document, layer, filterDest, "ChromaticAberrationOn", layer.DevelopParameters.RemoveChromaticAberration);
            SetDevelopParameterValue(document, layer, filterDest, "DefringeOn", layer.DevelopParameters.Defringe);

            var dcpEffect = GetDcpEffect(filterDest, layer.IsRaw);
            var imageInfo = layer.LayerType != LayerTypeEnum.ImageLayer
                ? null
                : document.ImageStorage.GetImageInfo(layer, cancellationToken);
            if (filterSource == null)
            {
                SetDefaultDcp(document, dcpEffect, cancellationToken, imageInfo);
                return;
            }

            var dcpEffectSrc = GetDcpEffect(filterSource, layer.IsRaw);
            SetDcp(document, dcpEffect, dcpEffectSrc, cancellationToken);
        }

        private void SetDcp(IImageDocument document, IEffectDTO dcpEffect, IEffectDTO dcpEffectSrc, CancellationToken cancellationToken)
        {
            // Needs a valid initial image load state and a "Texture" effect on the destination.
            if (!document.ImageStorage.ImageState.GetImageLoadState().IsValidInitialState)
            {
                return;
            }

            if (dcpEffect == null || dcpEffect.ParamName != "Texture")
            {
                return;
            }

            SetParameterOptionalDataBase(document, dcpEffect, dcpEffectSrc.OptionalData, cancellationToken);
            SetParameterOptionalDataInfoBase(document, dcpEffect, dcpEffectSrc.OptionalDataInfo);
        }

        /// <summary>
        /// Looks up the default profile by camera name and model and stores it both as optional
        /// data and as optional data info.
        /// </summary>
        private void SetDefaultDcp(IImageDocument document, IEffectDTO dcpEffect, CancellationToken cancellationToken, ImageInfo imageInfo = null)
        {
            if (!document.ImageStorage.ImageState.GetImageLoadState().IsValidInitialState)
            {
                return;
            }

            if (dcpEffect == null || imageInfo == null || dcpEffect.ParamName != "Texture")
            {
                return;
            }

            var cameraName = imageInfo.CameraName;
            var cameraModel = imageInfo.CameraModel;
            var defaultProfile = DcpFilesCollection.GetDefaultProfile(cameraName, cameraModel);

            SetParameterOptionalDataBase(document, dcpEffect, defaultProfile, cancellationToken);
            SetParameterOptionalDataInfoBase(document, dcpEffect, defaultProfile);
        }

        /// <summary>
        /// Only raw layers have a profile effect; the DevelopFilter is searched among top-level
        /// filters and one level of sub-filters.
        /// </summary>
        protected IEffectDTO GetDcpEffectBase(IFiltersGroupDTO filtersGroup, bool isRaw)
        {
            if (!isRaw)
            {
                return null;
            }

            var filterDTO = GetAllFiltersWithSubfilters(filtersGroup)
                 .FirstOrDefault((filter) => filter.FilterType == Infrastructure.Enums.Filters.DevelopFilter);

            if (filterDTO == null)
            {
                return null;
            }

            return GetDcpEffect(filterDTO, isRaw);
        }

        /// <summary>
        /// Accepts DevelopFilter and DevelopFilterForTextures; the effect named "Texture" is
        /// searched in the filter and its direct sub-filters.
        /// </summary>
        private IEffectDTO GetDcpEffect(IFilterDTO filter, bool isRaw)
        {
            if (!isRaw || filter == null ||
              (filter.FilterType != Infrastructure.Enums.Filters.DevelopFilter &&
               filter.FilterType != Infrastructure.Enums.Filters.DevelopFilterForTextures))
            {
                return null;
            }

            return GetAllEffectsWithSublayers(filter).FirstOrDefault((effect) => effect.ParamName == "Texture");
        }

        /// <summary>
        /// One level deep only, and null SubFilters count as empty.
        /// </summary>
        private List<IFilterDTO> GetAllFiltersWithSubfilters(IFiltersGroupDTO filtersGroup)
        {
            var allFilters = new List<IFilterDTO>(filtersGroup.Filters);
            filtersGroup.Filters.ToList().ForEach((filter) =>
            {
                allFilters.AddRange(filter.SubFilters ?? new List<IFilterDTO>());
            });
            return allFilters;
        }

        private List<IEffectDTO> GetAllEffectsWithSublayers(IFilterDTO filter)
        {
            var allEffects = new List<IEffectDTO>(filter.Effects);
            filter.SubFilters?.ForEach((sublayer) =>
            {
                allEffects.AddRange(sublayer.Effects);
            });
            return allEffects;
        }

        /// <summary>
        /// A history sub-filter list, when present, replaces the given list entirely and supplies
        /// both IDs and names; each entry is then created recursively.
        /// </summary>
        private List<IFilterDTO> CreateSubFilters(IImageDocument document, ILayer layer, uint parentID,
            List<IFilterDTO> subFilters, List<IFilterDTO> historySubFilter)
        {
            var subFilterList = subFilters;
            if (historySubFilter != null)
            {
                subFilterList = historySubFilter;
            }

            if (subFilterList == null)
            {
                return null;
            }

            var result = new List<IFilterDTO>();
            for (int i = 0; i < subFilterList.Count; i++)
            {
                IFilterDTO historyFilter = null;
                var filterName = subFilterList[i].Name;

                if (historySubFilter != null)
                {
                    historyFilter = historySubFilter[i];
                    filterName = historySubFilter[i].Name;
                }
                result.Add(CreateNewFilterBase(document, layer, parentID, filterName,
                    subFilterList[i].FilterType, subFilterList[i].Effects.Cast<EffectDTO>().ToList(),
                    subFilterList[i].SubFilters, historyFilter));
            }

            return result;
        }

        /// <summary>
        /// Keeps a layer to one DevelopFilter when adding through AddFilterBase: an existing one is
        /// unhidden, its state and the layer's are refreshed, and it is returned in place of a new
        /// filter.
        /// </summary>
        private IFilterDTO CheckDevelopAdjustmentLayer(Infrastructure.Enums.Filters filterType, ILayer layer)
        {
            if (filterType != Infrastructure.Enums.Filters.DevelopFilter)
            {
                return null;
            }

            var historyFilterDodgeBurn = layer.FiltersGroup.Filters.FirstOrDefault(filter => filter.FilterType == Infrastructure.Enums.Filters.DevelopFilter);
            if (historyFilterDodgeBurn == null)
            {
                return null;
            }

            ((FilterDTO)historyFilterDodgeBurn).SetIsHiddenFilter(false);
            ((FilterDTO)historyFilterDodgeBurn).ChangeState();
            ((Layer)layer).ChangeState();

            return historyFilterDodgeBurn;
        }

        /// <summary>
        /// Returns true only for a DevelopFilter on a non-adjustment layer, after hiding and
        /// resetting it, so RemoveFilterBase then keeps it in the list.
        /// </summary>
        private bool TryRemoveDevelopAdjustmentLayer(IImageDocument document, ILayer layer, IFilterDTO filter, CancellationToken cancellationToken)
        {
            if (filter.FilterType != Infrastructure.Enums.Filters.DevelopFilter)
            {
                return false;
            }

            // if any images with original adjustment layer - don't remove it from document
            if (layer.LayerType == LayerTypeEnum.AdjustmentLayer)
            {
                return false;
            }

            // if image adjustment layer - don't remove it from document
            ((FilterDTO)filter).SetIsHiddenFilter(true);

            ResetFilter(document, layer, (FilterDTO)filter, cancellationToken);

            return true;
        }

        /// <summary>
        /// Only DevelopFilter is placed first.
        /// </summary>
        private bool IsFilterCanAddInFirstPosition(Infrastructure.Enums.Filters filterType)
        {
            if (filterType == Infrastructure.Enums.Filters.DevelopFilter)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// History filters are paired by index, so the history list must be at least as long as the
        /// catalogue list. Names follow the catalogue, with NameRaw on raw layers.
        /// </summary>
        private List<IFilterDTO> CreateSubFilters(IImageDocument document, ILayer layer, uint parentID,
            List<AdjustmentLayerInfo> subFilters, List<IFilterDTO> historySubFilter)
        {
            if (subFilters == null)
            {
                return null;
            }

            var result = new List<IFilterDTO>();

            for (int i = 0; i < subFilters.Count; i++)
            {
                IFilterDTO historyFilter = null;

                if (historySubFilter != null)
                {
                    historyFilter = historySubFilter[i];
                }

                var filterName = subFilters[i].Name;
                if (layer.IsRaw && !string.IsNullOrEmpty(subFilters[i].NameRaw))
                {
                    filterName = subFilters[i].NameRaw;
                }

                result.Add(CreateNewFilterBase(document, layer, parentID, filterName,
                    subFilters[i].FilterType, subFilters[i].GetEffects(layer.LayerType, layer.IsRaw).Cast<EffectDTO>().ToList(),
                    subFilters[i].Child, historyFilter));
            }

            return result;
        }

        #endregion Sub Filters

        #endregion Change Filters

        #region LayersManager Private Methods

        /// <summary>
        /// Sets the batch depth to zero and creates the settings helper; the batch queues stay null
        /// until the first BeginUpdate.
        /// </summary>
        private void Init()
        {
            _countBatchUpdateMode = 0;
            _layersSettingsHelper = new LayersSettingsHelper();
        }

        /// <summary>
        /// Метод для получения фильтра по идентификаторам
        /// </summary>
        /// <param name="document"></param>
        /// <param name="layerID"></param>
        /// <param name="filterID"></param>
        /// <returns></returns>
        protected IFilterDTO GetFilterByID(IImageDocument document, uint layerID, uint filterID)
        {
            // Top-level filters are checked first, then the recursive search through sub-filters.
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return null;
            }

            var filter = layer.FiltersGroup.Filters.ToList().Find(x => x.ID == filterID);
            if (filter != null)
            {
                return filter;
            }

            return GetFilterByID(filterID, layer.FiltersGroup.Filters.ToList());
        }

        /// <summary>
        /// Метод для рекурсивного поиска среди всех фильтров инфо для подфильтра
        /// </summary>
        /// <param name="filterID">ID искомого подфильтра</param>
        /// <param name="filtersList">список фильтров</param>
        /// <returns></returns>
        private IFilterDTO GetFilterByID(uint filterID, List<IFilterDTO> filtersList)
        {
            if (filtersList == null)
            {
                return null;
            }

            for (int i = 0; i < filtersList.Count; i++)
            {
                if (filtersList[i].ID == filterID)
                {
                    return filtersList[i];
                }

                var filter = GetFilterByID(filterID, filtersList[i].SubFilters);
                if (filter != null)
                {
                    return filter;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the layer by ID and returns when it is unknown.
        /// </summary>
        private void ChangeStatesIfFilterChanged(IImageDocument document, uint layerID, uint filterID)
        {
            var layer = document.Layers.Find(x => x.ID == layerID);
            if (layer == null)
            {
                return;
            }

            ChangeStatesIfFilterChanged(layer, filterID);
        }

        /// <summary>
        /// Refreshes the layer, then either the top-level filter or every filter on the path down
        /// to a nested match, so containers see changes in their children.
        /// </summary>
        private void ChangeStatesIfFilterChanged(ILayer layer, uint filterID)
        {
            (layer as Layer).ChangeState();
            var filter = layer.FiltersGroup.Filters.ToList().Find(x => x.ID == filterID);
            if (filter != null)
            {
                ((FilterDTO)filter).ChangeState();
                return;
            }

            GetChangeStateFilterByID(filterID, layer.FiltersGroup.Filters.ToList());
        }

        /// <summary>
        /// Returns the matched filter; on the way back up each ancestor on the path also gets a new
        /// state.
        /// </summary>
        private IFilterDTO GetChangeStateFilterByID(uint filterID, List<IFilterDTO> filtersList)
        {
            if (filtersList == null)
            {
                return null;
            }

            for (int i = 0; i < filtersList.Count; i++)
            {
                if (filtersList[i].ID == filterID)
                {
                    ((FilterDTO)filtersList[i])?.ChangeState();
                    return filtersList[i];
                }

                var filter = GetChangeStateFilterByID(filterID, filtersList[i].SubFilters);
                if (filter != null)
                {
                    ((FilterDTO)filtersList[i])?.ChangeState();
                    return filter;
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes every position from layerPos to the end, covering all layers that moved down
        /// after a removal.
        /// </summary>
        private void ChangeLayersStateAfterPos(IImageDocument document, int layerPos)
        {
            for (int i = layerPos; i < document.Layers.Count; i++)
            {
                ((Layer)document.Layers[i]).ChangeState();
            }
        }

        /// <summary>
        /// Refreshes indices from the smaller to the larger position, excluding the larger one.
        /// </summary>
        private void ChangeLayersStateRange(IImageDocument document, int oldPos, int newPos)
        {
            int start = oldPos;
            int end = newPos;
            if (start > end)
            {
                start = newPos;
                end = oldPos;
            }

            for (int i = start; i < end; i++)
            {
                ((Layer)document.Layers[i]).ChangeState();
            }
        }

        /// <summary>
        /// Refreshes every filter from filterPos to the end of the list.
        /// </summary>
        private void ChangeFiltersStateAfterPos(ILayer layer, int filterPos)
        {
            for (int i = filterPos; i < layer.FiltersGroup.Filters.Count; i++)
            {
                ((FilterDTO)layer.FiltersGroup.Filters[i]).ChangeState();
            }
        }

        /// <summary>
        /// Same range rule as ChangeLayersStateRange, applied to the layer's filters.
        /// </summary>
        private void ChangeFiltersStateRange(ILayer layer, int oldPos, int newPos)
        {
            int start = oldPos;
            int end = newPos;
            if (start > end)
            {
                start = newPos;
                end = oldPos;
            }

            for (int i = start; i < end; i++)
            {
                ((FilterDTO)layer.FiltersGroup.Filters[i]).ChangeState();
            }
        }

        /// <summary>
        /// Index of the layer before the given one, clamped to 0 for the first layer or a null
        /// layer.
        /// </summary>
        private int GetPosPreviosLayer(IImageDocument document, Layer layer)
        {
            if (layer == null)
            {
                return 0;
            }

            var indexLayer = document.Layers.IndexOf(layer);

            if (indexLayer > 0)
            {
                return indexLayer - 1;
            }

            return 0;
        }

        private void RaiseLayerPreviewOperationRequested(IImageDocument document, ProcessingOperation operation, bool doRender = true)
        {
            EnqueuePreviewLayerOperation(document, operation, doRender);
        }

        private void RaiseLayerOperationRequested(IImageDocument document, ProcessingOperation operation)
        {
            EnqueueLayerOperation(document, operation);
        }

        private void RaiseLayerBatchOperationRequested(IImageDocument document, IEnumerable<ProcessingOperation> operations)
        {
            BatchLayerOperationRequested(document, operations);
        }

        private void RaiseLayerLowBatchOperationRequested(IImageDocument document, IEnumerable<ProcessingOperation> operations)
        {
            BatchLayerLowOperationRequested(document, operations);
        }

        private Task<IRenderResult[]> RaiseLayerBatchOperationRequestedWaitRender(IImageDocument document, IEnumerable<ProcessingOperation> operations, CancellationToken cancellationToken)
        {
            return LayerOperationsWaitRenderAsync(document, operations, cancellationToken);
        }

        private void EnqueuePreview(IImageDocument document, ProcessingOperation operation, bool doRender = true)
        {
            RaiseLayerPreviewOperationRequested(document, operation, doRender);
        }

        /// <summary>
        /// In a batch the operation waits in the main batch queue; otherwise it goes to all main
        /// processors, followed at once by a fit-to-screen and, when allowed, a zoom render.
        /// </summary>
        private void Enqueue(IImageDocument document, ProcessingOperation operation)
        {
            if (_countBatchUpdateMode > 0)
            {
                _batchUpdateQueue.Enqueue(operation);
                return;
            }

            RaiseLayerOperationRequested(document, operation);
        }

        /// <summary>
        /// Same batching rule, but outside a batch no render is requested.
        /// </summary>
        private void EnqueueWithoutRender(IImageDocument document, ProcessingOperation operation)
        {
            if (_countBatchUpdateMode > 0)
            {
                _batchUpdateQueue.Enqueue(operation);
                return;
            }

            EnqueueLayerOperation(document, operation, false);
        }

        /// <summary>
        /// Preview path: low pipeline only, bypassing any open batch.
        /// </summary>
        private void EnqueuePreviewLayerOperation(IImageDocument document, ProcessingOperation operation, bool doRender = true)
        {
            document.ProcessingManager.EnqueueOperationLow(operation);

            if (doRender)
            {
                var renderSetting = _layersSettingsHelper.CreateRenderSettingForLow(document.ImageStorage.ImageState);
                document.ProcessingManager.AddRenderOperationLowAsync(renderSetting);
            }
        }

        private Task<T> EnqueueOperationForMainWithoutRenderAsync<T>(IImageDocument document,
            ProcessingOperationWaitable<T> operation, bool doRender = true)
        {
            // Goes straight to the main pipeline, bypassing batching; the task carries the
            // operation's result.
            return document.ProcessingManager.EnqueueOperationMainAsync(operation);
        }

        private void EnqueueOperationForMainWithoutRender(IImageDocument document, ProcessingOperation operation, bool doRender = true)
        {
            document.ProcessingManager.EnqueueOperationMain(operation);
        }

        private Task<T> EnqueueOperationCloneAndStampAsync<T>(IImageDocument document, ProcessingOperationWaitable<T> operation)
        {
            return document.ProcessingManager.EnqueueOperationCloneAndStampAsync(operation);
        }

        private void EnqueueOperationCloneAndStamp(IImageDocument document, ProcessingOperation operation)
        {
            document.ProcessingManager.EnqueueOperationCloneAndStamp(operation);
        }

        private void EnqueueOperationForErase(IImageDocument document, ProcessingOperation operation, bool doRender = true)
        {
            document.ProcessingManager.EnqueueOperationErase(operation);
        }

        /// <summary>
        /// Runs inside the zoom pipeline: the zoom processor is copied with a separate
        /// CopyMiplImageProcessor call for fit-to-screen, main and low, each awaited in turn, then
        /// a fit-to-screen render from the Zoom source is awaited and returned.
        /// </summary>
        private async Task<IRenderResult> CopyProcessorAndRenderAsync(IImageDocument document, IProcessingExtended processingZoom)
        {
            var copyOperationFit = new SetMiplProcessorOperation(processingZoom.CopyMiplImageProcessor());
            await document.ProcessingManager.EnqueueOperationFitToScreenAsync(copyOperationFit);
            var copyOperationMain = new SetMiplProcessorOperation(processingZoom.CopyMiplImageProcessor());
            await document.ProcessingManager.EnqueueOperationMainAsync(copyOperationMain);
            var copyOperationLow = new SetMiplProcessorOperation(processingZoom.CopyMiplImageProcessor());
            await document.ProcessingManager.EnqueueOperationLowAsync(copyOperationLow);

            var renderSetting = _layersSettingsHelper.CreateRenderSettingForFitToScreen(document.ImageStorage.ImageState, ProcessingRenderEnum.Zoom,
                document.ImageStorage.ImageState.GetImageSize(), true);

            return await document.ProcessingManager.AddRenderOperationFitToScreenAsync(renderSetting);
        }

        /// <summary>
        /// Bypasses batching and does not await the zoom task; a zoom render is requested only when
        /// doRender is set and the settings helper allows zoom processing.
        /// </summary>
        private void EnqueueOperationOnlyForZoom(IImageDocument document, ProcessingOperation operation,
            bool doRender = true)
        {
            document.ProcessingManager.EnqueueOperationZoomAsync(operation);

            if (!doRender)
            {
                return;
            }

            RenderSetting renderSetting = _layersSettingsHelper.CreateRenderSettingForZoom(
                document.ImageStorage.ImageState, true);
            if (_layersSettingsHelper.IsCanProcessingZoom(document.ImageStorage.ImageState))
            {
                document.ProcessingManager.AddRenderOperationZoomAsync(renderSetting, false);
            }
        }

        #endregion LayersManager Private Methods

        #region LayersManager Helper Methods

        /// <summary>
        /// Sends to all main processors; with doRender a fit-to-screen render from the Zoom source
        /// and, when allowed, a zoom render follow.
        /// </summary>
        private void EnqueueLayerOperation(IImageDocument document, ProcessingOperation operation, bool doRender = true)
        {
            document.ProcessingManager.EnqueueOperationAllMain(operation);

            if (!doRender)
            {
                return;
            }

            AddRenderFitToScreenZoom(document);
        }

        /// <summary>
        /// Flush path for the main batch: all operations are enqueued together, followed by a
        /// single render.
        /// </summary>
        public void BatchLayerOperationRequested(IImageDocument document, IEnumerable<ProcessingOperation> operations)
        {
            document.ProcessingManager.EnqueueOperationsAllMain(operations);
            AddRenderFitToScreenZoom(document);
        }

        /// <summary>
        /// Flush path for the low batch: the operations are enqueued together, followed by one low
        /// render.
        /// </summary>
        public void BatchLayerLowOperationRequested(IImageDocument document, IEnumerable<ProcessingOperation> operations)
        {
            document.ProcessingManager.EnqueueOperationsLow(operations);
            var renderSetting = _layersSettingsHelper.CreateRenderSettingForLow(document.ImageStorage.ImageState);
            document.ProcessingManager.AddRenderOperationLowAsync(renderSetting);
        }

        /// <summary>
        /// Waiting variant: the fit-to-screen render uses the Original source, and the returned
        /// task completes when every requested render has.
        /// </summary>
        public Task<IRenderResult[]> LayerOperationsWaitRenderAsync(IImageDocument document, IEnumerable<ProcessingOperation> operations, CancellationToken cancellationToken)
        {
            document.ProcessingManager.EnqueueOperationsAllMain(operations);

            var renderSettingForFitToScreen = _layersSettingsHelper.CreateRenderSettingForFitToScreen(document.ImageStorage.ImageState, ProcessingRenderEnum.Original,
                document.ImageStorage.ImageState.GetImageSize(), false);
            var renderSettingZoom = _layersSettingsHelper.CreateRenderSettingForZoom(document.ImageStorage.ImageState, false);

            return AddRenderLayerOperationWait(document, renderSettingForFitToScreen, renderSettingZoom, cancellationToken);
        }

        protected void AddRenderFitToScreenZoom(IImageDocument document)
        {
            var renderSettingForFitToScreen = _layersSettingsHelper.CreateRenderSettingForFitToScreen(document.ImageStorage.ImageState, ProcessingRenderEnum.Zoom,
                document.ImageStorage.ImageState.GetImageSize(), true);
            var renderSettingZoom = _layersSettingsHelper.CreateRenderSettingForZoom(document.ImageStorage.ImageState, true);
            AddRenderLayerOperation(document, renderSettingForFitToScreen, renderSettingZoom);
        }

        protected void AddRenderFitToScreenZoom(IImageDocument document, ProcessingRenderEnum renderEnum)
        {
            var renderSettingForFitToScreen = _layersSettingsHelper.CreateRenderSettingForFitToScreen(document.ImageStorage.ImageState, renderEnum, document.ImageStorage.ImageState.GetImageSize(), true);
            var renderSettingZoom = _layersSettingsHelper.CreateRenderSettingForZoom(document.ImageStorage.ImageState, true);
            AddRenderLayerOperation(document, renderSettingForFitToScreen, renderSettingZoom);
        }

        /// <summary>
        /// Returns the zoom render task when zoom processing is allowed, otherwise the
        /// fit-to-screen one.
        /// </summary>
        private Task<IRenderResult> AddRenderLayerOperation(IImageDocument document,
            RenderSetting fitToScreenSetting, RenderSetting zoomSetting)
        {
            Task<IRenderResult> task = document.ProcessingManager.AddRenderOperationFitToScreenAsync(fitToScreenSetting);
            if (_layersSettingsHelper.IsCanProcessingZoom(document.ImageStorage.ImageState))
            {
                task = document.ProcessingManager.AddRenderOperationZoomAsync(zoomSetting, false);
            }
            return task;
        }

        /// <summary>
        /// The result array holds one entry, or two when zoom processing is allowed.
        /// </summary>
        private Task<IRenderResult[]> AddRenderLayerOperationWait(IImageDocument document,
            RenderSetting fitToScreenSetting, RenderSetting zoomSetting, CancellationToken cancellationToken)
        {
            var tasks = new List<Task<IRenderResult>>();
            tasks.Add(document.ProcessingManager.AddRenderOperationFitToScreenAsync(fitToScreenSetting));

            if (_layersSettingsHelper.IsCanProcessingZoom(document.ImageStorage.ImageState))
            {
                tasks.Add(document.ProcessingManager.AddRenderOperationZoomAsync(zoomSetting, true));
            }

            return Task.WhenAll(tasks.ToArray());
        }

        /// <summary>
        /// The pixel overlay switches are queued like any other edit, so they join an open batch.
        /// </summary>
        public void SetShowColdPixelsBase(IImageDocument document, bool show)
        {
            SetShowColdPixelsOperation operation = new SetShowColdPixelsOperation(show);
            Enqueue(document, operation);
        }

        public void SetShowHotPixelsBase(IImageDocument document, bool show)
        {
            SetShowHotPixelsOperation operation = new SetShowHotPixelsOperation(show);
            Enqueue(document, operation);
        }

        public void SetOverlayPixelsTypeBase(IImageDocument document, OverlayPixelsTypeEnum pixelsType)
        {
            SetOverlayPixelsTypeOperation operation = new SetOverlayPixelsTypeOperation(pixelsType);
            Enqueue(document, operation);
        }

        private bool IsSharpeningFilter(IImageDocument document, uint filterID)
        {
            // Checks the current layer's tree only, nested sub-filters included.
            var filter = GetFilterByID(document, document.CurrentLayer.ID, filterID);
            if (filter == null)
            {
                return false;
            }

            return filter.FilterType == Infrastructure.Enums.Filters.FilterSmartSharpen;
        }

        #endregion LayersManager Helper Methods
        #region OtherMethods
        /// <summary>
        /// Walks every filter tree to refresh temperature and tint defaults on raw layers and to
        /// reapply default profiles, collecting the filters reported as touched. Finally the map of
        /// layer ID to image source is sent to processing without a render.
        /// </summary>
        protected IList<IFilterDTO> ResetFiltersOnImageLoadStateChanged(IImageDocument document, ImageInfo imageInfo, CancellationToken cancellationToken)
        {
            List<IFilterDTO> updatedFilters = new List<IFilterDTO>();
            var tempData = document.Original.GetTemperatureTintForImage();

            Dictionary<uint, IMiplImage> imageByLayer = new Dictionary<uint, IMiplImage>();
            for (int layerIndex = 0; layerIndex < document.Layers.Count; layerIndex++)
            {
                var layer = document.Layers[layerIndex];
                // Dictionary.Add throws on a duplicate key, so layer IDs must be unique.
                imageByLayer.Add(layer.ID, layer.ImageSource);
                for (int filterIndex = 0; filterIndex < layer.FiltersGroup.Filters.Count; filterIndex++)
                {
                    var filter = layer.FiltersGroup.Filters[filterIndex];
                    SetEffectContext(document, layer, filter, tempData, updatedFilters.Add, imageInfo, cancellationToken);
                }
            }

            EnqueueWithoutRender(document, new SetEffectContextOperation(imageByLayer));

            return updatedFilters;
        }

        /// <summary>
        /// Children are handled before the filter itself. For DevelopFilterForTextures the parent
        /// is reported, which is null for a top-level filter; for TemperatureAndTintFilter the
        /// filter itself is reported.
        /// </summary>
        private void SetEffectContext(IImageDocument document, ILayer layer, IFilterDTO filter, TemperatureTintData data, Action<IFilterDTO> update, ImageInfo imageInfo, CancellationToken cancellationToken, IFilterDTO parent = null)
        {
            if (filter.SubFilters != null)
            {
                for (int i = 0; i < filter.SubFilters.Count; i++)
                {
                    SetEffectContext(document, layer, filter.SubFilters[i], data, update, imageInfo, cancellationToken, filter);
                }
            }

            if (filter.FilterType == Infrastructure.Enums.Filters.DevelopFilterForTextures)
            {
                if (layer.IsRaw)
                {
                    ResetTemperateureTintForFilter(document, layer, filter, data);
                }

                var dcpEffect = GetDcpEffect(filter, layer.IsRaw);
                SetDefaultDcp(document, dcpEffect, cancellationToken, imageInfo);

                update(parent);
            }

            if (filter.FilterType == Infrastructure.Enums.Filters.TemperatureAndTintFilter)
            {
                if (layer.IsRaw)
                {
                    ResetTemperateureTintForFilter(document, layer, filter, data);
                }

                update(filter);
            }
        }

        /// <summary>
        /// Temperature and Tint get new image-based defaults and their values reset to them. An
        /// effect the user had changed gets its previous value written back and sent to processing.
        /// Example: default moves from 5000 to 5500; an untouched effect now reads 5500 with
        /// nothing queued, while a changed one at 6000 keeps 6000 and is sent again.
        /// </summary>
        private void ResetTemperateureTintForFilter(IImageDocument document, ILayer layer, IFilterDTO filter, TemperatureTintData data)
        {
            var effect = GetEffectByName(filter.Effects, "Temperature");
            var value = effect.Value;
            var isEffectChanged = effect.IsEffectChanged();

            ResetRawDevelopEffectUIValue(effect, data.Temperature);
            // Mipl should not be updated
            if (isEffectChanged)
            {
                effect.Value = value;
                InternalSetEffectParameter(document, effect, effect.Value, false);
            }

            effect = GetEffectByName(filter.Effects, "Tint");
            value = effect.Value;
            isEffectChanged = effect.IsEffectChanged();

            ResetRawDevelopEffectUIValue(effect, data.Tint);
            // Mipl should not be updated
            if (isEffectChanged)
            {
                effect.Value = value;
                InternalSetEffectParameter(document, effect, effect.Value, false);
            }
        }

        /// <summary>
        /// Converts the image value to the model scale before using it as both default and value.
        /// </summary>
        private void ResetRawDevelopEffectUIValue(EffectDTO effect, float value)
        {
            effect.Default = effect.ConverterToModel(value, effect);
            effect.Value = effect.Default;
        }

        /// <summary>
        /// Matches on ParamName, not EffectName; null when no effect has the name.
        /// </summary>
        private EffectDTO GetEffectByName(IList<IEffectDTO> effects, string effectName)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                var effect = effects[i];
                if (effect.ParamName == effectName)
                {
                    return (EffectDTO)effect;
                }
            }

            return null;
        }

        public void ClearMiplCacheBase(IImageDocument document)
        {
            // Clears caches in all main processors immediately, outside any batch and without a
            // render.
            document.ProcessingManager.EnqueueOperationAllMain(new ClearCacheOperation());
        }

        #endregion OtherMethods

        /// <summary>
        /// Only sets the flag; any later call returns early.
        /// </summary>
        public virtual void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }
    }
}
