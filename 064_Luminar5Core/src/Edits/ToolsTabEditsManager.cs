/*
 * Tracks the single edit the tools tab is changing, in _edit, and creates it on demand. Parameter
 * setters first call TryInitEdit to create the edit or re-sync it with the layer, then write
 * through the base class, then raise the layer's edits-changed event when a new edit was taken up.
 * In raw mode an existing raw edit of the same filter type is reused instead of a new one. Storage
 * events clear _edit on composer change or on removal of that edit, and restore it when the same
 * edit is resurrected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces.Filters;
using Common.Enums.Analytics;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Path = System.IO.Path;

namespace Luminar5.Core.Edits
{
	internal class ToolsTabEditsManager : BaseEditsManager
	{
		/// <summary>
		/// Kept here as well because the base class holds its copies privately.
		/// </summary>
		private readonly IFiltersDTOFactory   _filtersDTOFactory;
		private readonly IImageComposerStorage _composerStorage;

		/// <summary>
		/// Null means no working edit yet; the next committed change creates one.
		/// </summary>
		private IEditModel _edit;
		/// <summary>
		/// Remembers the id of the working edit when it was removed, so a resurrect of that same id
		/// can re-attach it; ResetEditData clears it.
		/// </summary>
		private string     _editIdRemoved;

		public override event Action EditCreated;

		public override bool IsFilterRaw => _edit?.IsRaw ?? false;

		public ToolsTabEditsManager(IFiltersDTOFactory    filtersDTOFactory,
		                            IImageComposerStorage composerStorage) : base(filtersDTOFactory, composerStorage)
		{
			_filtersDTOFactory                =  filtersDTOFactory;
			_composerStorage                  =  composerStorage;
			_composerStorage.ComposerChanged  += OnComposerChanged;
			_composerStorage.EditRemoved      += OnEditRemoved;
			_composerStorage.EditResurrect    += OnEditResurrect;
		}

		public override string GetEditId()
		{
			return _edit?.Id;
		}

		public override void SetCurrentEdit()
		{
			SetCurrentEdit(_edit);
		}

		/// <summary>
		/// Overwrites _edit even when no raw edit exists (always outside raw mode). It is made
		/// current only when the layer has not discarded its edits.
		/// </summary>
		public override bool TrySetRawEdit(FilterType filterType)
		{
			_edit = GetRawEdit(filterType);
			ILayerModel layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
			if (_edit != null && layer != null && !layer.IsDiscardedEdits())
				layer.SetCurrentEdit(_edit);

			return _edit != null;
		}

		public override Dictionary<string, List<IParameter>> GetModeCurrentEdit(ToolDescription toolDescription)
		{
			if (_edit != null)
				return base.GetModeCurrentEdit(toolDescription);

			return null;
		}

		public override IFilterDTO GetDtoFromCurrentEdit(FilterType filterType)
		{
			ILayerModel layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
			// A layer with discarded edits, or no working edit, gives factory defaults. With no
			// layer, GetFilterFromEdit also ends up returning an unfilled DTO.
			if (layer == null || (_edit != null && !layer.IsDiscardedEdits()))
				return GetFilterFromEdit(filterType, _edit);

			return _filtersDTOFactory.CreateFilter(filterType);
		}

		public override bool GetCurrentEditHasDefaultParameters()
		{
			if (_edit == null)
				return true;

			return base.GetCurrentEditHasDefaultParameters();
		}

		public override void SetEffectParameter(ToolDescription toolDescription, string effectName, string paramName, float value, float oldValue, bool isPreview)
		{
			bool isNewEditCreated = false;

			// Preview changes never create an edit; only a committed change does. The batch setter
			// below initialises regardless of isPreview.
			if (!isPreview)
				isNewEditCreated = TryInitEdit(toolDescription);

			base.SetEffectParameter(toolDescription, effectName, paramName, value, oldValue, isPreview);

			RaiseChangesIfNeed(isNewEditCreated);
		}

		public override void SetEffectParameters(ToolDescription        toolDescription, List<Tuple<string, string, float>> parameters,
		                                         List<Tuple<string, string, float>> oldParameters,
		                                         bool                               isPreview)
		{
			bool isNewEditCreated = TryInitEdit(toolDescription);

			base.SetEffectParameters(toolDescription, parameters, oldParameters, isPreview);

			RaiseChangesIfNeed(isNewEditCreated);
		}

		public override void SetEffectOptionalDataParameter(ToolDescription toolDescription, string effectName, string paramName, object optionalData, object oldOptionalData,
		                                                    bool isPreview)
		{
			bool isNewEditCreated = false;

			if (!isPreview)
				isNewEditCreated = TryInitEdit(toolDescription);

			base.SetEffectOptionalDataParameter(toolDescription, effectName, paramName, optionalData, oldOptionalData, isPreview);

			RaiseChangesIfNeed(isNewEditCreated);
		}

		public override bool CreateEditIfNeed(ToolDescription toolDescription)
		{
			// Reports whether no edit was tracked beforehand, so it returns true even when there
			// was no layer and nothing was created.
			bool isCreateEdit = _edit == null;

			TryInitEdit(toolDescription);

			return isCreateEdit;
		}

		public override void CleanCurrentEdit(bool isNeedClean = true)
		{
			if (isNeedClean)
				_edit = null;
		}

		public override void ResetCurrentEdit(ToolDescription toolDescription, bool isNeedClean)
		{
			// The edit is made sure to exist first so the reset has a target; the layer is always
			// told that its edits changed.
			TryInitEdit(toolDescription);

			base.ResetCurrentEdit(toolDescription, isNeedClean);

			CleanCurrentEdit(isNeedClean);

			RaiseChangesIfNeed(true);
		}

		public override bool GetCurrentEditHasMask()
		{
			// Without a tracked edit this is false, even if the layer's current edit has a mask.
			return _edit != null && base.GetCurrentEditHasMask();
		}

		public override void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
		{
			// Develop is used only for a tracked Develop edit; no edit or any other filter type
			// goes to Tools.
			AnalyticsEventCategory category = _edit != null && _edit.FilterType == FilterType.Develop ? AnalyticsEventCategory.Develop : AnalyticsEventCategory.Tools;
			Analytics.Send(analyticsEvent, category, additionalData);
		}

		public override void ResetEditData()
		{
			_editIdRemoved = string.Empty;
		}

		/// <summary>
		/// Returns false with no layer. If no edit is tracked, it creates one and raises
		/// EditCreated. Otherwise it drops inactive edits, and if the layer's current edit is no
		/// longer the tracked one, it switches to the raw edit of the same type. Outside raw mode
		/// that edit is null, so the method returns false and the next call creates a fresh edit.
		/// </summary>
		private bool TryInitEdit(ToolDescription toolDescription)
		{
			bool isNewEditCreated = false;

			if (_composerStorage.CurrentImageComposer?.CurrentLayer != null)
			{
				if (_edit == null)
				{
					_edit = _composerStorage.CurrentImageComposer?.CreateEdit(toolDescription);
					RaiseEditCreated();
					isNewEditCreated = true;
				}
				else
				{
					_composerStorage.CurrentImageComposer?.RemoveInactiveEdits();
					IEditModel currentEdit = _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEdit();
					if (currentEdit == null || currentEdit.Id != _edit.Id)
					{
						_edit = GetRawEdit(_edit.FilterType);
						SetCurrentEdit(_edit);
						isNewEditCreated = _edit != null;
					}
				}
			}

			return isNewEditCreated;
		}

		private void OnEditRemoved(string editId)
		{
			// Only the tracked edit's removal matters; other edits' removals are ignored.
			if (_edit != null && _edit.Id == editId)
			{
				CleanCurrentEdit();
				_editIdRemoved = editId;
			}
		}

		private void OnEditResurrect(string editId)
		{
			// Re-attaches only when nothing else has been tracked since the removal, adopting
			// whatever edit the layer now has as current.
			if (_edit == null && _editIdRemoved == editId)
				_edit = _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEdit();
		}

		private void RaiseChangesIfNeed(bool isNeedRaiseChanges)
		{
			if (isNeedRaiseChanges)
				_composerStorage.CurrentImageComposer?.CurrentLayer?.RaiseEditsChanged();
		}

		private void OnComposerChanged(IImageComposer obj)
		{
			CleanCurrentEdit();
		}

		private void RaiseEditCreated()
		{
			EditCreated?.Invoke();
		}

		private IEditModel GetRawEdit(FilterType filterType)
		{
			ILayerModel imageLayer = _composerStorage.CurrentImageComposer?.CurrentLayer;
			// Outside raw mode there is never a raw edit to reuse, whatever the layer holds.
			if (!IsRawMode)
				return null;

			if (imageLayer == null)
				return null;

			IEditModel[] edits = imageLayer.GetEdits();
			if (edits == null)
				return null;

			var rawEdits = edits.Where(edit => edit.FilterType == filterType && edit.IsRaw);

			if (rawEdits == null)
				return null;

			// If several raw edits share the filter type, the first in the layer's order wins.
			return rawEdits.FirstOrDefault();
		}
	}
}
