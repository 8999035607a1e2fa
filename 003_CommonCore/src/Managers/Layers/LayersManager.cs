/*
 * Applies layer, filter, mask and effect edits to an image document by delegating each data change
 * to the LayersManagerBase methods and then raising matching notifications on the UI controller.
 * Edits that touch several base steps are bracketed between BeginUpdate and an EndUpdate variant,
 * and UI events are raised after the bracket closes. Most filter edits also flip the layer's
 * preset-changed or workspace-changed flags, and only the first flip raises a filters-in-layer
 * event. The class keeps state for one clone-and-stamp session and for the cold and hot pixel
 * overlays, so PrepareCloneAndStampAsync must run before CompleteCloneAndStampAsync or
 * CancelCloneAndStampAsync.
 */
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Factory;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models;
using Common.Core.Operations;
using Common.GPUSupport;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics;
using MiplWrapper;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Common.Core.DataModels.Parameters;
using Common.Infrastructure.Models.FlipRotate;
using Common.Core.Storages;
using Common.Infrastructure.Hotkeys;
using Common.Infrastructure.ServiceLocation;
using Common.Core.Models.UndoRedo;
using Common.Infrastructure.Interfaces;
using PixelRGBFloat = Common.ImageProcessing.Primitives.PixelRGBFloat;

namespace Common.Core.Managers.Layers
{
    /// <summary>
    /// Common method of Layers management in Document
    /// </summary>
    /// ~ru Набор универсальных методов управления слоями в документе
    public class LayersManager : LayersManagerBase, ILayersManager, ICommonLayersManager, IDisposable
    {
        #region Private members
        /// <summary>
        /// Receives every notification this class raises; each public edit ends in one or more of
        /// its Raise calls after the base has changed the document.
        /// </summary>
        private IUIController _uiController;
        /// <summary>
        /// Told the document was updated only from the mask callbacks in cache mode; the
        /// null-conditional calls let it be absent.
        /// </summary>
        private IBindManager _bindManager;
        private IWorkspacesList _workspaceList;
        /// <summary>
        /// ID of the temporary layer added by PrepareCloneAndStampAsync, or null when no session is
        /// open. Complete and Cancel cast it to uint, so they need Prepare to have set it first,
        /// and both reset it to null.
        /// </summary>
        private uint? _cloneAndStampLayerID = null;
        /// <summary>
        /// Mirrors the last value passed to SetShowColdPixels; the hot flag below does the same for
        /// SetShowHotPixels.
        /// </summary>
        private bool _doShowColdPixels;
        private bool _doShowHotPixels;
        /// <summary>
        /// Snapshot of the two overlay flags taken by SaveColdHotPixels or
        /// PrepareCloneAndStampAsync. Disable and Restore read only the snapshot, so they act only
        /// on overlays that were showing when it was taken: with cold on and hot off, Disable turns
        /// cold off and leaves hot alone, and Restore turns cold back on.
        /// </summary>
        private bool _lastDoShowColdPixels;
        private bool _lastDoShowHotPixels;
        /// <summary>
        /// Last overlay type handed to the base; starting at None means a first request for None is
        /// skipped by SetOverlayPixelsType.
        /// </summary>
        private OverlayPixelsTypeEnum _currentOverlayPixelsType = OverlayPixelsTypeEnum.None;

        /// <summary>
        /// Конструктор. ~ru Конструктор объекта.
        /// </summary>
        public LayersManager(IUIController uiController, IBindManager bindManager, IFiltersInfo filtersInfo, IWorkspacesList workspaceList) : base(filtersInfo, workspaceList)
        {
            // Kept here as well as passed to the base because CreateFilterGroup reads its first
            // workspace.
            _workspaceList = workspaceList;
            _uiController = uiController;
            _bindManager = bindManager;
        }
        #endregion

        /// <summary>
        /// Switches the current layer in the base, then recomputes layer enabled states against the
        /// new current layer inside an update bracket. Only after EndUpdate are the current layer,
        /// layout, filter and filters-group events raised, each reading the document's values after
        /// the switch so handlers see the new selection.
        /// </summary>
        public void SetCurrentLayer(IImageDocument document, uint layerID)
        {
            SetCurrentLayerBase(document, layerID);

            BeginUpdate();
            // Every layer returned by ChangeLayersEnabled gets its own enabled-changed event.
            ChangeLayersEnabled(document, document.CurrentLayer).ForEach(x => _uiController.RaiseLayerEnabledChanged(x));
            EndUpdate(document);

            _uiController.RaiseCurrentLayerChanged(document.CurrentLayer);
            _uiController.RaiseCurrentLayoutChanged(document.CurrentLayout);
            _uiController.RaiseCurrentFilterChanged(document.CurrentFilter);
            _uiController.RaiseFiltersGroupChanged(layerID, document.CurrentLayer.FiltersGroup, null);
        }
        /// <summary>
        /// Unlike SetCurrentLayer, raises only the layout and filter events; no layer or
        /// filters-group event is sent.
        /// </summary>
        public void SetCurrentLayout(IImageDocument document, uint layoutID)
        {
            SetCurrentLayoutBase(document, layoutID);
                        
            _uiController.RaiseCurrentLayoutChanged(document.CurrentLayout);
            _uiController.RaiseCurrentFilterChanged(document.CurrentFilter);
        }

        /// <summary>
        /// This implementation returns a completed task whose result is null, so callers get no
        /// layer unless a derived class overrides it.
        /// </summary>
        public virtual Task<ILayer> LoadImageWaitRenderAsync(IImageDocument document, string cacheNameImageFile, string layerName, MiplImageData middleImage, bool isNewDocument, CancellationToken cancellationToken)
        {
            return Task.FromResult<ILayer>(null);
        }

        public virtual ILayer AddAdjustmentLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken)
        {
            return AddAdjustmentLayerAfterLayer(document, document.CurrentLayer.ID, cancellationToken);
        }

        /// <summary>
        /// When id is null a fresh filter group is built from the first workspace; a supplied id
        /// skips that step. The added event is anchored at afterLayerID, and the new layer then
        /// becomes current, which also fires all of SetCurrentLayer's events.
        /// </summary>
        public virtual ILayer AddAdjustmentLayerAfterLayer(IImageDocument document, uint afterLayerID, CancellationToken cancellationToken, uint? id = null)
        {
            var newLayer = AddAdjustmentLayerAfterLayerBase(document, afterLayerID, id);
            if (id == null)
                CreateFilterGroup(document, newLayer);
            _uiController.RaiseLayerAdded(newLayer, afterLayerID);
            SetCurrentLayer(document, newLayer.ID);
            return newLayer;
        }

        public virtual ILayer AddImageLayerAfterCurrent(IImageDocument document, IMiplImage image, string layerName, string fileName, CancellationToken cancellationToken)
        {
            // Anchors the new layer after the current layer and passes the rest of the request
            // through unchanged.
            return AddImageLayerAfterLayer(document, new AddImageLayerParameters(image, layerName, fileName, document.CurrentLayer.ID, false),
                cancellationToken);
        }

        public virtual ILayer AddImageLayerAfterLayer(IImageDocument document, AddImageLayerParameters parameters, CancellationToken cancellationToken)
        {
            // Decided before the image check; when MiplImage is null the method returns null
            // without touching the document or the UI.
            bool createFilterGroup = parameters.HistoryId == null;
            if (parameters.MiplImage == null)
                return null;

            var layer = AddImageLayerAfterLayerBase(document, parameters, cancellationToken, false);
            if (createFilterGroup)
                CreateFilterGroup(document, layer);
            // The added event is anchored at the layer named in the parameters, then the new layer
            // becomes current.
            _uiController.RaiseLayerAdded(layer, parameters.LayerAfterId);
            SetCurrentLayer(document, layer.ID);
            return layer;
        }

        public virtual void AddCopyLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken)
        {
            // Forwards directly; both methods copy from the current layer.
            AddCopyLayerAfterLayer(document, cancellationToken);
        }

        public virtual void AddCopyLayerAfterLayer(IImageDocument document, CancellationToken cancellationToken)
        {
            // The base creates the copy, it gets a new filter group, and then the current layer's
            // filters group and mask are forced onto it. The current layer is still the source
            // throughout, because SetCurrentLayer comes last.
            var layer = AddCopyLayerWithInitialFilterBase(document, cancellationToken);
            CreateFilterGroup(document, layer);
            ForceSetPresetBase(document, layer.ID, document.CurrentLayer.FiltersGroup, cancellationToken);
            SetMaskBase(document, layer, document.CurrentLayer.Mask);
            // Must run before SetCurrentLayer: document.CurrentLayer.ID here is still the source
            // layer, which serves as the anchor; after the switch it would be the copy itself.
            _uiController.RaiseLayerAdded(layer, document.CurrentLayer.ID);
            SetCurrentLayer(document, layer.ID);
            
            // A second filters-group event for the copy, sent after the one SetCurrentLayer
            // already raised.
            _uiController.RaiseFiltersGroupChanged(layer.ID, layer.FiltersGroup, null);
        }

        public IEffectDTO GetDcpEffect(IFiltersGroupDTO filtersGroup, bool isRaw)
        {
            return GetDcpEffectBase(filtersGroup, isRaw);
        }

        public void RemoveLayer(IImageDocument document, uint layerID)
        {
            // The base returns the layer that should become current, or null, in which case the
            // current layer is left as it is. The removal event is raised after any switch.
            var curlayer = RemoveLayerBase(document, layerID);
            if (curlayer != null)
                SetCurrentLayer(document, curlayer.ID);

            _uiController.RaiseLayerRemoved(layerID);
        }

        public uint RemoveLayers(IImageDocument document, bool onlyVisible)
        {
            // Base layers are never included; onlyVisible further limits the set to layers whose
            // state is ON. IDs are copied to an array first so removals do not change the set
            // being walked.
            var layerIDs = onlyVisible
                ? document.Layers.Where(l => l.LayerEnabled == LayerEnabledEnum.ON && !l.IsBaseLayer).Select(l => l.ID).ToArray()
                : document.Layers.Where(l => !l.IsBaseLayer).Select(l => l.ID).ToArray();
            ILayer curLayer = null;
            for (int i = 0; i < layerIDs.Length; i++)
            {
                // Only the last removal's result is kept. For example, if two layers are removed
                // and the second call returns layer 5, the method returns 5.
                curLayer = RemoveLayerBase(document, layerIDs[i]);
                _uiController.RaiseLayerRemoved(layerIDs[i]);
            }
            // Returns 0 when nothing was removed or the last removal returned null. Unlike
            // RemoveLayer, this method never calls SetCurrentLayer; the caller gets the ID
            // instead.
            if (curLayer == null)
            {
                return 0;
            }
            return curLayer.ID;
        }

        public void RemoveFilter(IImageDocument document, uint filterID, CancellationToken cancellationToken)
        {
            // Targets the current layer.
            RemoveFilter(document, document.CurrentLayer.ID, filterID, cancellationToken);
        }

        public void RemoveAllFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            var layer = GetLayer(document, layerID);
            BeginUpdate();
            // Iterates a ToList copy so each removal does not alter the sequence being enumerated.
            // All removals share one update bracket and one filters-group event, with no
            // per-filter FilterRemoved events.
            layer.FiltersGroup.Filters.ToList().ForEach(filter => RemoveFilterBase(document, layer, filter.ID, cancellationToken));
            EndUpdate(document);

            SetIsPresetChangedAfterChangedFilters(layer);
            SetIsWorkspaceChangedAfterChangedFilters(layer);
            _uiController.RaiseFiltersGroupChanged(layerID, layer.FiltersGroup, null);
        }

        public void RemoveFilter(IImageDocument document, uint layerID, uint filterID, CancellationToken cancellationToken)
        {
            var layer = GetLayer(document, layerID);

            BeginUpdate();
            RemoveFilterBase(document, layer, filterID, cancellationToken);
            EndUpdate(document);

            // Removing a filter marks both the preset and the workspace as changed; FilterRemoved
            // is raised before the group event.
            SetIsPresetChangedAfterChangedFilters(layer);
            SetIsWorkspaceChangedAfterChangedFilters(layer);
            _uiController.RaiseFilterRemoved(layerID, filterID);
            _uiController.RaiseFiltersGroupChanged(layerID, layer.FiltersGroup, null);
        }

        public void MoveLayer(IImageDocument document, uint layerID, uint moveOverLayerID)
        {
            BeginUpdate();
            MoveLayerBase(document, layerID, moveOverLayerID);
            // Enabled states are recomputed in the same bracket, but the returned list is
            // discarded, so only LayerMoved reaches the UI.
            ChangeLayersEnabled(document, document.CurrentLayer);
            EndUpdate(document);

            _uiController.RaiseLayerMoved(layerID, moveOverLayerID);
        }

        public void SetLayerOpacity(IImageDocument document, uint layerID, double opacity)
        {
            SetLayerOpacityBase(document, layerID, opacity);
            // The event carries the requested opacity, not a value read back from the layer.
            _uiController.RaiseLayerOpacityChanged(GetLayer(document, layerID), opacity);
        }

        public void SetFilterOpacity(IImageDocument document, uint layerID, uint filterID, double opacity)
        {
            SetFilterOpacityBase(document, layerID, filterID, opacity);
            // The layer and filter are re-read after the base change; the preset is marked changed
            // after the event.
            _uiController.RaiseFilterChanged(GetLayer(document, layerID), GetFilter(document, layerID, filterID));
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public void SetFiltersAmount(IImageDocument document, ILayer target, double newAmount)
        {
            // The base returns the affected layer or null; null means no event is raised.
            ILayer lay = SetFiltersAmountBase(document, target, newAmount);
            if (lay == null)
            {
                return;
            }
            _uiController.RaiseFiltersAmountChanged(lay, newAmount);
        }

        public void SetLayerOriginalTextureModyfied(IImageDocument document, uint layerID)
        {
            var layer = GetLayer(document, layerID);
            // Changes the layer through the base only; no UI event is raised.
            SetLayerOriginalTextureModyfiedBase(layer);
        }

        public void SetFilterEnabled(IImageDocument document, uint layerID, uint filterID, bool isEnable)
        {
            // Same pattern as SetFilterOpacity: the base change, the filter-changed event, and
            // then the preset flag.
            SetFilterEnabledBase(document, layerID, filterID, isEnable);
            _uiController.RaiseFilterChanged(GetLayer(document, layerID), GetFilter(document, layerID, filterID));
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public void SetAllFilterDisableForExtraFilter(IImageDocument document, uint layerID)
        {
            // The base change is wrapped in its own bracket, and no UI event is raised.
            BeginUpdate();
            SetAllFilterDisableForExtraFilterBase(document, layerID);
            EndUpdate(document);
        }

        public void SetAllFilterEnableForExtraFilter(IImageDocument document, uint layerID)
        {
            BeginUpdate();
            SetAllFilterEnableForExtraFilterBase(document, layerID);
            EndUpdate(document);
        }

        public IFiltersGroupDTO CloneFiltersGroupForNewPreset(IImageDocument document, uint layerID)
        {
            return CloneFiltersGroupForNewPresetBase(document, layerID);
        }

        public void SetLayerBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            // Only the committing call marks the preset changed and notifies the UI;
            // PreviewBlendMode and ReturnBlendModeAfterPreview below do neither.
            SetLayerBlendModeBase(document, layerID, blendMode);
            _uiController.RaiseLayerBlendModeChanged(GetLayer(document, layerID), blendMode);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public void PreviewBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            // Preview only: no event and no preset flag.
            PreviewBlendModeBase(document, layerID, blendMode);
        }

        public void ReturnBlendModeAfterPreview(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            ReturnBlendModeAfterPreviewBase(document, layerID, blendMode);
        }

        public void SetFilterBlendMode(IImageDocument document, uint layerID, uint filterID, MiplBlendMode blendMode)
        {
            // The preset is marked changed before the filter is looked up, so the flag is set even
            // when the lookup returns null; in that case the update event is skipped.
            SetFilterBlendModeBase(document, layerID, filterID, blendMode);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
            var appliedFilter = GetFilter(document, layerID, filterID);
            if (appliedFilter == null)
                return;
            _uiController.RaiseFilterUpdated(layerID, appliedFilter);
        }

        public void ChangeLayerEnabled(IImageDocument document, uint layerID)
        {
            // The enabled-changed event uses the layer re-read after the base change.
            ChangeLayerEnabledBase(document, layerID);
            _uiController.RaiseLayerEnabledChanged(GetLayer(document, layerID));
        }

        public void SetFilterWrapped(IImageDocument document, uint layerID, uint filterID, bool isFilterWrapped)
        {
            // Wrapping raises a filter-changed event but does not mark the preset as changed.
            SetFilterWrappedBase(document, layerID, filterID, isFilterWrapped);
            _uiController.RaiseFilterChanged(GetLayer(document, layerID), GetFilter(document, layerID, filterID));
        }

        public virtual void UpdateFilterGroup(IImageDocument document, uint layerID, IFiltersGroupDTO presetData, CancellationToken cancellationToken)
        {
            // A null preset is a no-op. The event is raised only when the base returns a group,
            // and the preset flag is not touched here.
            if (presetData == null)
            {
                return;
            }

            BeginUpdate();
            var filtersGroup = SetPresetBase(document, layerID, presetData, cancellationToken);
            EndUpdate(document);

            if (filtersGroup != null)
            {
                _uiController.RaiseFiltersGroupChanged(layerID, filtersGroup, null);
            }
        }

        public void SetWorkspace(IImageDocument document, IDispatcher dispatcher, uint layerID, string workspaceId, CancellationToken cancellationToken)
        {
            // Applies the workspace in a bracket and raises the group event if the base returned
            // one. It then runs an empty action through the dispatcher before marking the preset
            // as changed.
            BeginUpdate();
            var filtersGroup = SetWorkspaceBase(document, layerID, workspaceId, cancellationToken);
            EndUpdate(document);
            if (filtersGroup != null)
            {
                _uiController.RaiseFiltersGroupChanged(layerID, filtersGroup, null);
            }
            dispatcher.Invoke(() => { });
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }
                
        public void PrepareFilterDodgeBurn(IImageDocument document, uint layerID, uint filterDodgeBurnID)
        {
            PrepareFilterDodgeBurnBase(document, layerID, filterDodgeBurnID);
        }

        public IFilterDTO GetFilterDodgeBurn(IFilterDTO filterDodgeBurn)
        {
            return GetFilterDodgeBurnBase(filterDodgeBurn);
        }

        public List<IFilterDTO> GetFiltersDodgeBurn(ILayer parentLayer)
        {
            return GetFiltersListDodgeBurnBase(parentLayer);
        }

        public IFilterDTO GetLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // Same base call as GetOrCreateLensCorrectionFilter; the two differ only in the last
            // argument, false here and true there.
            return GetLensCorrectionBase(document, layerID, cancellationToken, false);
        }

        public IFilterDTO GetOrCreateLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            return GetLensCorrectionBase(document, layerID, cancellationToken, true);
        }

        public bool IsCanContainLensCorrectionFilter(IImageDocument document, uint layerID)
        {
            return IsCanContainLensCorrectionFilterBase(document, layerID);
        }

        public Task<bool> GetLayerHasSkyAsync(IImageDocument document, uint layerID)
        {
            return GetLayerHasSkyBaseAsync(document, layerID);
        }

        public void SetImageOrientation(IImageDocument document, FlipRotateInfo flipRotateInfo, bool isUpdatePreviewsAndMasks)
        {
            // The orientation is derived from flipRotateInfo and always applied; layer previews
            // and masks are updated only when the flag is true.
            var imageOrientation = flipRotateInfo.GetImageOrientation();
            SetImageOrientationBase(document, imageOrientation);
            if (isUpdatePreviewsAndMasks)
            {
                UpdateLayersPreviewAfterFlipRotate(document, flipRotateInfo);
                UpdateMasksPreviewAfterFlipRotate(document, flipRotateInfo);
            }
        }

        public void SelectFilter(IImageDocument document, uint filterID)
        {
            // The applied filter returned by the base is sent as both the current layout and the
            // current filter.
            var appliedFilter = SelectFilterBase(document, filterID);
            _uiController.RaiseCurrentLayoutChanged(appliedFilter);
            _uiController.RaiseCurrentFilterChanged(appliedFilter);
        }

        public void AddFilter(IImageDocument document, string filterName)
        {
            // Targets the current layer with no history filter and discards the result.
            AddFilter(document, document.CurrentLayer.ID, filterName, null);
        }

        public IFilterDTO AddFilter(IImageDocument document, uint layerID, string filterName, IFilterDTO historyFilter)
        {
            // An unknown layer returns null with no change. The preset and workspace flags and the
            // group event, which carries the new filter, happen only when the base returns a
            // filter.
            var layer = GetLayer(document, layerID);
            if (layer == null)
                return null;

            BeginUpdate();
            var appliedFilter = AddFilterBase(document, layerID, filterName, historyFilter);
            EndUpdate(document);

            if (appliedFilter != null)
            {
                SetIsPresetChangedAfterChangedFilters(layer);
                SetIsWorkspaceChangedAfterChangedFilters(layer);
                _uiController.RaiseFiltersGroupChanged(layerID, layer.FiltersGroup, appliedFilter);
            }
            return appliedFilter;
        }

        public bool CheckFilterExist(IImageDocument document, Infrastructure.Enums.Filters filterType)
        {
            // Returns true at the first layer containing a filter of the given type; a document
            // with no layers returns false.
            foreach (var layer in document.Layers)
            {
                var filter = layer.FiltersGroup.Filters.FirstOrDefault<IFilterDTO>(x => x.FilterType == filterType);
                if (filter != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetLayerName(IImageDocument document, uint layerID, string name)
        {
            var layer = GetLayer(document, layerID);
            if (layer == null)
            {
                return;
            }
            SetLayerNameBase(layer, name);
            _uiController.RaiseLayerNameChanged(layerID, name);
        }

        public void SaveColdHotPixels()
        {
            // Records the current overlay flags for a later Disable or Restore call.
            _lastDoShowColdPixels = _doShowColdPixels;
            _lastDoShowHotPixels = _doShowHotPixels;
        }

        public void DisableColdHotPixels(IImageDocument document)
        {
            // Reads the snapshot, not the current flags. SetShow* also updates the current flags,
            // so a Save made after this call would record false.
            if (_lastDoShowColdPixels)
                SetShowColdPixels(document, false);
            if (_lastDoShowHotPixels)
                SetShowHotPixels(document, false);
        }

        public void RestoreColdHotPixels(IImageDocument document)
        {
            // Turns back on only the overlays that were on in the snapshot; overlays that were off
            // stay as they are.
            if (_lastDoShowColdPixels)
                SetShowColdPixels(document, true);
            if (_lastDoShowHotPixels)
                SetShowHotPixels(document, true);
        }

        public async Task<ILayout> SetLuminosityMaskAsync(IImageDocument document, uint layerID)
        {
            // The base returns the affected layout, either a layer or a filter, or null; null is
            // returned without further work.
            var layout = await SetLuminosityMaskBaseAsync(document, layerID);
            if (layout != null)
            {
                // Awaited before the mask update. The update then runs in cache mode, so the
                // stored mask state is not changed by it.
                await CopyProcessorFromZoomAsync(document);

                if (layout is ILayer layer)
                {
                    LayerMaskUpdate(document, layer, false, true);
                }

                if (layout is IFilterDTO filter)
                {
                    FilterMaskUpdate(document, filter, false, true);
                }
            }

            return layout;
        }

        public async Task<uint> PrepareCloneAndStampAsync(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // A null result from the base returns 0 with no change to the document.
            var prepareLayer = await PrepareCloneAndStampBaseAsync(document);
            if (prepareLayer == null)
                return 0;

            BeginUpdate();
            // Does inline what BackupDisableColdHotPixels does: snapshot the flags, then turn off
            // whatever was showing.
            _lastDoShowColdPixels = _doShowColdPixels;
            _lastDoShowHotPixels = _doShowHotPixels;
            if (_lastDoShowColdPixels)
                SetShowColdPixels(document, false);
            if (_lastDoShowHotPixels)
                SetShowHotPixels(document, false);

            // The temporary layer is anchored after layerID and named "clone_and_stamp". No
            // layer-added event is raised, so the UI is never told about it.
            var newLayer = AddImageLayerWithInitialFilterBase(document, new AddImageLayerParameters(prepareLayer, "clone_and_stamp", string.Empty, layerID, false, true), cancellationToken);

            _cloneAndStampLayerID = newLayer.ID;
            // The render is awaited before the temporary layer's ID is returned.
            await EndUpdateWaitRenderAsync(document, cancellationToken);

            return (uint)_cloneAndStampLayerID;
        }

        public Task<IMiplImage> GetCloneAndStampResultAsync(IImageDocument document)
        {
            // Delegates directly to the base.
            return CompleteCloneAndStampBaseAsync(document);
        }

        public Task<IRenderResult[]> CompleteCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, IMiplImage image,
            string layerName, string cacheNameImageFile, CancellationToken cancellationToken)
        {
            // If the layer cannot be found, a completed task with a null result is returned and
            // nothing changes. Otherwise the temporary layer is removed, the final image layer is
            // added, the session field is cleared, and the overlays are restored from the
            // snapshot, all inside one bracket.
            var cloneAndStampLayer = GetLayer(document, cloneAndStampLayerID);
            if (cloneAndStampLayer == null)
                return Task.FromResult<IRenderResult[]>(null);

            BeginUpdate();
            RemoveLayerBase(document, (uint)_cloneAndStampLayerID);

            var newLayer = AddImageLayerWithInitialFilterBase(document, new AddImageLayerParameters(image, layerName, cacheNameImageFile, cloneAndStampLayer.ID, false, true), cancellationToken);
            _cloneAndStampLayerID = null;
            if (_lastDoShowColdPixels)
                SetShowColdPixels(document, true);
            if (_lastDoShowHotPixels)
                SetShowHotPixels(document, true);

            // Raised before SetCurrentLayer so the anchor is the layer that was current before the
            // new one is selected.
            _uiController.RaiseLayerAdded(newLayer, document.CurrentLayer.ID);
            SetCurrentLayer(document, newLayer.ID);
            // The caller receives the render task that closes the bracket.
            return EndUpdateWaitRenderAsync(document, cancellationToken);
        }

        public Task<IRenderResult[]> CancelCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, CancellationToken cancellationToken)
        {
            // Leaves clone-and-stamp mode on the processing manager, restores the overlays, then
            // drops the temporary layer. No removal event is sent, matching the missing added
            // event in Prepare.
            var cloneAndStampLayer = GetLayer(document, cloneAndStampLayerID);
            if (cloneAndStampLayer == null)
                return Task.FromResult<IRenderResult[]>(null);

            BeginUpdate();
            document.ProcessingManager.ExitCloneAndStampMode();

            if (_lastDoShowColdPixels)
                SetShowColdPixels(document, true);
            if (_lastDoShowHotPixels)
                SetShowHotPixels(document, true);

            RemoveLayerBase(document, (uint)_cloneAndStampLayerID);
            _cloneAndStampLayerID = null;

            return EndUpdateWaitRenderAsync(document, cancellationToken);
        }

        public void SetTransformMatrixFromDocument(IImageDocument document, SetTransformMatrixParameters parameters)
        {
            // No update bracket and no UI event.
            SetTransformMatrixBase(document, parameters);
        }

        public void ChangeCanvasSize(IImageDocument document, Size oldCanvasSize)
        {
            // The operation gets a snapshot list of the current layers. When ProcessingManager is
            // null, nothing is queued.
            var operation = new ChangeCanvasSizeOperation(oldCanvasSize, document.Layers.ToList());
            document.ProcessingManager?.EnqueueOperationAllMain(operation);
        }

        public Task<IRenderResult[]> SetTransformMatrixWaitRenderAsync(IImageDocument document, SetTransformMatrixParameters parameters,
            CancellationToken cancellationToken)
        {
            // Returns the render task produced by closing the bracket.
            BeginUpdate();
            SetTransformMatrixBase(document, parameters);
            return EndUpdateWaitRenderAsync(document, cancellationToken);
        }

        public Task<System.Windows.Media.Matrix?> GetTransformMatrix(IImageDocument document, uint layerID, bool matrixForDoc = false)
        {
            // Delegates to the base; matrixForDoc defaults to false.
            return GetTransformMatrixBase(document, layerID, matrixForDoc);
        }

        public Task<MiplMaskEmptyParameters> GetMaskEmptyParametersAsync(IImageDocument document, uint layerId)
        {
            // Delegates directly to the base.
            return GetMaskEmptyParametersBaseAsync(document, layerId);
        }

        public void LayoutMaskUpdate(IImageDocument document, uint idLayout)
        {
            // The three public entry points differ only in flags: this one runs a full update, the
            // next refreshes only the preview, and the third caches the mask. Unknown IDs are
            // ignored.
            var layout = GetLayout(document, idLayout);
            if (layout != null)
            {
                LayoutMaskUpdate(document, layout);
            } ;
        }

        public void LayoutMaskUpdateOnlyPreview(IImageDocument document, uint idLayout)
        {
            var layout = GetLayout(document, idLayout);
            if (layout != null)
            {
                LayoutMaskUpdate(document, layout, isUpdateOnlyPreview: true);
            };
        }

        public void LayoutMaskCacheUpdate(IImageDocument document, uint idLayout)
        {
            var layout = GetLayout(document, idLayout);
            // A layout whose mask is already cached is skipped, so repeated calls do no work.
            if (layout != null && !layout.IsMaskCached)
            {
                LayoutMaskUpdate(document, layout, isCacheMask: true);
            };
        }

        private void LayoutMaskUpdate(IImageDocument document, ILayout layout, bool isUpdateOnlyPreview = false, bool isCacheMask = false)
        {
            // The layer test runs first and returns, so a layout that is also a filter takes the
            // layer path.
            if (layout is ILayer layer)
            {
                LayerMaskUpdate(document, layer, isUpdateOnlyPreview, isCacheMask);
                return;
            }
            if (layout is IFilterDTO filter)
            {
                FilterMaskUpdate(document, filter, isUpdateOnlyPreview, isCacheMask);
            }
        }

        private void LayerMaskUpdate
            (IImageDocument document, ILayer layer, bool isUpdateOnlyPreview = false, bool isCacheMask = false)
        {
            if (layer == null)
                return;

            // Only a full update, with both flags false, changes the mask state. MaskState is read
            // afterwards, so the parameters carry the updated state.
            if (!isUpdateOnlyPreview && !isCacheMask)
                ChangeLayerMaskStateBase(layer);

            var believeCachedMask = layer.MaskState;

            var param = new MaskUpdateParameters(document.ProcessingManager, layer, believeCachedMask, isUpdateOnlyPreview, isCacheMask);

            // LayerMaskChanged is the callback the base runs with the rendered mask.
            LayoutMaskUpdateBase(document, param, LayerMaskChanged);
        }

        private void LayerMaskChanged(IImageDocument document, MaskUpdateParameters parameters,
            System.Windows.Media.Imaging.BitmapSource maskImage, List<byte> compressedMask)
        {
            // The base returns a preview image or null. The UI is notified only with a non-null
            // preview and a non-null layout, and in cache mode the bind manager is told too.
            var alsoMaskPreview = LayerMaskChangedBase(document, parameters, maskImage, compressedMask);
            if (alsoMaskPreview != null)
            {
                if (parameters is { Layout: not null })
                {
                    _uiController.RaiseLayerMaskChanged(parameters.Layout.ID, alsoMaskPreview);
                    if (parameters.IsCacheMask)
                        _bindManager?.DocumentUpdated();
                }
            }
        }

        private void FilterMaskUpdate(IImageDocument document, IFilterDTO filter, bool isUpdateOnlyPreview = false,
            bool isCacheMask = false)
        {
            if (filter == null)
                return;

            // Mirrors LayerMaskUpdate for a filter, passing the filter's parent layer ID to the
            // state change.
            if (!isUpdateOnlyPreview && !isCacheMask)
                ChangeFilterMaskStateBase(document, filter, filter.ParentLayerID);

            var believeCachedMask = filter.MaskState;

            var param = new MaskUpdateParameters(document.ProcessingManager, filter, believeCachedMask, isUpdateOnlyPreview, isCacheMask);

            LayoutMaskUpdateBase(document, param, FilterMaskChanged);
        }

        private void FilterMaskChanged(IImageDocument document, MaskUpdateParameters parameters,
            System.Windows.Media.Imaging.BitmapSource maskImage, List<byte> compressedMask)
        {
            // Same rules as LayerMaskChanged, but sends a filter-mask event instead.
            var alsoMaskPreview = FilterMaskChangedBase(document, parameters, maskImage, compressedMask);
            if (alsoMaskPreview != null)
            {
                if (parameters is { Layout: not null })
                {
                    _uiController.RaiseFilterMaskChanged(parameters.Layout.ID, alsoMaskPreview);
                    if (parameters.IsCacheMask)
                        _bindManager?.DocumentUpdated();
                }
            }
        }

        public void PreviewSetOpacity(IImageDocument document, uint layerID, double newOpacity)
        {
            // Raises the same event as SetLayerOpacity through the preview base, and does not mark
            // the preset as changed.
            PreviewSetOpacityBase(document, layerID, newOpacity);
            _uiController.RaiseLayerOpacityChanged(GetLayer(document, layerID), newOpacity);
        }

        public void PreviewSetFiltersAmount(IImageDocument document, ILayer target, double newAmount)
        {
            // Same as SetFiltersAmount but through the preview base.
            ILayer lay = PreviewSetFiltersAmountBase(document, target, newAmount);
            if (lay == null)
            {
                return;
            }
            _uiController.RaiseFiltersAmountChanged(lay, newAmount);
        }

        public void PreviewSetOpacityFilter(IImageDocument document, uint layerID, uint filterID, double newOpacity)
        {
            PreviewSetOpacityFilterBase(document, layerID, filterID, newOpacity);
            // Sends the effect-updated event with a null effect, and marks the preset changed even
            // though this is a preview.
            _uiController.RaiseEffectUpdated(layerID, filterID, null);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document,layerID));
        }

        public List<(IEffectDTO raw, bool mustBeInvalidated)> SetEffectsParameters(IImageDocument document, IList<(IEffectDTO effect, double newValue)> effectValuePairs)
        {
            // Pairs are applied in order inside one bracket. Each result pairs the effect with
            // SetEffectParameter's return value, which is true when the base produced a new
            // effect. For example, if the second of two updates gets null from the base, the
            // result is [(e1, true), (e2, false)].
            var res = new List<(IEffectDTO raw, bool mustBeInvalidated)>();
            BeginUpdate();
            foreach (var (effect, value) in effectValuePairs)
            {
                var invalidateMask = SetEffectParameter(document, effect, value);
                var pairRes = (effect, invalidateMask);
                res.Add(pairRes);
            }
            EndUpdate(document);
            return res;
        }

        /// <summary>
        /// Установка параметра эффекта с историей
        /// </summary>
        public bool SetEffectParameter(IImageDocument document, IEffectDTO effect, IEffectDTO historyEffect)
        {
            // The effect must be an EffectDTO at runtime, or the cast throws. Lens correction is
            // detected by an exact match on the effect name.
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;
            var isLensCorrection = effect.EffectName == "MIPLLensCorrectionEffect";

            var newEffect = SetEffectParameterBase(document, effect, historyEffect, isLensCorrection);
            if (newEffect == null)
            {
                return false;
            }

            _uiController.RaiseEffectUpdated(layerID, filterID, newEffect);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
            return true;
        }

        public bool SetEffectParameter(IImageDocument document, IEffectDTO effect, double value)
        {
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;
            var isLensCorrection = effect.EffectName == "MIPLLensCorrectionEffect";

            // Same flow as the history overload: the base change, then the event and preset flag
            // only when a new effect comes back.
            var newEffect = SetEffectParameterBase(document, effect, value, isLensCorrection);
            if (newEffect == null)
                return false;

            _uiController.RaiseEffectUpdated(layerID, filterID, newEffect);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
            return true;
        }

        public void PreviewSetEffectsParameters(
            IImageDocument document,
            IList<(IEffectDTO effect, double newValue)> effectValuePairs)
        {
            // Each call to PreviewSetEffectParameter uses the default overlay type, so the overlay
            // is reset to None.
            BeginUpdate();
            foreach (var (effect, dFloat) in effectValuePairs)
            {
                PreviewSetEffectParameter(document, effect, dFloat);
            }
            EndUpdate(document);
        }

        public void PreviewSetEffectParameter(
            IImageDocument document,
            IEffectDTO effect, 
            double value,
            OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.None)
        {
            // The overlay type is set first, so it changes even when the base later returns null.
            SetOverlayPixelsType(document, pixelsType);
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;
            var newEffect = PreviewSetEffectParameterBase(document, effect, value);
            if (newEffect == null)
            {
                return;
            }

            _uiController.RaiseEffectUpdated(layerID, filterID, newEffect);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public void SetParameterOptionalDataInfo(IImageDocument document, IEffectDTO effect, object optionalDataInfo)
        {
            // Delegates directly to the base; no event and no preset flag.
            SetParameterOptionalDataInfoBase(document, effect, optionalDataInfo);
        }

        public void SetParameterOptionalData(IImageDocument document, IEffectDTO effect, object optionalData, CancellationToken cancellationToken)
        {
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;
            // Follows the same pattern as the effect setters: base change, then event and preset
            // flag only when a new effect comes back.
            var newEffect = SetParameterOptionalDataBase(document, effect, optionalData, cancellationToken);
            if (newEffect == null)
            {
                return;
            }

            _uiController.RaiseEffectUpdated(layerID, filterID, newEffect);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public void PreviewSetOptionalData(IImageDocument document, IEffectDTO effect, object newOptionalData)
        {
            var layerID = ((EffectDTO)effect).LayerID;
            var filterID = ((EffectDTO)effect).FilterID;
            // Preview variant of SetParameterOptionalData with the same pattern.
            var newEffect = PreviewSetOptionalDataBase(document, effect, newOptionalData);
            if (newEffect == null)
            {
                return;
            }

            _uiController.RaiseEffectUpdated(layerID, filterID, newEffect);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public virtual void ResetAllFilters(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // The layer is fetched before the bracket. Lens correction is reset alongside the
            // filters, and afterwards the brushes of dodge/burn and sun light rays filters are
            // reinitialised before the group event.
            var layer = GetLayer(document, layerID);
            BeginUpdate();
            ResetAllFiltersBase(document, layerID, cancellationToken);
            ResetLensCorrection(document, layerID, cancellationToken);
            EndUpdate(document);
            SetIsPresetChangedAfterChangedFilters(layer);
            GetFiltersListDodgeBurnBase(layer).ForEach(UpdateBrushState);
            GetFiltersListSunLightRaysBase(layer).ForEach(UpdateBrushState);
            _uiController.RaiseFiltersGroupChanged(layerID, layer.FiltersGroup, null);
        }
            
        public void ResetFilter(IImageDocument document, uint layerID, uint filterID, CancellationToken cancellationToken)
        {
            // Returns early, with no bracket, when either the layer or the filter is missing. The
            // filter object fetched before the reset is the one sent in the update event.
            var parentLayer = GetLayer(document, layerID);
            if (parentLayer == null)
                return;
            var filter = GetFilter(document, layerID, filterID);
            if (filter == null)
                return;
            BeginUpdate();
            ResetFilterBase(document, layerID, filterID, cancellationToken);
            EndUpdate(document);
            SetIsPresetChangedAfterChangedFilters(parentLayer);
            UpdateBrushState(filter);
            _uiController.RaiseFilterUpdated(layerID, filter);
        }

        public void MoveFilter(IImageDocument document, uint filterID, uint moveOverFilterID)
        {
            // Targets the current layer.
            MoveFilter(document, document.CurrentLayer.ID, filterID, moveOverFilterID);
        }

        public void MoveFilter(IImageDocument document, uint layerID, uint filterID, uint moveOverFilterID)
        {
            // No update bracket. The moved filter is fetched before the move and passed to the
            // group event; the preset and workspace flags are set last.
            var parentLayer = GetLayer(document, layerID);
            if (parentLayer == null)
                return;
            var movedFilter = GetFilter(document, layerID, filterID);
            if (movedFilter == null)
                return;
            MoveFilterBase(document, layerID, filterID, moveOverFilterID);
            _uiController.RaiseFilterMoved(layerID, filterID, moveOverFilterID);
            _uiController.RaiseFiltersGroupChanged(layerID, parentLayer.FiltersGroup, movedFilter);
            SetIsPresetChangedAfterChangedFilters(GetLayer(document, layerID));
            SetIsWorkspaceChangedAfterChangedFilters(GetLayer(document, layerID));
        }

        public Task<IRenderResult[]> ForceRenderCurrentStateWaitRenderAsync(IImageDocument document, CancellationToken cancellationToken)
        {
            // Calls EndUpdateWaitRenderAsync without a preceding BeginUpdate here.
            return EndUpdateWaitRenderAsync(document, cancellationToken);
        }

        public void ForceRenderCurrentState(IImageDocument document, CancellationToken cancellationToken)
        {
            BeginUpdate();
            // An empty operation is queued so that the end of the bracket has an operation to
            // process.
            AddEmptyOperationBase(document);
            EndUpdateRenderOriginal(document);
        }

        public List<ILayer> CloneLayers(IImageDocument document)
        {
            // Delegates directly to the base.
            return CloneLayersBase(document);
        }

        public void SetMask(IImageDocument document, ILayout layout, List<byte> mask, bool isUpdateMaskPreview)
        {
            // When the flag is set, only the mask preview is refreshed; the mask state is left as
            // it is.
            SetMaskBase(document, layout, mask);
            if (isUpdateMaskPreview)
            {
                LayoutMaskUpdateOnlyPreview(document, layout.ID);
            }
        }

        public void SetMask(IImageDocument document, ILayout layout, List<byte> mask)
        {
            // Stores the mask through the base only, with no preview refresh and no event.
            SetMaskBase(document, layout, mask);
        }

        public void UpdateLayersPreviewAfterFlipRotate(IImageDocument document, FlipRotateInfo info)
        {
            // Only concrete Layer instances are visited; each flips its own preview and then
            // notifies the UI.
            foreach (Layer layer in document.Layers.OfType<Layer>())
            {
                if (layer == null) 
                    continue;
                layer.FlipRotateImagePreview(info);
                _uiController.RaiseLayerPreviewImageChanged(layer.ID);
            }
        }

        public void UpdateMasksPreviewAfterFlipRotate(IImageDocument document, FlipRotateInfo info)
        {
            // A FlipRotateInfo built from info.FlipRotateDiff is applied to every stored mask.
            // Layers that are not Layer, filters that are not FilterDTO, and null masks are all
            // skipped.
            var invInfo = new FlipRotateInfo(info.FlipRotateDiff);
            foreach (ILayer l in document.Layers)
            {
                if (l is not Layer layer) 
                    continue;
                if (layer?.ImageMask != null)
                {
                    layer.ImageMask =
                        FlipRotateHelper.ApplyFlipRotateTransform(layer.ImageMask, invInfo);
                    _uiController.RaiseLayerMaskChanged(layer.ID, layer.ImageMask);
                }

                foreach (var filterDTO in layer.FiltersGroup.Filters)
                {
                    if (filterDTO is not FilterDTO filter) continue;

                    if (filter?.ImageMask != null)
                    {
                        filter.ImageMask =
                            FlipRotateHelper.ApplyFlipRotateTransform(filter.ImageMask,
                                invInfo);
                        _uiController.RaiseFilterMaskChanged(filter.ID, filter.ImageMask);
                    }
                }
            }
        }

        public TemperatureTintData GetTemperatureTint(IImageDocument document, Point pixelPosition)
        {
            // Delegates directly to the base.
            return GetTemperatureTintBase(document, pixelPosition);
        }

        public TemperatureTintData GetTemperatureTint(IImageDocument document, PixelRGBFloat pixel)
        {
            // Overload that takes a pixel colour instead of a position.
            return GetTemperatureTintBase(document, pixel);
        }

        /// <summary>
        /// Создание группы фильтров для слоя
        /// </summary>
        /// <param name="document"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        protected IFiltersGroupDTO CreateFilterGroup(IImageDocument document, ILayer layer)
        {
            // A null layer returns null. Otherwise the group is always built from the first entry
            // of the workspace list.
            if (layer == null)
                return null;

            WorkspaceInfo workspace = _workspaceList.Workspaces[0];
            return CreateFilterGroupBase(document, layer, workspace);
        }

        internal void SetIsPresetChangedAfterChangedFilters(ILayer layer)
        {
            // Only the first change raises the event. Once IsPresetChanged is true, further calls
            // do nothing, and this class never clears the flag.
            if (layer.IsPresetChanged)
            {
                return;
            }
            SetIsPresetChanged(layer);
            _uiController.RaiseFiltersInLayerChanged(layer);
        }

        internal void SetIsWorkspaceChangedAfterChangedFilters(ILayer layer)
        {
            // Same one-time rule for the workspace flag.
            if (layer.IsWorkspaceChanged)
            {
                return;
            }
            SetIsWorkspaceChanged(layer);
            _uiController.RaiseFiltersInLayerChanged(layer);
        }

        internal void UpdateBrushState(IFilterDTO filter)
        {
            // Only dodge/burn and sun light rays filters get a brush reinit; other types are
            // ignored.
            if (filter.FilterType == Infrastructure.Enums.Filters.DodgeAndBurn
                || filter.FilterType == Infrastructure.Enums.Filters.SunLightRays)
            {
                _uiController.RaiseReinitBrush(filter.ID);
            }
        }
        public void SetShowColdPixels(IImageDocument document, bool show)
        {
            // The local flag is cached before the base call so later snapshots see the new value.
            _doShowColdPixels = show;
            SetShowColdPixelsBase(document, show);
        }

        public void SetShowHotPixels(IImageDocument document, bool show)
        {
            _doShowHotPixels = show;
            SetShowHotPixelsBase(document, show);
        }

        public void StartDocumentLoad()
        {
            // Forwards directly to the UI controller.
            _uiController.StartDocumentLoad();
        }

        public void StopDocumentLoad()
        {
            _uiController.StopDocumentLoad();
        }

        public Task<IMiplImage> GetMergeLayersResultAsync(IImageDocument document)
        {
            // Both the merge and stamp requests return the same base call,
            // GetMergedImageBaseAsync.
            return GetMergedImageBaseAsync(document);
        }

        public Task<IMiplImage> GetStampLayersResultAsync(IImageDocument document)
        {
            return GetMergedImageBaseAsync(document);
        }

        public virtual void SetImageMappingMode(IImageDocument document, uint layerId, ImageMappingModes imageMappingMode, bool ignoreRotation = false)
        {
            SetImageMappingModeBase(document, layerId, imageMappingMode, ignoreRotation);
            // The event carries the requested mode after the base applies it.
            _uiController.ImageMappingModeChanged(imageMappingMode);
        }

        public void ApplyFillImageModeToLayer(IImageDocument document, uint layerId)
        {
            // Goes through the virtual SetImageMappingMode, so overrides apply, with rotation
            // ignored.
            SetImageMappingMode(document, layerId, ImageMappingModes.FillImage, ignoreRotation: true);
        }

        public void SetCurrentModeLayout(IImageDocument document)
        {
            // Only these five modules switch the current layout to the current layer's ID; in any
            // other module nothing happens.
            switch (NavigationManager.Instance.GetCurrentModule())
            {
                case NavigationToViewEnum.Warp:
                case NavigationToViewEnum.Perspective:
                case NavigationToViewEnum.Lensing:
                case NavigationToViewEnum.Move:
                case NavigationToViewEnum.RetineXLayer:
                    SetCurrentLayout(document, document.CurrentLayer.ID);
                    break;
            }
        }

        public Dictionary<string, object> GetFilterExpandedData(IImageDocument document, uint layerId,
            Infrastructure.Enums.Filters filterType)
        {
            var layer = GetLayer(document, layerId);

            if (layer == null)
                return null;

            var infoNormal =
                FilterExpandedCollection.GetFilterExpandedData(filterType, EffectInfoTypeEnum.Normal) as Dictionary<string, object>;
            var infoRaw =
                FilterExpandedCollection.GetFilterExpandedData(filterType, EffectInfoTypeEnum.Raw) as Dictionary<string, object>;
            var infoImg =
                FilterExpandedCollection.GetFilterExpandedData(filterType, EffectInfoTypeEnum.Img) as Dictionary<string, object>;

            // Adjustment layers always get the normal entry. Raw layers try raw, then image, then
            // normal; other layers try image, then normal. For example, a raw layer with no raw
            // entry but an image entry gets the image entry.
            if (layer.LayerType == LayerTypeEnum.AdjustmentLayer)
                return infoNormal;

            if (layer.IsRaw)
            {
                return infoRaw ?? infoImg ?? infoNormal;
            }
            return infoImg ?? infoNormal;
        }

        public Task CopyProcessorFromZoomAsync(IImageDocument document)
        {
            // Delegates directly to the base.
            return CopyProcessorFromZoomBaseAsync(document);
        }

        public void BackupDisableColdHotPixels(IImageDocument document)
        {
            // Save must come first so Disable reads the fresh snapshot.
            SaveColdHotPixels();
            DisableColdHotPixels(document);
        }
        public void SetOverlayPixelsType(IImageDocument document, OverlayPixelsTypeEnum pixelsType)
        {
            // A repeated type is skipped. The cache is updated only after the base call.
            if (pixelsType == _currentOverlayPixelsType)
                return;

            SetOverlayPixelsTypeBase(document, pixelsType);
            _currentOverlayPixelsType = pixelsType;
        }
        /// <summary>
        /// Does nothing here; derived classes may override it.
        /// </summary>
        public virtual void UpdateImageOnLoadStateChanged(IImageDocument document)
        {
        }

        public void ClearMiplCache(IImageDocument document)
        {
            // Delegates directly to the base.
            ClearMiplCacheBase(document);
        }
    }
}
