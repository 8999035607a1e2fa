/*
 * Applies a saved history step to an open image document and then refreshes the UI to match. It
 * snapshots the current layer, its visible filter IDs and every layer's transform, and puts the UI
 * and layers manager into a loading state. It then hands the step file to `SetHistoryStepModel`,
 * which reconciles layers and filters, and applies the parsed orientation and crop. Afterwards it
 * leaves the loading state, forces a render and raises only the change notifications whose before
 * and after values differ. `Init` must run at the start of each `SetStep` call, because the
 * snapshot fields it fills are read by `SetDocumentToNormalState` at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Common.Core.Extensions;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.HistoryStep;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.Models.History
{
	public class SetHistoryStepDocumentModel
	{
		private readonly IUIController _uiController;
		private readonly ILayoutMaskUpdater _maskUpdater;
		private readonly IRenderManager _renderManager;
		private readonly ILayersManager _layersManager;
		private readonly IBrushService _brushService;
		/// <summary>
		/// Recreated by `Init` on every `SetStep`, so `Result` always belongs to the step being
		/// applied.
		/// </summary>
		private SetHistoryStepModel _setHistoryStepModel;
		/// <summary>
		/// Active layer ID before the step, compared afterwards to decide between switching layers
		/// and only reporting filter changes.
		/// </summary>
		private uint _currentLayerID;
		/// <summary>
		/// IDs of the visible filters on the active layer before the step; hidden filters are left
		/// out on both sides of the comparison.
		/// </summary>
		private List<uint> _filtersIds;

		/// <summary>
		/// A restored orientation goes to the brush handed in here, or to the document's own brush.
		/// </summary>
		public SetHistoryStepDocumentModel(IUIController uiController, IRenderManager renderManager,
			ILayersManager layersManager, IBrushService brushService = null)
		{
			_uiController = uiController ?? throw new ArgumentNullException(nameof(uiController));
			_renderManager = renderManager ?? throw new ArgumentNullException(nameof(renderManager));
			_layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
			// Built here rather than injected, so every instance uses the history-step mask
			// updater.
			_maskUpdater = new HistoryStepLayoutMaskUpdater();
			_brushService = brushService;
		}

		/// <summary>
		/// An error result or a cancellation closes the loading state set below before leaving.
		/// When the step file is missing, the history service's default step is used
		/// instead.
		/// </summary>
		public async Task<DocumentErrorsEnum> SetStep<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
			string pathToStep, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			cancellationToken.ThrowIfCancellationRequested();
			Init(document);
			// Snapshot of each layer's matrix and mapping mode keyed by ID, taken before the step
			// and compared at the end; `ToDictionary` throws if two layers share an ID.
			var layers = document.Layers.ToDictionary(x => x.ID,
				x => (x.TransformMatrix, x.ImageMappingMode));
			SetDocumentToLoadingState(document);

			bool orientationChanged;
			bool cropChanged;
			bool transformChanged;
			try
			{
				DocumentErrorsEnum result;
				// `File.Exists` is false for a null, empty or missing path, so any of these falls
				// back to the history service's default step.
				if (System.IO.File.Exists(pathToStep))
				{
					cancellationToken.ThrowIfCancellationRequested();
					result = _setHistoryStepModel.SetStep(document, deserializeSpecific, pathToStep, cancellationToken);
				}
				else
				{
					cancellationToken.ThrowIfCancellationRequested();
					result = _setHistoryStepModel.SetStep(document, deserializeSpecific, document.HistoryService.DefaultStep,
						cancellationToken);
				}

				if (result != DocumentErrorsEnum.None)
				{
					// The step is not half applied here: orientation, crop and notifications are
					// skipped.
					await LeaveLoadingState(document);
					return result;
				}

				cancellationToken.ThrowIfCancellationRequested();
				orientationChanged =
					SetImageOrientation(document, _setHistoryStepModel.Result.ImageOrientation);
				// This runs after `SetImageOrientation`, so the saved crop is rescaled from the
				// preferred crop image size to the image size read after the orientation step.
				cropChanged = await SetCropDescription(document,

					CropHelper.ChangeCropCanvasSize(_setHistoryStepModel.Result.CropAdjustment,
						_setHistoryStepModel.Result.PreferredCropImageSize,
						document.ImageStorage.ImageInfo.ImageSize),
					cancellationToken);


				// True if any layer present after the step is new or has a different matrix or
				// mapping mode; layers that were removed are not counted.
				transformChanged = CheckImageTransform(layers, document.Layers);
			}
			catch (OperationCanceledException)
			{
				await LeaveLoadingState(document);
				throw;
			}

			// Reached only on success; the three flags decide which notifications are raised.
			await SetDocumentToNormalState(document, orientationChanged, cropChanged, transformChanged);
			return DocumentErrorsEnum.None;
		}

		private async Task LeaveLoadingState<T>(T document)
			where T : IImageDocument
		{
			_uiController.StopHistoryStepChange();
			await _layersManager.ForceRenderCurrentStateWaitRenderAsync(document, document.CancellationToken);
		}

		private void Init<T>(T document)
			where T : IImageDocument
		{
			// A fresh model per step, so results and parser state from an earlier step are never
			// reused.
			_setHistoryStepModel = new SetHistoryStepModel(_layersManager);

			var currentLayer = document.CurrentLayer;
			_currentLayerID = currentLayer.ID;
			_filtersIds = new List<uint>(currentLayer.FiltersGroup.Filters
				.Where(f => !f.IsHidden)
				.Select(x => x.ID));
		}

		private bool CheckImageTransform(IDictionary<uint, (Matrix, ImageMappingModes)> layersMatrix, IReadOnlyCollection<ILayer> historyLayers)
		{
			// Example: the snapshot holds {1, 2}, and layer 2's matrix now differs or a layer 3
			// was added; either case returns true.
			return historyLayers.Any(x => !layersMatrix.ContainsKey(x.ID) ||
			                              !layersMatrix[x.ID].Item1.Equals(x.TransformMatrix) ||
			                              !layersMatrix[x.ID].Item2.Equals(x.ImageMappingMode));
		}

		private void SetDocumentToLoadingState<T>(T document)
			where T : IImageDocument
		{
			_uiController.StartHistoryStepChange();
			_layersManager.BeginUpdate();
		}

		public bool SetImageOrientation<T>(T document, ImageOrientationEnum imageOrientation)
			where T : IImageDocument
		{

			// Returns false without touching the renderer, brush, layers or storage when the
			// orientation already matches.
			if (document.FlipRotateImageManager.FlipRotateInfo.GetImageOrientation() == imageOrientation)
			{
				return false;
			}

			// `FlipRotateInfo` is updated first, so every consumer below receives the new
			// orientation.
			document.FlipRotateImageManager.SetFlipRotateInfo(imageOrientation);
			_renderManager.SetImageOrientation(document.FlipRotateImageManager.FlipRotateInfo);
			(_brushService ?? document.BrushService).SetImageOrientation(document.FlipRotateImageManager.FlipRotateInfo);
			_layersManager.SetImageOrientation(document, document.FlipRotateImageManager.FlipRotateInfo, false);
			document.ImageStorage.UpdateImageSize(document.FlipRotateImageManager.FlipRotateInfo);
			return true;
		}

		public async Task<bool> SetCropDescription<T>(T document, ICropAdjustment cropAdjustment, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			// Example: no crop now and none in the step gives no change. No crop now but one in
			// the step, or crops that `Equals` reports as different, trigger a new crop.
			if (document.ImageStorage.CropAdjustment == null && cropAdjustment == null)
			{
				return false;
			}

			if (document.ImageStorage.CropAdjustment == null || !document.ImageStorage.CropAdjustment.Equals(cropAdjustment))
			{
				await document.CropManager.CropImage(document, cropAdjustment, cancellationToken);
				return true;
			}

			return false;
		}

		private async Task SetDocumentToNormalState<T>(T document, bool orientationChanged, bool cropChanged, bool transformChanged)
			where T : IImageDocument
		{

			_uiController.StopHistoryStepChange();
			// The forced render happens before the current layer is changed and before mask
			// previews are updated.
			await _layersManager.ForceRenderCurrentStateWaitRenderAsync(document, document.CancellationToken);

			var currentLayer = _setHistoryStepModel.Result.CurrentLayer;
			if (currentLayer != null)
			{
				// If the step made another layer active, that layer is selected. Otherwise, only a
				// change in the active layer's visible filters is reported.
				if (currentLayer.ID != _currentLayerID)
				{
					_layersManager?.SetCurrentLayer(document, currentLayer.ID);
				}
				else
				{
					RaiseFiltersGroupChanged(currentLayer);
				}
			}

			// `UpdateMaskPreviewLayoutList` holds the layer and filter IDs whose masks were
			// replaced while the step was applied.
			_maskUpdater.UpdateMaskAndLayersPreview(document, _layersManager, document.FlipRotateImageManager,
				_setHistoryStepModel.Result.UpdateMaskPreviewLayoutList, orientationChanged);

			if (orientationChanged)
			{
				_uiController.RaiseFlipRotateChanged(document.FlipRotateImageManager.FlipRotateInfo);
			}

			// Preset previews are refreshed only if orientation, crop or any layer transform
			// actually changed.
			if (orientationChanged || cropChanged || transformChanged)
			{
				_uiController.UpdatePresetsPreview();
			}
		}

		private void RaiseFiltersGroupChanged(ILayer currentLayer)
		{
			var currentFiltersIds = currentLayer.FiltersGroup.Filters
				.Where(f => !f.IsHidden)
				.Select(x => x.ID)
				.ToList();

			var exceptFilters = _filtersIds.Except(currentFiltersIds).ToList();
			// Example: before {1,2,3} and after {1,2,4} have equal counts, but `Except` leaves
			// {3}, so the change is raised. Before {1,2} and after {1,2,3} differ in count, so the
			// change is also raised.
			if (_filtersIds.Count == currentFiltersIds.Count && !exceptFilters.Any())
			{
				return;
			}

			_uiController?.RaiseFiltersGroupChanged(currentLayer.ID, currentLayer.FiltersGroup, null);
		}
	}
}
