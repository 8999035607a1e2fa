/*
 * Binding state for a progress view. It builds its own ProgressIndicatorModel, maps that model's
 * visibility, ProgressInfo and percent events onto properties, and sends cancel requests back
 * through the model. Each new ProgressInfo sets the mode flags, then shows either the canceling
 * text, or a rounded percentage, or a current/total count along with the info's message.
 */
using System;
using Prism.Commands;
using Common.Infrastructure.DataModels;
using MVVM=Common.MVVM;
using Models=Common.ProgressIndicator.Models;
using Localizer=Common.Localizer.Helpers;

namespace Common.ProgressIndicator.ViewModels
{
	class ProgressIndicatorViewModel : MVVM.ObservableItem
	{
		#region fields

		Models.ProgressIndicatorModel _model;

		#region UI Variables

		bool _isVisible;
		bool _isIndeterminate;
		string _message;

		string _progress;
		int _progressCurrent;
		int _progressTotal;
		bool _isProgressPercent;

		bool _isCancelPossible;

		#endregion

		DelegateCommand _cancelOperationCommand;

		#endregion

		#region properties

		#region properties for binding

		/// <summary>
		/// IsVisible and the other bool setters notify on every set, while the string and int
		/// setters notify only on change.
		/// </summary>
		public bool IsVisible
		{
			get { return _isVisible; }
			set 
			{ 
				_isVisible = value;
				RaisePropertyChanged(() => IsVisible);
			}
		}
		public bool IsIndeterminate
		{
			get { return _isIndeterminate; }
			set
			{
				_isIndeterminate = value;
				RaisePropertyChanged(() => IsIndeterminate);
			}
		}
		public string Message
		{
			get { return _message; }
			set
			{
				if (_message != value)
				{
					_message = value;
					RaisePropertyChanged(() => Message);
				}
			}
		}
		public string Progress
		{
			get { return _progress; }
			set
			{
				if (_progress != value)
				{
					_progress = value;
					RaisePropertyChanged(() => Progress);
				}
			}
		}
		public int ProgressCurrent
		{
			get { return _progressCurrent; }
			set 
			{
				if (_progressCurrent != value)
				{
					_progressCurrent = value;
					RaisePropertyChanged(() => ProgressCurrent);
				}
			} 
		}
		public int ProgressTotal
		{
			get { return _progressTotal; }
			set 
			{
				if (_progressTotal != value)
				{
					_progressTotal = value;
					RaisePropertyChanged(() => ProgressTotal);
				}
			} 
		}
		public bool IsProgressPercent
		{
			get { return _isProgressPercent; }
			set 
			{
				_isProgressPercent  = value;
				RaisePropertyChanged(() => IsProgressPercent);
			}
		}
		public bool IsCancelPossible
		{
			get { return _isCancelPossible; }
			set 
			{
				_isCancelPossible = value;
				RaisePropertyChanged(() => IsCancelPossible);
			}
		}

		#endregion

		#region Commands
		public DelegateCommand CancelOperationCommand
		{
			get
			{
				// Built once on first read; the command has no can-execute check of its own.
				return _cancelOperationCommand ?? (_cancelOperationCommand = new DelegateCommand(CancelOperationCommandExecute));
			}
		}
		#endregion

		#endregion

		#region construction

		public ProgressIndicatorViewModel()
		{
			Init();
		}

		/// <summary>
		/// Instantiate the model, to be later used in its receiving.
		/// </summary>
		void Init()
		{
			_model = new Models.ProgressIndicatorModel();
			_model.IsVisibleChanged += OnIsVisibleChanged;
			_model.ProgressChanged += OnProgressChanged;
			_model.CurrentProgressPercentChanged += OnProgressPercentChanged;
		}

		#endregion

		#region events

		#region private

		void CancelOperationCommandExecute()
		{
			// The UI switches to the canceling look at once, without waiting for any reply to the
			// request.
			SetCancelingUIState();

			_model.RequestCancelOperation();
		}

		void OnProgressChanged(ProgressInfo progressInfo)
		{
			IsIndeterminate = progressInfo.IsIndeterminate;
			IsCancelPossible = progressInfo.IsCancelPossible;
			IsProgressPercent = progressInfo.IsProgressPercent;

			// An info already canceled by the user keeps the canceling look instead of either
			// progress mode.
			if (progressInfo.GetIsCanceledByUser())
			{
				SetCancelingUIState();
			}
			else
			{
				if (IsProgressPercent)
				{
					SetProgressPercentUIState(progressInfo);
				}
				else
				{
					SetProgressTotalUIState(progressInfo);
				}
			}
		}

		void OnProgressPercentChanged(double percent)
		{
			// Runs for every percent change of the current info, whatever IsProgressPercent holds.
			UpdatePercentUI(percent);
		}

		void UpdatePercentUI(double percent)
		{
			// Math.Round rounds halves to even, so 42.5 gives 42 and 42.6 gives 43, shown as
			// "43%". Values above 100 are capped at 100, and lower values are not clamped.
			double theDoubleValue = Math.Round(percent, 0);

			ProgressCurrent = Math.Min(100, Convert.ToInt32(theDoubleValue));
			// A fixed total of 100 lets the current/total pair express the percentage.
			ProgressTotal = 100;

			Progress = ProgressCurrent + "%";
		}

		void SetCancelingUIState()
		{
			IsCancelPossible = false;
			IsIndeterminate = true;
			Message = Localizer::TranslatorExtension.Translate(nameof(Localization.LocalizeDictionary.Canceling));
		}

		void SetProgressTotalUIState(ProgressInfo progressInfo)
		{
			// Uses the counts already on this view model, not values from progressInfo: 3 and 10
			// give "3/10", and a total of 0 gives an empty text.
			Progress = ProgressTotal > 0
				? ProgressCurrent + "/" + ProgressTotal
				: string.Empty;

			Message = progressInfo.Message;
		}

		void SetProgressPercentUIState(ProgressInfo progressInfo)
		{
			UpdatePercentUI(progressInfo.ProgressPercent);

			Message = progressInfo.Message;
		}

		void OnIsVisibleChanged(bool isVisible)
		{
			IsVisible = isVisible;
		}

		#endregion

		#endregion
	}
}
