/*
 * Key-based navigation contract for views hosted in a ContentControl. Initialize supplies the
 * host, and Navigate switches views by string key with an optional parameter. History can be
 * walked back or cleared, either fully or except for the first page. Events report closing, data
 * updates and content initialization, and key presses reach the current view through OnKeyDown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Common.UI;
using Luminar.UI.Controls;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views;
using Luminar.UI.Views.Screens;

namespace Luminar.UI.Interfaces
{
	public interface INavigationService
	{
		event Action Closing;
		event Action DataUpdated;
		event Action ContentInitialized;
		void Initialize(ContentControl content);

		string CurrentViewKey { get; set; }

		BaseNavigationViewModel CurrentViewModel { get; }
		NavigationMode CurrentMode { get; }

		object Parameter { get; set; }

		void Navigate(string key, object parameter = null);
		void GoBack();
		bool CanGoBack();
		void ClearNavigationHistoryExceptFirstPage();
		void CloseDialog();
		void ClearNavigationHistory();
		void OnDataUpdated();
		void OnKeyDown(KeyEventArgs e);

		void UpdateSettings(HdrMergeSettingsViewModel settings);
	}
}
