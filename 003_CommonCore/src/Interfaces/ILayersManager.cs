/*
 * Declares how a document's layers, their filters and effects, masks (layouts), previews,
 * clone-and-stamp sessions and transforms are changed and rendered. Almost every member takes the
 * IImageDocument it acts on, so one manager can serve any open document, and layers, layouts and
 * filters are addressed by uint IDs. Several changes come in two forms: a Preview form that
 * returns nothing and a committing or restoring form, as with the blend mode members. Members
 * ending in WaitRenderAsync complete with an array of IRenderResult rather than only starting
 * work. The manager extends IDisposable, so whoever holds it must dispose it.
 */
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using PixelRGBFloat = Common.ImageProcessing.Primitives.PixelRGBFloat;

namespace Common.Core.Interfaces
{
	public interface ILayersManager : ICommonLayersManager, IDisposable
	{
		/// <summary>
		/// Synchronous form returns nothing; ForceRenderCurrentStateWaitRenderAsync at the end of
		/// the interface is the form that yields the render results.
		/// </summary>
		void ForceRenderCurrentState(IImageDocument document, CancellationToken cancellationToken);

		Task CopyProcessorFromZoomAsync(IImageDocument document);

		void AddFilter(IImageDocument document, string filterName);

		bool CheckFilterExist(IImageDocument document, Common.Infrastructure.Enums.Filters filterType);

		ILayer GetLayer(IImageDocument document, uint id);

		/// <summary>
		/// Takes the same ProcessingOperation type that IProcessing queues, and returns nothing;
		/// LayerOperationsWaitRenderAsync takes the same sequence and yields render results.
		/// </summary>
		void BatchLayerOperationRequested(IImageDocument document, IEnumerable<Core.Operations.ProcessingOperation> operations);

		void ChangeLayerEnabled(IImageDocument document, uint layerID);

		/// <summary>
		/// Returns the new layer, while AddCopyLayerAfterCurrent returns nothing, so a caller that
		/// needs the copy must look it up.
		/// </summary>
		ILayer AddAdjustmentLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken);

		/// <summary>
		/// The caller supplies the image together with the layer name and the file name.
		/// </summary>
		ILayer AddImageLayerAfterCurrent(IImageDocument document, IMiplImage image, string layerName, string fileName, CancellationToken cancellationToken);

		void AddCopyLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken);

		void SetCurrentLayout(IImageDocument document, uint layoutID);

		void SetCurrentModeLayout(IImageDocument document);

		List<ILayer> CloneLayers(IImageDocument document);

		void SetLayerOriginalTextureModyfied(IImageDocument document, uint layerID);

		/// <summary>
		/// The dodge-burn members work with IFilterDTO and a parent ILayer; GetFiltersDodgeBurn
		/// returns a list, so a layer can hold more than one dodge-burn filter.
		/// </summary>
		void PrepareFilterDodgeBurn(IImageDocument document, uint layerID, uint filterDodgeBurnID);

		IFilterDTO GetFilterDodgeBurn(IFilterDTO filterDodgeBurn);

		List<IFilterDTO> GetFiltersDodgeBurn(ILayer parentLayer);

		IFilterDTO GetLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		/// <summary>
		/// Unlike GetLensCorrectionFilter, this form creates the filter when there is none;
		/// IsCanContainLensCorrectionFilter tells whether the layer may hold one.
		/// </summary>
		IFilterDTO GetOrCreateLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		IFiltersGroupDTO CloneFiltersGroupForNewPreset(IImageDocument document, uint layerID);

		bool IsCanContainLensCorrectionFilter(IImageDocument document, uint layerID);

		Task<bool> GetLayerHasSkyAsync(IImageDocument document, uint layerID);

		/// <summary>
		/// Three mask update forms for one layout ID: a full update, an update of only the preview,
		/// and an update of the cache.
		/// </summary>
		void LayoutMaskUpdate(IImageDocument document, uint idLayout);

		void LayoutMaskUpdateOnlyPreview(IImageDocument document, uint idLayout);

		void LayoutMaskCacheUpdate(IImageDocument document, uint idLayout);

		Task<IRenderResult[]> LayerOperationsWaitRenderAsync(IImageDocument document, IEnumerable<Core.Operations.ProcessingOperation> operations, CancellationToken cancellationToken);

		Task<ILayer> LoadImageWaitRenderAsync(IImageDocument document, string pathToFile, string layerName, MiplImageData middleImage, bool isNewDocument, CancellationToken cancellationToken);

		void MoveFilter(IImageDocument document, uint filterID, uint moveOverFilterID);
		void ResetFilter(IImageDocument document, uint layerID, uint filterID, CancellationToken cancellationToken);

		void ResetAllFilters(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		/// <summary>
		/// When pixelsType is left out it takes the enum's default value.
		/// </summary>
		void PreviewSetEffectParameter(IImageDocument document, IEffectDTO effect, double value, OverlayPixelsTypeEnum pixelsType = default(OverlayPixelsTypeEnum));

		void PreviewSetEffectsParameters(IImageDocument document, IList<(IEffectDTO effect, double newValue)> effectValuePairs);

		void PreviewSetFiltersAmount(IImageDocument document, ILayer layer, double newAmount);

		void PreviewSetOpacity(IImageDocument document, uint layerID, double newOpacity);

		void PreviewSetOpacityFilter(IImageDocument document, uint layerID, uint filterID, double newOpacity);

		void RemoveFilter(IImageDocument document, uint filterID, CancellationToken cancellationToken);

		void RemoveAllFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		uint RemoveLayers(IImageDocument document, bool onlyVisible);

		void SelectFilter(IImageDocument document, uint filterID);

		void SetAllFilterDisableForExtraFilter(IImageDocument document, uint layerID);

		void SetAllFilterEnableForExtraFilter(IImageDocument document, uint layerID);

		/// <summary>
		/// Unlike PreviewSetEffectsParameters, this returns one entry per effect, pairing it with a
		/// flag named mustBeInvalidated.
		/// </summary>
		List<(IEffectDTO raw, bool mustBeInvalidated)> SetEffectsParameters(IImageDocument document, IList<(IEffectDTO effect, double newValue)> effectValuePairs);

		void SetFilterWrapped(IImageDocument document, uint layerID, uint filterID, bool isFilterWrapped);

		/// <summary>
		/// Paired with ReturnBlendModeAfterPreview, which takes the blend mode to put back once the
		/// preview ends.
		/// </summary>
		void PreviewBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode);

		void ReturnBlendModeAfterPreview(IImageDocument document, uint layerID, MiplBlendMode blendMode);

		/// <summary>
		/// The mask is a list of bytes; isUpdateMaskPreview defaults to true, so pass false to skip
		/// the preview update.
		/// </summary>
		void SetMask(IImageDocument document, ILayout layout, List<byte> mask, bool isUpdateMaskPreview = true);

		void PreviewSetOptionalData(IImageDocument document, IEffectDTO effect, object newOptionalData);

		/// <summary>
		/// The only member that takes an IDispatcher.
		/// </summary>
		void SetWorkspace(IImageDocument document, IDispatcher dispatcher, uint layerID, string workspaceId, CancellationToken cancellationToken);

		void SetShowColdPixels(IImageDocument document, bool show);

		void SetShowHotPixels(IImageDocument document, bool show);

		void SetOverlayPixelsType(IImageDocument document, OverlayPixelsTypeEnum pixelsType);

		/// <summary>
		/// StartDocumentLoad and StopDocumentLoad take no document, so they bracket a load for the
		/// manager as a whole.
		/// </summary>
		void StartDocumentLoad();

		void StopDocumentLoad();

		Task<ILayout> SetLuminosityMaskAsync(IImageDocument document, uint layoutID);

		Task<IMiplImage> GetCloneAndStampResultAsync(IImageDocument document);

		Task<IRenderResult[]> CompleteCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, IMiplImage image, string layerName, string cacheNameImageFile, CancellationToken cancellationToken);

		/// <summary>
		/// Prepare, Complete and Cancel form a clone-and-stamp session: Prepare takes the layer to
		/// operate on and yields a uint, while Complete and Cancel take a cloneAndStampLayerID and
		/// both end with render results.
		/// </summary>
		Task<uint> PrepareCloneAndStampAsync(IImageDocument document, uint operateOnLayerID, CancellationToken cancellationToken);

		Task<IRenderResult[]> CancelCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, CancellationToken cancellationToken);

		Task<MiplMaskEmptyParameters> GetMaskEmptyParametersAsync(IImageDocument document, uint layerId);

		Task<IMiplImage> GetMergeLayersResultAsync(IImageDocument document);

		Task<IMiplImage> GetStampLayersResultAsync(IImageDocument document);

		/// <summary>
		/// ignoreRotation defaults to false.
		/// </summary>
		void SetImageMappingMode(IImageDocument document, uint layerId, ImageMappingModes imageMappingMode, bool ignoreRotation = false);

		/// <summary>
		/// isUpdatePreviewsAndMasks defaults to true; UpdateLayersPreviewAfterFlipRotate and
		/// UpdateMasksPreviewAfterFlipRotate take the same FlipRotateInfo separately.
		/// </summary>
		void SetImageOrientation(IImageDocument document, FlipRotateInfo flipRotateInfo, bool isUpdatePreviewsAndMasks = true);

		Task<TransformPreparedImages> PrepareTransformAsync(IImageDocument document, uint layerId);

		Task<IRenderResult[]> SetTransformMatrixWaitRenderAsync(IImageDocument document, SetTransformMatrixParameters parameters, CancellationToken cancellationToken);

		/// <summary>
		/// Yields a nullable WPF Matrix, so callers must handle a null result.
		/// </summary>
		Task<System.Windows.Media.Matrix?> GetTransformMatrix(IImageDocument document, uint layerID, bool matrixForDoc);

		void ApplyFillImageModeToLayer(IImageDocument document, uint layerId);

		void UpdateLayersPreviewAfterFlipRotate(IImageDocument document, FlipRotateInfo info);

		void UpdateMasksPreviewAfterFlipRotate(IImageDocument document, FlipRotateInfo info);

		TemperatureTintData GetTemperatureTint(IImageDocument document, Point pixelPosition);

		/// <summary>
		/// Overload that reads the values from a float RGB pixel instead of a position in the
		/// image.
		/// </summary>
		TemperatureTintData GetTemperatureTint(IImageDocument document, PixelRGBFloat pixel);

		IEffectDTO GetDcpEffect(IFiltersGroupDTO filtersGroup, bool isRaw);

		/// <summary>
		/// BeginUpdate takes no document while EndUpdate takes one.
		/// </summary>
		void BeginUpdate();

		void EndUpdate(IImageDocument document);

		Dictionary<string, object> GetFilterExpandedData(IImageDocument document, uint layerId, Common.Infrastructure.Enums.Filters filterType);

		/// <summary>
		/// Cold and hot pixel display is handled by backup, restore, save and disable members;
		/// SaveColdHotPixels is the only one that takes no document.
		/// </summary>
		void BackupDisableColdHotPixels(IImageDocument document);

		void RestoreColdHotPixels(IImageDocument document);

		void SaveColdHotPixels();

		void DisableColdHotPixels(IImageDocument document);

		void ClearMiplCache(IImageDocument document);

		void UpdateImageOnLoadStateChanged(IImageDocument document);

		Task<IRenderResult[]> ForceRenderCurrentStateWaitRenderAsync(IImageDocument document, CancellationToken cancellationToken);
	}
}
