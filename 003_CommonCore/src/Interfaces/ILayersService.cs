/*
 * Declares the layer operations offered as a service: adding, moving, removing and selecting
 * layers, changing opacity, filter amount and blend mode, clone-and-stamp, merging, stamping and
 * transforms. Compared with ILayersManager, most changing members here take a CancellationToken,
 * some add a writeHistory flag that defaults to true, and the clone-and-stamp, merge and transform
 * members complete with a plain Task instead of render results.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.Interfaces
{
	public interface ILayersService
	{
		/// <summary>
		/// Returns nothing here, whereas ILayersManager's member of the same name returns the new
		/// layer.
		/// </summary>
		void AddAdjustmentLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken);

		/// <summary>
		/// writeHistory defaults to true; pass false to add the layer without a history step.
		/// </summary>
		ILayer AddImageLayerAfterCurrent(IImageDocument document, IMiplImage image, string layerName, string fileName, CancellationToken cancellationToken, bool writeHistory = true);

		void AddCopyLayerAfterCurrent(IImageDocument document, CancellationToken cancellationToken, bool writeHistory = true);

		void ChangeLayerEnabled(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		IFilterDTO GetFilterDodgeBurn(IFilterDTO filterDodgeBurn);

		void PrepareFilterDodgeBurn(IImageDocument document, uint layerID, uint filterDodgeBurnID);

		void MoveLayer(IImageDocument document, uint layerID, uint moveOverLayerID, CancellationToken cancellationToken);

		void RemoveLayer(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		void SetCurrentLayer(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		void SetCurrentLayout(IImageDocument document, uint layoutID);

		/// <summary>
		/// Acts on the current layer; SetLayerOpacity does the same for a layer given by ID.
		/// </summary>
		void SetCurrentLayerOpacity(IImageDocument document, double opacity, CancellationToken cancellationToken);

		/// <summary>
		/// The parameter named opacity carries the filters amount to set.
		/// </summary>
		void SetCurrentFiltersAmount(IImageDocument document, double opacity, CancellationToken cancellationToken);

		void SetLayerOpacity(IImageDocument document, uint layerID, double opacity, CancellationToken cancellationToken);

		void PreviewUpdateOpacity(IImageDocument document, uint layerID, double opacity);

		void PreviewUpdateFiltersAmount(IImageDocument document, ILayer layer, double opacity);

		/// <summary>
		/// Commits the blend mode and takes a token; PreviewBlendMode and
		/// ReturnBlendModeAfterPreview take none.
		/// </summary>
		void SetBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode, CancellationToken cancellationToken);

		void PreviewBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode);

		void ReturnBlendModeAfterPreview(IImageDocument document, uint layerID, MiplBlendMode blendMode);

		ILayer GetCurrentLayer(IImageDocument document);

		ILayout GetCurrentLayout(IImageDocument document);

		IFilterDTO GetLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		IFilterDTO GetOrCreateLensCorrectionFilter(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		bool IsCanContainLensCorrectionFilter(IImageDocument document, uint layerID);

		void SetAllFilterDisableForExtraFilter(IImageDocument document, uint layerID);

		void SetAllFilterEnableForExtraFilter(IImageDocument document, uint layerID);

		void SetShowHotPixels(IImageDocument document, bool show);

		void SetShowColdPixels(IImageDocument document, bool show);

		Task SetLuminosityMaskAsync(IImageDocument document, uint layerID, CancellationToken cancellationToken);

		/// <summary>
		/// Unlike ILayersManager's form, this takes an eraseLayerID and a layer name but no image.
		/// </summary>
		Task CompleteCloneAndStampAsync(IImageDocument document, uint eraseLayerID, string layerName, CancellationToken cancellationToken);

		Task<uint> PrepareCloneAndStampAsync(IImageDocument document, uint operateOnLayerID, CancellationToken cancellationToken);

		Task CancelCloneAndStampAsync(IImageDocument document, uint cloneAndStampLayerID, CancellationToken cancellationToken);

		Task MergeLayersAsync(IImageDocument document, bool onlyVisible, CancellationToken cancellationToken);

		/// <summary>
		/// Returns a Task even though the name lacks an Async suffix, so it must be awaited.
		/// </summary>
		Task StampLayers(IImageDocument document, CancellationToken cancellationToken);

		/// <summary>
		/// Takes a token but has no ignoreRotation flag, unlike ILayersManager.SetImageMappingMode.
		/// </summary>
		void SetImageMappingMode(IImageDocument document, uint layerId, ImageMappingModes imageMappingMode, CancellationToken cancellationToken);

		Task<TransformPreparedImages> PrepareTransformAsync(IImageDocument document, uint layerId);

		/// <summary>
		/// Takes a WPF Matrix directly rather than a parameters object.
		/// </summary>
		Task SetTransformMatrixAsync(IImageDocument document, uint layerId, Matrix matrix, CancellationToken cancellationToken);

		Dictionary<string, object> GetFilterExpandedData(IImageDocument document, uint layerId, Common.Infrastructure.Enums.Filters filterType);

		void SetLayerName(IImageDocument document, uint layerId, string name, CancellationToken cancellationToken);

		/// <summary>
		/// Reports whether another layer may be added to the document.
		/// </summary>
		bool CanAddNewLayer(IImageDocument document);
		void BackupDisableColdHotPixels(IImageDocument document);
		void RestoreColdHotPixels(IImageDocument document);
		void SaveColdHotPixels();
		void DisableColdHotPixels(IImageDocument document);
	}
}
