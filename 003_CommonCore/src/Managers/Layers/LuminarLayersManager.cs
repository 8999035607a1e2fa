/*
 * Extends LayersManager with layer workflows that notify the UI through IUIController after each
 * structural change, and wraps some batch changes in BeginUpdate/EndUpdate pairs. Loading an image
 * builds the base layer, optionally replaces the original with a middle image, selects the layer,
 * adds initial filters and applies the default workspace, and then waits for the render. Adding an
 * adjustment, image or copy layer follows a fixed order: create the layer, notify the UI, make the
 * layer current, apply a workspace or preset, and report its filter group.
 * UpdateImageOnLoadStateChanged runs on a background task. It resets base-layer filters when the
 * stored load state is not a valid initial state, and it checks the document's cancellation token
 * between steps.
 */
using System.Threading;
using MiplWrapper;
using System.Threading.Tasks;
using Unity;
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.ExtensionsMethods;
using Common.Core.Interfaces;
using System;
using System.Linq;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common.IoC;

namespace Common.Core.Managers.Layers
{
    public class LuminarLayersManager : LayersManager
    {
        private IUIController _uiController;
        private IWorkspacesList _workspaceList;
        /// <summary>
        /// Unity uses this constructor; the filters info is resolved from the named "LuminarFInfo"
        /// registration, and the workspaces list is kept here to look up the default workspace ID.
        /// </summary>
        [InjectionConstructor]
        public LuminarLayersManager(
            IUIController uiController,
            IBindManager bindManager,
            [Dependency("LuminarFInfo")] IFiltersInfo filtersInfo,
            IWorkspacesList workspacesList)
            : base(uiController, bindManager, filtersInfo, workspacesList)
        {
            _workspaceList = workspacesList;
            _uiController = uiController;
        }

        public override async Task<ILayer> LoadImageWaitRenderAsync(IImageDocument document, string cacheNameImageFile, string layerName,
            MiplImageData middleImage, bool isNewDocument, CancellationToken cancellationToken)
        {
            // The update opened here is closed on either path: on any exception, cancellation
            // included, EndUpdate runs before rethrowing; on success, EndUpdateWaitRenderAsync
            // closes it and awaits the render.
            BeginUpdate();
            ILayer baseLayer;
            try
            {
                baseLayer = LoadImage(document, cacheNameImageFile, layerName, middleImage, cancellationToken);
                // These checks read document.CancellationToken; the cancellationToken parameter is
                // only passed on to the called methods.
                document.CancellationToken.ThrowIfCancellationRequested();
            }
            catch
            {
                EndUpdate(document);
                throw;
            }
            await EndUpdateWaitRenderAsync(document, cancellationToken);
            document.CancellationToken.ThrowIfCancellationRequested();
            return baseLayer;
        }

        public ILayer LoadImage(IImageDocument document, string cacheNameImageFile, string layerName,
            MiplImageData middleImage, CancellationToken cancellationToken)
        {
            // The base layer is created first because its ID is needed by the current-layer,
            // filter and workspace calls that follow.
            var baseLayer = AddInitialImageLayer(document, cacheNameImageFile, layerName);
            document.CancellationToken.ThrowIfCancellationRequested();
            // middleImage is optional; when it is null, the original image is left as loaded.
            if (middleImage != null)
            {
                document.CancellationToken.ThrowIfCancellationRequested();
                ChangeOriginal(document, middleImage);
            }
            SetCurrentLayerBase(document, baseLayer.ID);
            document.CancellationToken.ThrowIfCancellationRequested();
            AddInitialFilters(document, baseLayer, cancellationToken);
            document.CancellationToken.ThrowIfCancellationRequested();
            // The base layer gets the workspace whose ID the workspaces list reports as its
            // default.
            SetWorkspaceBase(document, baseLayer.ID, _workspaceList.GetDefaultWorkspaceId(), cancellationToken);
            return baseLayer;
        }

        public override ILayer AddAdjustmentLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken)
        {
            return AddAdjustmentLayerAfterLayer(document, document.CurrentLayer.ID, cancellationToken);
        }

        public override ILayer AddAdjustmentLayerAfterLayer(IImageDocument document, uint afterLayerID,
            CancellationToken cancellationToken, uint? id = null)
        {
            ILayer newLayer = AddAdjustmentLayerAfterLayerBase(document, afterLayerID, id);
            // The UI learns about the new layer, together with the ID of the layer it follows,
            // before the layer is made current.
            _uiController.RaiseLayerAdded(newLayer, afterLayerID);

            SetCurrentLayer(document, newLayer.ID);
            // New adjustment layers get the workspace named "empty" instead of the default
            // workspace that the base layer receives.
            SetWorkspaceBase(document, newLayer.ID, "empty", cancellationToken);
            _uiController.RaiseFiltersGroupChanged(newLayer.ID, newLayer.FiltersGroup);
            return newLayer;
        }

        public override ILayer AddImageLayerAfterCurrent(IImageDocument document, IMiplImage image, string layerName,
            string fileName, CancellationToken cancellationToken)
        {
            return AddImageLayerAfterLayer(document,
                new AddImageLayerParameters(image, layerName, fileName, document.CurrentLayer.ID),
                cancellationToken);
        }

        public override ILayer AddImageLayerAfterLayer(IImageDocument document, AddImageLayerParameters parameters,
            CancellationToken cancellationToken)
        {
            // Without an image, nothing is added and null is returned.
            if (parameters.MiplImage == null) 
                return null;

            ILayer newImageLayer = AddImageLayerWithInitialFilterBase(document, parameters, cancellationToken);
            
            _uiController.RaiseLayerAdded(newImageLayer, parameters.LayerAfterId);

            SetCurrentLayer(document, newImageLayer.ID);
            SetWorkspaceBase(document, newImageLayer.ID, "empty", 
                cancellationToken);
            _uiController.RaiseFiltersGroupChanged(newImageLayer.ID, newImageLayer.FiltersGroup);
            return newImageLayer;
        }

        public override void AddCopyLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken)
        {
            AddCopyLayerAfterLayer(document, cancellationToken);
        }

        public override void AddCopyLayerAfterLayer(IImageDocument document, CancellationToken cancellationToken)
        {
            // The preset and mask are copied from document.CurrentLayer, which is still the source
            // layer; these calls must stay before SetCurrentLayer, or they would read the new copy
            // instead.
            ILayer newCopyLayer = AddCopyLayerWithInitialFilterBase(document, cancellationToken);
            CreateFilterGroup(document, newCopyLayer);
            ForceSetPresetBase(document, newCopyLayer.ID, document.CurrentLayer.FiltersGroup, cancellationToken);
            SetMaskBase(document, newCopyLayer, document.CurrentLayer.Mask);
            _uiController.RaiseLayerAdded(newCopyLayer, document.CurrentLayer.ID);
            SetCurrentLayer(document, newCopyLayer.ID);
            _uiController.RaiseFiltersGroupChanged(newCopyLayer.ID, newCopyLayer.FiltersGroup);
        }

        public override void UpdateFilterGroup(IImageDocument document, uint layerID, IFiltersGroupDTO presetData,
            CancellationToken cancellationToken)
        {
            // A null preset is ignored before any update block is opened, so no Begin/End pair is
            // left unbalanced.
            if (presetData == null)
            {
                return;
            }

            BeginUpdate();

            var fg = ForceSetPresetBase(document, layerID, presetData, cancellationToken);
            EndUpdate(document);
            // The UI is notified only when ForceSetPresetBase returned a filter group.
            if (fg != null)
            {
                _uiController.RaiseFiltersGroupChanged(layerID, fg);
            }
        }

        public override void ResetAllFilters(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // The layer is looked up before the reset so that the same object feeds the flag,
            // brush and UI updates after EndUpdate.
            var layer = GetLayer(document, layerID);
            BeginUpdate();
            ResetAllFiltersBase(document, layerID, cancellationToken);
            EndUpdate(document);
            SetIsPresetChangedAfterChangedFilters(layer);
            // Dodge/burn and sun-rays filters have their brush state refreshed after the reset.
            GetFiltersListDodgeBurnBase(layer).ForEach(UpdateBrushState);
            GetFiltersListSunLightRaysBase(layer).ForEach(UpdateBrushState);
            _uiController.RaiseFiltersGroupChanged(layerID, layer.FiltersGroup);
        }

        public override void UpdateImageOnLoadStateChanged(IImageDocument document)
        {
            var cancellationToken = document.CancellationToken;
            // If the document is already cancelled, no task is started.
            if (cancellationToken.IsCancellationRequested)
                return;

            // The work runs on a started task that nothing awaits; the method returns right after
            // starting it.
            Task.Factory.StartNew(() =>
            {
                // Tracks whether BeginUpdate is open without a matching end, so the cancellation
                // handler closes it only when needed.
                var updateOpen = false;
                try
                {
                    document.CancellationToken.ThrowIfCancellationRequested();
                    // The load state is captured before any reset; its ImageInfo is filled in
                    // below, and the whole state is written back at the end.
                    var oldLoadState = (ImageLoadState)document.Original.GetLoadState();

                    BeginUpdate();
                    updateOpen = true;
                    document.CancellationToken.ThrowIfCancellationRequested();
                    // When the stored state is a valid initial state, baseLayer stays null and no
                    // filters are reset; otherwise the first base layer in the document is used.
                    var baseLayer = document.ImageStorage.ImageState.GetImageLoadState().IsValidInitialState
                        ? null
                        : document.Layers.FirstOrDefault(l => l.IsBaseLayer);
                    if (baseLayer != null)
                    {
                        document.CancellationToken.ThrowIfCancellationRequested();
                        oldLoadState.ImageInfo = document.ImageStorage.GetImageInfo(baseLayer, cancellationToken);

                        document.CancellationToken.ThrowIfCancellationRequested();
                        var changedFilters =
                            ResetFiltersOnImageLoadStateChanged(document, oldLoadState.ImageInfo, cancellationToken);
                        // Each filter returned by the reset is reported to the UI separately under
                        // the base layer's ID.
                        for (var index = 0; index < changedFilters.Count; index++)
                        {
                            var changedFilter = changedFilters[index];
                            _uiController.RaiseFilterUpdated(baseLayer.ID, changedFilter);
                        }
                    }

                    document.CancellationToken.ThrowIfCancellationRequested();
                    document.CancellationToken.ThrowIfCancellationRequested();
                    // Cleared before EndUpdateWaitRenderAsync because that call closes the update;
                    // a later cancellation must not call EndUpdate a second time.
                    updateOpen = false;
                    // .Result blocks this background thread until the render finishes.
                    _ = EndUpdateWaitRenderAsync(document, cancellationToken).Result;
                    document.CancellationToken.ThrowIfCancellationRequested();
                    // The saved state, now carrying the base layer's ImageInfo, is stored only
                    // after the render has completed.
                    document.ImageStorage.ImageState.SetImageLoadState(oldLoadState);
                }
                catch (OperationCanceledException)
                {
                    // On cancellation, an update still open is closed, and the task then ends
                    // quietly.
                    if (updateOpen)
                        EndUpdate(document);
                    return;
                }
            }, cancellationToken);
        }
    }
}
