/*
 * Relays progress messages from the shared event aggregator to one view model as plain events, and
 * publishes BlockUI, UnblockUI and CancelProgress in return. Show and hide run on the UI thread.
 * Visibility and blocking are switched only on the first show, after which the new ProgressInfo is
 * swapped in and its percent changes are forwarded. A cancel request goes out through the
 * aggregator and comes back here to cancel the current ProgressInfo.
 */
using System;
using Prism.Events;
using Events=Common.Infrastructure.Events.UIEvents;
using Logics=Common.Infrastructure.Logics;
using DataModels=Common.Infrastructure.DataModels;

namespace Common.ProgressIndicator.Models
{
	class ProgressIndicatorModel
	{
		#region events

		public event Action<bool> IsVisibleChanged;
		public event Action<DataModels.ProgressInfo> ProgressChanged;
		public event Action<double> CurrentProgressPercentChanged;

		#endregion

		#region fields

		readonly IEventAggregator _eventAggregator;
		DataModels.ProgressInfo _currentProgressInfo;

		// we have two visible states - on or off
		// we cannot rely on the isVisible state of the view,
		// because for example the view can be hidden by the user
		bool _progressVisible;

		#endregion

		#region construction

		public ProgressIndicatorModel()
		{
			_eventAggregator = Logics.EventContainer.EventInstance.EventAggregator;

			Init();
		}
		#endregion

		#region event handling

		public void RequestCancelOperation()
		{
			_eventAggregator.GetEvent<Events.CancelProgress>().Publish();
		}

		#endregion

		#region private

		void Init()
		{			
			// Passing false keeps only a weak reference, so the subscription lasts only while
			// something else, here the view model, holds this model.
			_eventAggregator.GetEvent<Events.ShowProgress>().Subscribe(OnShowProgress, ThreadOption.UIThread, false);
			_eventAggregator.GetEvent<Events.HideProgress>().Subscribe(OnHideProgress, ThreadOption.UIThread, false);

			// Without a thread option, Cancel runs on the publishing thread.
			_eventAggregator.GetEvent<Events.CancelProgress>().Subscribe(OnCancelProgress, false);
		}

		void OnCancelProgress()
		{
			_currentProgressInfo?.Cancel();
		}

		void OnShowProgress(DataModels.ProgressInfo progressInfo)
		{
			if (progressInfo == null)
			{
				return;
			}

			if (!_progressVisible)
			{
				_progressVisible = true;
				RaiseIsVisibleChanged(_progressVisible);

				// Blocking is decided on the first show only, so a later info asking to block
				// while already visible does not block.
				if (progressInfo.BlockUI)
				{
					RaiseBlockUnblockUI(_progressVisible);
				}
			}
			
			RaiseProgressChanged(progressInfo);
		}

		void OnHideProgress()
		{
			_progressVisible = false;
			RaiseIsVisibleChanged(_progressVisible);
			// UnblockUI goes out on every hide, even when no block was published.
			RaiseBlockUnblockUI(_progressVisible);
		}

		void RaiseIsVisibleChanged(bool isVisible)
		{
			IsVisibleChanged?.Invoke(isVisible);
		}

		void RaiseProgressChanged(DataModels.ProgressInfo progressInfo)
		{
			// Hide leaves the current info in place, so showing the same instance again raises no
			// ProgressChanged.
			if (_currentProgressInfo != progressInfo)
			{
				if (_currentProgressInfo != null)
				{
					_currentProgressInfo.ProgressPercentChanged -= OnProgressPercentChanged;
				}

				_currentProgressInfo = progressInfo;

				_currentProgressInfo.ProgressPercentChanged += OnProgressPercentChanged;

				ProgressChanged?.Invoke(_currentProgressInfo);
			}
		}

		void OnProgressPercentChanged(double percent)
		{
			CurrentProgressPercentChanged?.Invoke(percent);
		}

		void RaiseBlockUnblockUI(bool doBlock)
		{
			if (doBlock)
			{
				_eventAggregator.GetEvent<Events.BlockUI>().Publish();
			}
			else
			{
				_eventAggregator.GetEvent<Events.UnblockUI>().Publish();
			}
		}
		#endregion
	}
}
