using Common.Core.Interfaces.Filters;
using Common.Enums.Analytics;
using Common.ImageProcessing.Base.Edits;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;

namespace Luminar5.Core.Edits
{
	/// <summary>
	/// Manager for a history entry. It is bound to one fixed edit model: it never creates or clears
	/// edits, and removes only its own.
	/// </summary>
	internal class HistoryTabEditsManager : BaseEditsManager
	{
		private readonly IEditModel               _editModel;
		private readonly IImageComposerStorage _composerStorage;

		/// <summary>
		/// Unlike the other members, this dereferences _editModel without a null check.
		/// </summary>
		public override bool IsFilterRaw => _editModel.IsRaw;

		public HistoryTabEditsManager(IFiltersDTOFactory filtersDTOFactory, IEditModel editModel, IImageComposerStorage imageComposerStorage)
		: base(filtersDTOFactory, imageComposerStorage)
		{
			_composerStorage = imageComposerStorage;
			_editModel       = editModel;
		}

		public override void SetCurrentEdit()
		{
			SetCurrentEdit(_editModel);
		}

		public override string GetEditId()
		{
			return _editModel?.Id;
		}

		public override bool IsEditLocked => _editModel?.IsLocked ?? false;

		public override void RemoveCurrentEdit()
		{
			// The bound edit is made current first, so the entry's own edit is the one removed.
			SetCurrentEdit(_editModel);
			_composerStorage.CurrentImageComposer?.RemoveCurrentEdit();
			_composerStorage.CurrentImageComposer?.DumpState();
		}

		public override IFilterDTO GetDtoFromCurrentEdit(FilterType filterType)
		{
			// The bound edit is made current first so the layer's current edit, used for pretty
			// names, matches it.
			SetCurrentEdit(_editModel);
			return GetFilterFromEdit(filterType, _editModel);
		}

		public override bool CreateEditIfNeed(ToolDescription toolDescription)
		{
			return false;
		}

		/// <summary>
		/// The bound edit is fixed, so there is nothing to clear.
		/// </summary>
		public override void CleanCurrentEdit(bool isNeedClean = true) { }

		public override void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
		{
			Analytics.Send(analyticsEvent, AnalyticsEventCategory.History, additionalData);
		}

		public override void ExpandEdit()
		{
			// Expanding a history entry finishes whatever edit the layer is currently working on.
			FinishCurrentEdit();
		}
	}
}
