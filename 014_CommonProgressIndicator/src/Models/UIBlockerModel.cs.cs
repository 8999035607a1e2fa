/*
 * Relays BlockUI and UnblockUI from the shared event aggregator, on the UI thread, as
 * UIEnabledChanged: false for block and true for unblock.
 */
using System;
using Prism.Events;
using Events = Common.Infrastructure.Events.UIEvents;
using Logics = Common.Infrastructure.Logics;

namespace Common.ProgressIndicator.Models
{
	class UIBlockerModel
	{
		#region events

		public event Action<bool> UIEnabledChanged;

		#endregion

		#region fields

		protected readonly IEventAggregator _eventAggregator;

		bool _uiEnabled;

		#endregion

		#region construction

		public UIBlockerModel()
		{
			_eventAggregator = Logics.EventContainer.EventInstance.EventAggregator;

			Init();
		}
		#endregion

		#region private

		void Init()
		{
			// Passing false keeps only a weak subscription, so the owning view model must hold
			// this model. Every message raises the event, even when the state does not change.
			_eventAggregator.GetEvent<Events.BlockUI>().Subscribe(OnBlockUI, ThreadOption.UIThread, false);
			_eventAggregator.GetEvent<Events.UnblockUI>().Subscribe(OnUnblockUI, ThreadOption.UIThread, false);
		}

		void OnBlockUI()
		{
			_uiEnabled = false;
			RaiseUIEnabledChanged(_uiEnabled);
		}

		void OnUnblockUI()
		{
			_uiEnabled = true;
			RaiseUIEnabledChanged(_uiEnabled);
		}

		void RaiseUIEnabledChanged(bool uiEnabled)
		{
			UIEnabledChanged?.Invoke(uiEnabled);
		}
		#endregion
	}
}
