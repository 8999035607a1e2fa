using System.Windows;
using MVVM=Common.MVVM;
using Models=Common.ProgressIndicator.Models;

namespace Common.ProgressIndicator.ViewModels
{
	class UIBlockerViewModel : MVVM.ObservableItem
	{
		#region fields

		Models.UIBlockerModel _model;

		/// <summary>
		/// Holds the last non-minimised state seen when blocking, so restoring never sets the
		/// window back to minimised.
		/// </summary>
		WindowState mainWindowState;

		bool _isVisible;

		#endregion

		#region properties

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				_isVisible = value;
				RaisePropertyChanged(() => IsVisible);
			}
		}

		#endregion

		#region construction

		public UIBlockerViewModel()
		{
			Init();
		}

		/// <summary>
		/// Instantiate the model, to be later used in its receiving.
		/// </summary>
		void Init()
		{
			_model = new Models.UIBlockerModel();
			_model.UIEnabledChanged += OnUIEnabledChanged;
		}

		#endregion

		#region events

		void OnUIEnabledChanged(bool uiEnabled)
		{
			// The blocker overlay is visible exactly while the interface is disabled.
			IsVisible = !uiEnabled;

			HandleWindowState(uiEnabled);
		}

		void HandleWindowState(bool uiEnabled)
		{
			// Assumes a main window exists; a null main window would throw here.
			WindowState mainWindowCurrentState = Application.Current.MainWindow.WindowState;

			if (uiEnabled)
			{
				// The window is restored only if it is minimised at unblock time; otherwise the
				// user's current state is kept.
				if (mainWindowCurrentState == WindowState.Minimized)
				{
					// restoring the former state (from what it was when we blocked the UI)
					Application.Current.MainWindow.WindowState = mainWindowState;
				}
			}
			else
			{
				// it means that we are disabling the UI - we will store the current window state to restore
				// later our window state to the state it was before we disabled the UI

				if (mainWindowCurrentState != WindowState.Minimized)
				{
					// If the window is already minimised when blocking, the earlier stored state
					// is kept, which defaults to Normal if nothing was stored.
					mainWindowState = mainWindowCurrentState;
				}
			}
		}
		#endregion
	}
}
