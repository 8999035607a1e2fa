/*
 * Loads a history step stored as a plist dictionary and edits the document's layers and filters in
 * place until they match it. `SetStep` resets the per-call state and then either reads the root
 * node from a file or takes one that is passed in. `ParseState` deserializes the step, deletes
 * layers that are not in it, and walks the history layers in order. Each layer cascades through
 * its position, filters group, filters, sub-filters, effects, values and mask. Elements whose
 * `State` already matches are skipped. When the walk is done, crop, orientation, active layer,
 * canvas sizes and the IDs whose masks changed are packed into `Result`. Most cancellation checks
 * return or break quietly, but those in `ParseState` throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.DTO;
using Common.Core.Exceptions;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.HistoryStep;
using Common.Infrastructure.Enums;
using PListNet.Nodes;

namespace Common.Core.Models.History
{
	public class SetHistoryStepModel
	{
		private readonly ICommonLayersManager _layersManager;

		private LayerParserModel _layerParserModel;
		private FiltersGroupParserModel _filtersGroupParserModel;
		/// <summary>
		/// Collects both layer IDs and filter IDs whose masks were replaced; it becomes
		/// `Result.UpdateMaskPreviewLayoutList`.
		/// </summary>
		private List<uint> _updateMaskPreviewLayoutList;
		private ParsedDocumentState _parsedDocumentState;

		public SetHistoryStepResult Result { get; private set; }

		public SetHistoryStepModel(ICommonLayersManager layersManager)
		{
			_layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
		}

		public DocumentErrorsEnum SetStep<T>(T document, IDeserializeSpecific<T> deserializeSpecific, string pathToStep, CancellationToken cancellationToken,
			bool isSync = false)
			where T : IImageDocument
		{
			Init(document);
			// `isSync` only selects which plist loader reads the file; a null root node ends the
			// call with `OpenHistoryStep` before the document is changed.
			var rootNode = isSync
				? PListHelper.GetRootNodeFromFileSync(pathToStep)
				: PListHelper.GetRootNodeFromFile(pathToStep);

			if (rootNode == null)
			{
				return DocumentErrorsEnum.OpenHistoryStep;
			}

			return ParseState(document, deserializeSpecific, rootNode, cancellationToken);
		}

		public DocumentErrorsEnum SetStep<T>(T document, IDeserializeSpecific<T> deserializeSpecific, DictionaryNode rootNode,
			CancellationToken cancellationToken)
			where T : IImageDocument
		{
			Init(document);
			return ParseState(document, deserializeSpecific, rootNode, cancellationToken);
		}

		private void Init<T>(T document) 
			where T : IImageDocument
		{
			_filtersGroupParserModel = new FiltersGroupParserModel(_layersManager);
			_updateMaskPreviewLayoutList = new List<uint>();
			// `Result` is reset up front, so a failed load leaves an empty mask list rather than
			// the previous step's data.
			Result = new SetHistoryStepResult { UpdateMaskPreviewLayoutList = new List<uint>() };
			_ = document?.CurrentLayer;
		}

		private DocumentErrorsEnum ParseState<T>(T document, IDeserializeSpecific<T> deserializeSpecific, DictionaryNode rootNode,
			CancellationToken cancellationToken)
			where T : IImageDocument
		{
			_parsedDocumentState = HistoryLayersParser.Deserialize(rootNode);
			// The step's preferred canvas size is used unless it is empty, in which case the size
			// comes from `deserializeSpecific`.
			_layerParserModel =
				new LayerParserModel(_layersManager, _parsedDocumentState.PreferredStateCanvasSize.IsEmpty 
					? deserializeSpecific.GetCanvasSize() : _parsedDocumentState.PreferredStateCanvasSize);

			// Layers absent from the step are removed before matching, so they cannot be matched
			// to history layers.
			_layerParserModel.DeleteWasteLayers(document, _parsedDocumentState.Layers);

			cancellationToken.ThrowIfCancellationRequested();
			CheckLayersState(document, deserializeSpecific, _parsedDocumentState.Layers, cancellationToken);

			cancellationToken.ThrowIfCancellationRequested();
			// Runs after layer reconciliation so that `GetActiveLayer` resolves the saved position
			// against the final layer list.
			SetResult(document, _parsedDocumentState.CropAdjustment, _parsedDocumentState.ImageOrientation);
			return DocumentErrorsEnum.None;
		}

		private void SetResult<T>(T document, ICropAdjustment cropAdjustment, MiplWrapper.ImageOrientationEnum imageOrientation)
			where T : IImageDocument
		{
			var currentLayerPos = _parsedDocumentState.CurrentLayerPos;
			Result = new SetHistoryStepResult
			{
				CropAdjustment = cropAdjustment,
				ImageOrientation = imageOrientation,
				UpdateMaskPreviewLayoutList = _updateMaskPreviewLayoutList,
				CurrentLayer = _layerParserModel.GetActiveLayer(document, currentLayerPos),
				CurrentLayerPos = currentLayerPos,
				PreferredCanvasSize = _parsedDocumentState.PreferredStateCanvasSize,
				PreferredCropImageSize = _parsedDocumentState.PreferredCropImageSize,
			};
		}

		private void CheckLayersState<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
			List<HistoryLayerInfo> historyLayers, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			// Each layer found or added is anchored after the previous one; 0 is passed for the
			// first history layer.
			uint previousLayerID = 0;
			var offsetCount = 1;
			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			// Unmatched history layers at positions below `offsetCount` reuse the document layer
			// at the same index instead of being added. Example: with a hidden first document
			// layer, positions 0 and 1 reuse `Layers[0]` and `Layers[1]`, and an unmatched
			// position 2 is added.
			if (document.Layers.Any() && document.Layers.First().IsHidden)
			{
				offsetCount = 2;
			}

			for (var i = 0; i < historyLayers.Count; i++)
			{
				// A `LoadImageException` skips only this history layer. `previousLayerID` is not
				// advanced, and the loop goes on.
				try
				{
					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}

					var historyLayer = historyLayers[i];
					// A layer matches if its current `State` equals the saved one or it carries
					// the saved history ID.
					var currentLayer = document.Layers.FirstOrDefault(l => l.State == historyLayer.State ||
					                                                       l.HistoryId == historyLayer.ID);
					if (currentLayer == null)
					{
						if (cancellationToken.IsCancellationRequested)
						{
							break;
						}

						if (i < offsetCount)
						{
							currentLayer = document.Layers.ElementAt(i);
						}
						else
						{
							_layerParserModel.AddLayer(document, deserializeSpecific, historyLayer, previousLayerID, cancellationToken);
							// The added layer is found again by its history ID.
							currentLayer = document.Layers.FirstOrDefault(y => y.HistoryId == historyLayer.ID);
							if (currentLayer == null)
							{
								throw new ArgumentException(nameof(currentLayer));
							}
						}
					}

					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}

					CheckLayerState(document, deserializeSpecific, historyLayer, currentLayer, previousLayerID, i, cancellationToken);
					previousLayerID = currentLayer.ID;
				}
				catch (LoadImageException)
				{
					//just ignore
				}
			}
		}

		private void CheckLayerState<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
			HistoryLayerInfo historyLayer, ILayer currentLayer, uint previousLayerID, int layerHistoryPos, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			// An unchanged state skips everything below: position, filters, values and mask.
			if (currentLayer.State.Equals(historyLayer.State))
			{
				return;
			}

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			_layerParserModel.CheckLayerPos(document, currentLayer, layerHistoryPos);

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			var deserializeFiltersGroup = new DeserializeFiltersGroup(document.CacheManager, document.NumberGeneratorService);
			// The saved filters group is parsed against the live layer, so it can be compared with
			// `currentLayer.FiltersGroup`.
			var historyFiltersGroup = deserializeFiltersGroup.ParseFiltersGroup(historyLayer.Node, currentLayer, deserializeSpecific);

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			CheckFiltersGroupState(document, currentLayer.ID, historyFiltersGroup, currentLayer.FiltersGroup, cancellationToken);

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			// The last argument marks the bottom history position (index 0).
			_layerParserModel.SetLayerValues(document, historyLayer.Node, (Layer)currentLayer, layerHistoryPos == 0);

			// Layer masks are compared separately from layer state, and only replaced masks are
			// queued for a preview update.
			if (!currentLayer.MaskState.Equals(historyLayer.MaskGuid))
			{
				_layerParserModel.SetLayerMask(document, historyLayer.Node, currentLayer, cancellationToken);
				_updateMaskPreviewLayoutList.Add(currentLayer.ID);
			}
		}

		private void CheckFiltersGroupState<T>(T document, uint layerID, IFiltersGroupDTO historyFiltersGroup,
			IFiltersGroupDTO currentFiltersGroup, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			// The filter list is reconciled before the group's `Uuid` is checked.
			CheckFiltersListState(document, layerID, historyFiltersGroup.Filters.ToList(), currentFiltersGroup.Filters.ToList(), cancellationToken);
			CheckFiltersGroupValues(historyFiltersGroup, currentFiltersGroup);
		}

		private void CheckFiltersListState<T>(T document, uint layerID, List<IFilterDTO> historyFilters,
			List<IFilterDTO> currentFilters, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			if (historyFilters == null && currentFilters == null)
			{
				return;
			}

			// Surplus filters are deleted before the remaining ones are matched by position.
			_filtersGroupParserModel.DeleteWasteFilters(document, layerID, historyFilters, currentFilters, cancellationToken);

			if (historyFilters == null)
			{
				return;
			}

			for (var i = 0; i < historyFilters.Count; i++)
			{
				// A filter is looked up by its saved data and index. A filter that cannot be found
				// is added and then still goes through the state check.
				var currentFilter = _filtersGroupParserModel.FindFilter(historyFilters[i], i, currentFilters);
				if (currentFilter == null)
				{
					currentFilter = _filtersGroupParserModel.AddFilter(document, layerID, historyFilters[i]);
				}

				CheckFilterState(document, layerID, historyFilters[i], currentFilter, false, cancellationToken, i);
			}
		}

		private void CheckFiltersGroupValues(IFiltersGroupDTO historyFiltersGroup, IFiltersGroupDTO currentFiltersGroup)
		{
			if (historyFiltersGroup.Uuid != currentFiltersGroup.Uuid)
			{
				_filtersGroupParserModel.SetFiltersGroupUuid(currentFiltersGroup, historyFiltersGroup.Uuid);
			}
		}

		private void CheckFilterPos<T>(T document, uint layerID, IFilterDTO currentFilter, int filterHistoryPos)
			where T : IImageDocument
		{
			// `MoveFilter` is given the ID of the filter that currently sits at the saved index.
			// Example: a filter at index 3 with saved index 1 is moved relative to the filter now
			// at index 1.
			var currentFilters = document.Layers.FirstOrDefault(y => y.ID == layerID).FiltersGroup.Filters;
			var currentFilterPos = currentFilters.IndexOf(currentFilter);
			var prevFilterID = currentFilters[filterHistoryPos].ID;

			if (currentFilterPos != filterHistoryPos)
			{
				_layersManager.MoveFilter(document, layerID, currentFilter.ID, prevFilterID); ;
			}
		}

		private void CheckFilterState<T>(T document, uint layerID, IFilterDTO historyFilter, 
			IFilterDTO currentFilter,
			bool isSubFilter, CancellationToken cancellationToken, int? filterHistoryPos = null)
			where T : IImageDocument
		{
			// A matching state ends the check, so the sub-filters, effects and mask of such a
			// filter are not visited.
			if (currentFilter.State.Equals(historyFilter.State))
			{
				return;
			}

			// Only top-level filters pass an index; sub-filters are checked without any
			// reordering.
			if (filterHistoryPos != null)
			{
				CheckFilterPos(document, layerID, currentFilter, filterHistoryPos.Value);
			}

			CheckSubFilters(document, layerID, 
				historyFilter.SubFilters,
				currentFilter.SubFilters, 
				cancellationToken);

			historyFilter.Effects.ToList().ForEach(x =>
			{
				// Each saved effect is paired with the live effect that has the same `ParamName`
				// and `EffectName`, or with null if none exists.
				_filtersGroupParserModel.CheckEffectState(document, layerID, historyFilter.ID, x,
					currentFilter.Effects.FirstOrDefault(y => y.ParamName == x.ParamName && y.EffectName == x.EffectName), cancellationToken);
			});

			CheckFilterMask(document, historyFilter, currentFilter, cancellationToken);
			// The filter's state is recorded last, after values and mask, so a later step sees it
			// as in sync.
			_filtersGroupParserModel.CheckFilterValues(document, layerID, historyFilter, currentFilter);
			((FilterDTO)currentFilter).SetStateFromHistory(historyFilter.State);
		}

		private void CheckSubFilters<T>(T document, uint layerID, List<IFilterDTO> historyFilters, List<IFilterDTO> currentFilters,
			CancellationToken cancellationToken)
			where T : IImageDocument
		{
			if (currentFilters == null || historyFilters == null)
			{
				return;
			}

			// Sub-filters are paired by index up to the shorter list; surplus entries on either
			// side are neither added nor removed.
			for (var i = 0; i < Math.Min(currentFilters.Count, historyFilters.Count); i++)
			{
				CheckFilterState(document, layerID, historyFilters[i], currentFilters[i], true, cancellationToken);
			}
		}

		private void CheckFilterMask<T>(T document, IFilterDTO historyFilter, IFilterDTO currentFilter, CancellationToken cancellationToken)
			where T : IImageDocument
		{
			if (currentFilter.MaskState.Equals(historyFilter.MaskState))
			{
				return;
			}

			// The saved mask is loaded from the cache by its mask state. If neither side has a
			// mask, the filter is left unchanged.
			var mask = document.CacheManager.GetMaskFromResources(historyFilter.MaskState, cancellationToken);
			if (mask == null && currentFilter.Mask == null)
			{
				return;
			}

			_layersManager.SetMask(document, currentFilter, mask);
			// The filter ID joins the mask preview list, and its mask state is synced so that the
			// next comparison matches.
			_updateMaskPreviewLayoutList.Add(currentFilter.ID);
			((FilterDTO)currentFilter).SetMaskStateFromHistory(historyFilter.MaskState);
		}
	}
}
