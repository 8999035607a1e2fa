/*
 * Performs layer operations on an IImageDocument through ILayersManager, and most committing calls
 * add a localized history step. Each such method forwards to the manager first and then builds the
 * label from the document, so the label reflects the state after the change. Preview methods
 * forward without history, so interactive changes are recorded only when the matching Set call
 * runs. Merge and stamp flatten the layers into one image, cache it in the document, and insert it
 * as a new layer. CanAddNewLayer applies a fixed cap on the layer count.
 */
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Common.Core.Services
{
    public class LayersService : ILayersService
    {
        private HistoryService _historyService;
        private ILayersManager _layersManager;

        /// <summary>
        /// Cap used by CanAddNewLayer: a document with 19 layers can add one more, and one with 20
        /// cannot.
        /// </summary>
        private static int MaxLayersCount => 20;

        public LayersService(HistoryService historyService, ILayersManager layersManager)
        {
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
        }

        /// <summary>
        /// Goes through SetFiltersAmount for the current layer, so a history step is written,
        /// unlike the preview method below.
        /// </summary>
        public void SetCurrentFiltersAmount(IImageDocument document, double amount, CancellationToken cancellationToken)
        {
            SetFiltersAmount(document, document.CurrentLayer, amount, cancellationToken);
        }

        public void PreviewUpdateFiltersAmount(IImageDocument document, ILayer layer, double amount)
        {
            _layersManager.PreviewSetFiltersAmount(document, layer, amount);
        }

        /// <summary>
        /// Goes through SetLayerOpacity for the current layer's ID, so the change is recorded in
        /// history.
        /// </summary>
        public void SetCurrentLayerOpacity(IImageDocument document, double opacity, CancellationToken cancellationToken)
        {
            SetLayerOpacity(document, document.CurrentLayer.ID, opacity, cancellationToken);
        }

        public void PreviewUpdateOpacity(IImageDocument document, uint layerID, double opacity)
        {
            _layersManager.PreviewSetOpacity(document, layerID, opacity);
        }

        public void SetCurrentLayout(IImageDocument document, uint layoutID)
        {
            _layersManager.SetCurrentLayout(document, layoutID);
        }

        /// <summary>
        /// The label names the layer with the given ID. If no layer has that ID, FirstOrDefault
        /// returns null and the Name access throws, after the blend mode has already been changed.
        /// The blend mode's name, translated, is stored as the step's extra data.
        /// </summary>
        public void SetBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode, CancellationToken cancellationToken)
        {
            _layersManager.SetLayerBlendMode(document, layerID, blendMode);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Blend"), document.Layers.FirstOrDefault(x => x.ID == layerID).Name);
            _historyService.AddStep(historyStep, cancellationToken, TranslatorExtension.Translate(blendMode.ToString()));
        }

        public void PreviewBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            _layersManager.PreviewBlendMode(document, layerID, blendMode);
        }

        public void ReturnBlendModeAfterPreview(IImageDocument document, uint layerID, MiplBlendMode blendMode)
        {
            _layersManager.ReturnBlendModeAfterPreview(document, layerID, blendMode);
        }

        public void SetFiltersAmount(IImageDocument document, ILayer target, double amount, CancellationToken cancellationToken)
        {
            _layersManager.SetFiltersAmount(document, target, amount);
            // The label uses the current layer's name, not target's. The amount is scaled to a
            // percentage and truncated, so 0.256 becomes 25.
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Filters Amount + {1}"), document.CurrentLayer.Name, (int)(amount * 100));
            _historyService.AddStep(historyStep, cancellationToken, null);
        }

        public void SetLayerOpacity(IImageDocument document, uint layerID, double opacity, CancellationToken cancellationToken)
        {
            _layersManager.SetLayerOpacity(document, layerID, opacity);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Opacity"), document.CurrentLayer.Name);
            // The opacity is shown as a signed whole percentage, for example 0.5 gives "+50"; any
            // fraction is truncated, not rounded.
            string historyData = "+" + (int)(opacity * 100);
            _historyService.AddStep(historyStep, cancellationToken, historyData);
        }

        public void PrepareFilterDodgeBurn(IImageDocument document, uint layerID, uint filterDodgeBurnID)
        {
            _layersManager.PrepareFilterDodgeBurn(document, layerID, filterDodgeBurnID);
        }

        public void RemoveLayer(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // The layer's name is read before removal so the label can still be built afterwards.
            // An unknown ID makes Find return null, and the Name access then throws before
            // anything is removed.
            ILayer layer = document.Layers.ToList().Find(x => x.ID == layerID);
            string layerName = layer.Name;
            _layersManager.RemoveLayer(document, layer.ID);
            string historyStep = string.Format(TranslatorExtension.Translate("Layer {0}: Deleted"), layerName);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public void AddAdjustmentLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken)
        {
            _layersManager.AddAdjustmentLayerAfterCurrent(document, cancellationToken);
            // The label names whichever layer is current after the manager has added the
            // adjustment layer.
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Added Layer"), document.CurrentLayer.Name);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public ILayer AddImageLayerAfterCurrent(IImageDocument document, IMiplImage image, string layerName, string fileName, CancellationToken cancellationToken, bool writeHistory = true)
        {
            // The file is cached first, and the returned uid is what the manager stores on the new
            // layer. Passing writeHistory false adds the layer without a history step.
            string uid = document.CacheManager.AddImageFileToCache(fileName);
            ILayer resultLayer = _layersManager.AddImageLayerAfterCurrent(document, image, layerName, uid, cancellationToken);
            if (writeHistory)
            {
                string historyStep = string.Format(TranslatorExtension.Translate("{0}: Added Image Layer"), document.CurrentLayer.Name);
                _historyService.AddStep(historyStep, cancellationToken);
            }

            return resultLayer;
        }

        public void AddCopyLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken, bool writeHistory = true)
        {
            // Passing writeHistory false skips the history step; the label names the layer that is
            // current after the copy.
            _layersManager.AddCopyLayerAfterCurrent(document, cancellationToken);
            if (writeHistory)
            {
                string historyStep = string.Format(TranslatorExtension.Translate("{0}: Added Image Layer"), document.CurrentLayer.Name);
                _historyService.AddStep(historyStep, cancellationToken);
            }
        }

        public void SetCurrentLayer(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // The layer is fetched before switching so its name is available for the label. Unlike
            // the other labels, this text is not passed through the translator.
            ILayer layer = _layersManager.GetLayer(document, layerID);
            _layersManager.SetCurrentLayer(document, layerID);
            string historyStep = layer.Name + ": Activated";
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public void ChangeLayerEnabled(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // LayerEnabled is read after the toggle, so the label states the new state whenever
            // the manager updates this same layer object.
            ILayer layer = _layersManager.GetLayer(document, layerID);
            _layersManager.ChangeLayerEnabled(document, layerID);
            string historyStep = string.Format(
                layer.LayerEnabled == LayerEnabledEnum.Enabled ? TranslatorExtension.Translate("{0}: Enabled") : TranslatorExtension.Translate("{0}: Disabled"),
                layer.Name);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public void MoveLayer(IImageDocument document, uint layerID, uint moveOverLayerID, CancellationToken cancellationToken)
        {
            _layersManager.MoveLayer(document, layerID, moveOverLayerID);
            List<ILayer> layers = document.Layers.ToList();
            ILayer movedLayer = layers.Find(x => x.ID == layerID);
            // The position is the moved layer's 1-based index in the document's list after the
            // move; for example, the third entry gives "Moved to Position 3".
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Moved to Position    {1}"), movedLayer.Name, layers.IndexOf(movedLayer) + 1);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public ILayer GetCurrentLayer(IImageDocument document) => document.CurrentLayer;

        public ILayout GetCurrentLayout(IImageDocument document) => document.CurrentLayout;

        public IFilterDTO GetLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            return _layersManager.GetLensCorrectionFilter(document, layerID, cancellationToken);
        }

        public IFilterDTO GetOrCreateLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            return _layersManager.GetOrCreateLensCorrectionFilter(document, layerID, cancellationToken);
        }

        public bool IsCanContainLensCorrectionFilter(IImageDocument document, uint layerID)
        {
            return _layersManager.IsCanContainLensCorrectionFilter(document, layerID);
        }

        public void SetAllFilterDisableForExtraFilter(IImageDocument document, uint layerID)
        {
            _layersManager.SetAllFilterDisableForExtraFilter(document, layerID);
        }

        public void SetAllFilterEnableForExtraFilter(IImageDocument document, uint layerID)
        {
            _layersManager.SetAllFilterEnableForExtraFilter(document, layerID);
        }

        public IFilterDTO GetFilterDodgeBurn(IFilterDTO filterDodgeBurn)
        {
            return _layersManager.GetFilterDodgeBurn(filterDodgeBurn);
        }

        public void SetShowHotPixels(IImageDocument document, bool show)
        {
            _layersManager.SetShowHotPixels(document, show);
        }

        public void SetShowColdPixels(IImageDocument document, bool show)
        {
            _layersManager.SetShowColdPixels(document, show);
        }

        public async Task SetLuminosityMaskAsync(IImageDocument document, uint layerID, CancellationToken cancellationToken)
        {
            // Awaited so that the history step is added only after the mask has been created.
            await _layersManager.SetLuminosityMaskAsync(document, layerID);
            string historyStep = TranslatorExtension.Translate("Luminosity Mask: Created");
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public Task<uint> PrepareCloneAndStampAsync(IImageDocument document, uint operateOnLayerID, CancellationToken cancellationToken)
        {
            return _layersManager.PrepareCloneAndStampAsync(document, operateOnLayerID, cancellationToken);
        }

        public async Task CompleteCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, string layerName, CancellationToken cancellationToken)
        {
            IMiplImage resultImage = await _layersManager.GetCloneAndStampResultAsync(document);
            // When the manager has no result image, nothing is cached, no layer changes and no
            // history is written.
            if (resultImage == null)
            {
                return;
            }

            string imageUid = document.CacheManager.AddMiplImageToCache(resultImage);
            await _layersManager.CompleteCloneAndStampAsync(document, cloneAndStampLayerID, resultImage, layerName, imageUid, cancellationToken);
            string historyStep = TranslatorExtension.Translate("Clone And Stamp: Apply");
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public Task CancelCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, CancellationToken cancellationToken)
        {
            return _layersManager.CancelCloneAndStampAsync(document, cloneAndStampLayerID, cancellationToken);
        }

        public async Task MergeLayersAsync(IImageDocument document, bool onlyVisible, CancellationToken cancellationToken)
        {
            // The flattened result is cached first so its uid can be given to the new layer.
            IMiplImage resultImage = await _layersManager.GetStampLayersResultAsync(document);
            string imageUid = document.CacheManager.AddMiplImageToCache(resultImage);
            // BeginUpdate and EndUpdate bracket removal and insertion so they are applied as one
            // change; EndUpdate runs even when an exception occurs in between.
            _layersManager.BeginUpdate();
            try
            {
                // RemoveLayers returns the ID passed as the anchor for inserting the merged layer.
                // GetMergedLayerName is evaluated after the removal, so the name is checked
                // against the layers that remain.
                uint mergedLayerId = _layersManager.RemoveLayers(document, onlyVisible);
                _layersManager.AddImageLayerAfterLayer(document, new AddImageLayerParameters(resultImage, GetMergedLayerName(document), imageUid, mergedLayerId), cancellationToken);
            }
            finally
            {
                _layersManager.EndUpdate(document);
            }
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Added Merged Layer "), document.CurrentLayer.Name);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public async Task StampLayers(IImageDocument document, CancellationToken cancellationToken)
        {
            // Unlike the merge, no layers are removed: the flattened image goes in after the
            // current layer with the Stretch mapping mode.
            IMiplImage resultImage = await _layersManager.GetStampLayersResultAsync(document);
            string imageUid = document.CacheManager.AddMiplImageToCache(resultImage);
            var addParameters = new AddImageLayerParameters(resultImage, TranslatorExtension.Translate("Stamped Layer"), imageUid, document.CurrentLayer.ID, ImageMappingModes.Stretch);
            _layersManager.AddImageLayerAfterLayer(document, addParameters, cancellationToken);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Added Stamped Layer"), document.CurrentLayer.Name);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public void SetImageMappingMode(IImageDocument document, uint layerId, ImageMappingModes imageMappingMode, CancellationToken cancellationToken)
        {
            _layersManager.SetImageMappingMode(document, layerId, imageMappingMode);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Texture Scale Mode Changed to {1}"), document.CurrentLayer.Name, imageMappingMode);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public Task<TransformPreparedImages> PrepareTransformAsync(IImageDocument document, uint layerId)
        {
            return _layersManager.PrepareTransformAsync(document, layerId);
        }

        public async Task SetTransformMatrixAsync(IImageDocument document, uint layerId, Matrix matrix, CancellationToken cancellationToken)
        {
            var parameters = new SetTransformMatrixParameters { LayerID = layerId, Matrix = matrix };
            await _layersManager.SetTransformMatrixWaitRenderAsync(document, parameters, cancellationToken);
            // Each word is translated separately and then joined, giving "Free Transform: Apply"
            // when no translation applies.
            string historyStep = TranslatorExtension.Translate("Free") + " " + TranslatorExtension.Translate("Transform") + ": " + TranslatorExtension.Translate("Apply");
            _historyService.AddStep(historyStep, cancellationToken, null);
        }

        public Dictionary<string, object> GetFilterExpandedData(IImageDocument document, uint layerId, Common.Infrastructure.Enums.Filters filterType)
        {
            return _layersManager.GetFilterExpandedData(document, layerId, filterType);
        }

        /// <summary>
        /// Returns the first "Merged Layer N" name, counting up from 1, that no existing layer
        /// uses. With layers named "Merged Layer 1" and "Merged Layer 2" it returns "Merged Layer
        /// 3"; if only "Merged Layer 2" exists, it returns "Merged Layer 1". The prefix is not
        /// translated, and the comparison is exact string equality.
        /// </summary>
        private string GetMergedLayerName(IImageDocument document)
        {
            int i = 1;
            List<string> layersNames = document.Layers.Select(x => x.Name).ToList();
            string mergeText = "Merged Layer ";
            string name;
            do
            {
                name = mergeText + i;
                i++;
            }
            while (layersNames.Contains(name));

            return name;
        }

        public void SetLayerName(IImageDocument document, uint layerId, string name, CancellationToken cancellationToken)
        {
            _layersManager.SetLayerName(document, layerId, name);
            // The step text "Rename" is not translated; the new name is stored as the step's extra
            // data.
            _historyService.AddStep("Rename", cancellationToken, name);
        }

        public bool CanAddNewLayer(IImageDocument document)
        {
            // Returns false instead of throwing when the manager or the layer list is null; a null
            // document still throws.
            return _layersManager != null && document.Layers != null && document.Layers.Count < MaxLayersCount;
        }

        public void BackupDisableColdHotPixels(IImageDocument document)
        {
            // The hot and cold pixel backup, restore, save and disable calls are forwarded as they
            // are; they add no history.
            _layersManager?.BackupDisableColdHotPixels(document);
        }

        public void RestoreColdHotPixels(IImageDocument document)
        {
            _layersManager?.RestoreColdHotPixels(document);
        }

        public void SaveColdHotPixels()
        {
            _layersManager?.SaveColdHotPixels();
        }

        public void DisableColdHotPixels(IImageDocument document)
        {
            _layersManager?.DisableColdHotPixels(document);
        }
    }

}
