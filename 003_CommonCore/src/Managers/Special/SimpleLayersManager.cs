/*
 * Implements ICommonLayersManager on top of LayersManagerBase as a layer manager that raises no UI
 * notifications. Most members forward directly to the matching ...Base method, and some first
 * check that the layer or filter exists. Image initialization creates the base layer, selects it
 * and adds initial filters, without a workspace step. New adjustment and image layers get a filter
 * group built from the first workspace in the workspaces list, unless an id or HistoryId marks
 * them as coming from history. Selecting or moving a layer is followed by ChangeLayersEnabled for
 * the current layer.
 */
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers.Layers;
using Common.Core.Operations;

using Common.Core.Providers.SpecialProviders;
using Ioc = Common.Infrastructure.Common.IoC;
using Common.Settings;
using MiplWrapper;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.FilterCommon;
using System.Drawing;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Common.Core.Managers.Special
{
    public class SimpleLayersManager : LayersManagerBase, ICommonLayersManager
    {
        private readonly IWorkspacesList _workspacesList;

        public SimpleLayersManager(
            IFiltersInfo filterInfo,
            IWorkspacesList workspacesList)
            : base(filterInfo, workspacesList)
        {
            _workspacesList = workspacesList;
        }

        #region ILayersManager

        public ILayer InitImage(IImageDocument document, string cacheNameImageFile, string layerName,
            MiplImageData middleImage, CancellationToken cancellationToken)
        {
            // The base layer is created first, then made current, and only then given its initial
            // filters, so each step can use its ID.
            var baseLayer = AddInitialImageLayer(document, cacheNameImageFile, layerName);
            SetCurrentLayerBase(document, baseLayer.ID);
            AddInitialFilters(document, baseLayer, cancellationToken);
            return baseLayer;
        }

        public void SetLayerName(IImageDocument document, uint layerID, string name)
        {
            var layer = GetLayer(document, layerID);
            // An unknown layer ID is ignored without an error.
            if (layer == null)
            {
                return;
            }

            SetLayerNameBase(layer, name);
        }

        public IFilterDTO AddFilter(IImageDocument document, uint layerID, string filterName, IFilterDTO historyFilter = null)
        {
            // Returns null for an unknown layer without calling AddFilterBase.
            if (GetLayer(document, layerID) == null)
            {
                return null;
            }

            return AddFilterBase(document, layerID, filterName, historyFilter);
        }

        public bool SetEffectParameter(IImageDocument document, IEffectDTO effect, double value)
        {
            // The transform is applied only when EffectName exactly matches the lens-correction
            // effect name.
            var isTransformApply =  effect.EffectName == "MIPLLensCorrectionEffect";
            SetEffectParameterBase(document, effect, value, isTransformApply);
            // Always returns true; the result does not reflect what the base call did.
            return true;
        }

        public bool SetEffectParameter(
            IImageDocument document,
            IEffectDTO effect,
            IEffectDTO historyEffect)
        {
            // Same name test as the value overload, used here when the values come from a history
            // effect.
            var isTransformApply = effect.EffectName == "MIPLLensCorrectionEffect";
            SetEffectParameterBase(document, effect, historyEffect, isTransformApply);
            return true;
        }

        public void MoveFilter(IImageDocument document, uint layerID, uint filterID, uint moveOverFilterID)
        {
            if (GetLayer(document, layerID) == null)
            {
                return;
            }

            // Both the layer and the filter must exist; moveOverFilterID is not checked here.
            if (GetFilter(document, layerID, filterID) == null)
            {
                return;
            }

            MoveFilterBase(document, layerID, filterID, moveOverFilterID);
        }

        public void SetMask(IImageDocument document, ILayout layout, List<byte> mask)
        {
            SetMaskBase(document, layout, mask);
        }

        public void SetFilterEnabled(IImageDocument document, uint layerID, uint filterID, bool isEnable)
        {
            SetFilterEnabledBase(document, layerID, filterID, isEnable);
        }

        public void RemoveLayer(IImageDocument document, uint layerID)
        {
            RemoveLayerBase(document, layerID);
        }

        public void RemoveFilter(IImageDocument document,
            uint layerID, uint filterID, CancellationToken cancellationToken)
        {
            ILayer layer = GetLayer(document, layerID);
            RemoveFilterBase(document, layer, filterID, cancellationToken);
        }

        #endregion ILayersManager

        #region IPreviewLayersManager

        public void SetFiltersAmount(IImageDocument document, ILayer target, double newAmount)
        {
            SetFiltersAmountBase(document, target, newAmount);
        }

        public void SetFilterBlendMode(IImageDocument document, uint layerID, uint filterID, MiplBlendMode blendMode)
        {
            SetFilterBlendModeBase(document, layerID, filterID, blendMode);
        }

        public void SetFilterOpacity(IImageDocument document, uint layerID, uint filterID, double opacity)
        {
            SetFilterOpacityBase(document, layerID, filterID, opacity);
        }

        public void SetParameterOptionalDataInfo(IImageDocument document, IEffectDTO effect, object optionalDataInfo)
        {
            SetParameterOptionalDataInfoBase(document, effect, optionalDataInfo);
        }

        public void SetParameterOptionalData(IImageDocument document, IEffectDTO effect, object optionalData,
            CancellationToken cancellationToken)
        {
            SetParameterOptionalDataBase(document, effect, optionalData, cancellationToken);
        }

        #endregion IPreviewLayersManager

        #region BaseLayersPreview

        public void SetCurrentLayer(IImageDocument document, uint layerID)
        {
            SetCurrentLayerBase(document, layerID);
            // Enabled states are recomputed against the newly selected current layer.
            ChangeLayersEnabled(document, document.CurrentLayer);
        }

        public virtual ILayer AddAdjustmentLayerAfterLayer(IImageDocument document, uint afterLayerID,
            CancellationToken cancellationToken, uint? id = null)
        {
            var newImageLayer = AddAdjustmentLayerAfterLayerBase(document, afterLayerID, id);
            // A supplied id marks a layer being restored, so no filter group is created for it
            // here.
            if (!id.HasValue)
            {
                CreateFilterGroup(document, newImageLayer);
            }

            return newImageLayer;
        }

        public virtual ILayer AddImageLayerAfterLayer(IImageDocument document, AddImageLayerParameters parameters,
            CancellationToken cancellationToken)
        {
            // Computed before the null-image check: a HistoryId means the layer comes from history
            // and keeps its own filter group.
            bool isCreateFilterGroup = parameters.HistoryId.HasValue == false;

            if (parameters.MiplImage == null)
                return null;
                
            var newImageLayer = AddImageLayerAfterLayerBase(document, parameters, cancellationToken);
            if (isCreateFilterGroup)
            {
                CreateFilterGroup(document, newImageLayer);
            }

            return newImageLayer;
        }

        public void MoveLayer(IImageDocument document, uint layerID, uint moveOverLayerID)
        {
            MoveLayerBase(document, layerID, moveOverLayerID);
            // A move can change the layer order, so enabled states are recomputed against the
            // current layer.
            ChangeLayersEnabled(document, document.CurrentLayer);
        }

        public void SetLayerOpacity(IImageDocument document, uint layerID, double opacity)
        {
            SetLayerOpacityBase(document, layerID, opacity);
        }

        public void SetLayerBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            SetLayerBlendModeBase(document, layerID, blendMode);
        }

        /// <summary>
        ///     Только для preview аратории, без undo/redo
        /// </summary>
        /// <param name="document"></param>
        /// <param name="parameters"></param>
        public void SetTransformMatrixFromDocument(
            IImageDocument document,
            SetTransformMatrixParameters parameters)
        {
            // The flag is set on the caller's parameters object, so it stays true after this call
            // returns.
            parameters.IsPreviewProcessing = true;
            SetTransformMatrixBase(document, parameters);
        }

        public void ChangeCanvasSize(IImageDocument document, Size oldCanvasSize)
        {
            // The operation gets a snapshot of the layer list; if the document has no processing
            // manager, the operation is built but never queued.
            ChangeCanvasSizeOperation operation = new ChangeCanvasSizeOperation(oldCanvasSize, document.Layers.ToList());
            document.ProcessingManager?.EnqueueOperationMain(operation);
        }

        protected override BitmapSource LoadingPreview(string imagePath, CancellationToken cancellationToken)
        {
            // This manager produces no loading preview; callers always get null.
            return null;
        }

        #endregion BaseLayersPreview

        #region PreviewLayersFilterGroup

        protected IFiltersGroupDTO CreateFilterGroup(IImageDocument document, ILayer layer)
        {
            if (layer == null)
            {
                return null;
            }

            // Filter groups are always built from the first workspace in the list.
            WorkspaceInfo workspaceInfo = _workspacesList.Workspaces[0];
            return CreateFilterGroupBase(document, layer, workspaceInfo);
        }

        public void UpdateFilterGroup(IImageDocument document, uint layerID, IFiltersGroupDTO presetData,
            CancellationToken cancellationToken)
        {
            // A null preset is ignored; a non-null one is applied with no update block and no UI
            // notification.
            if (presetData == null)
            {
                return;
            }

            ForceSetPresetBase(document, layerID, presetData, cancellationToken);
        }

        #endregion PreviewLayersFilterGroup
    }
}
