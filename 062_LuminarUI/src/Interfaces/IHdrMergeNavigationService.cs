/*
 * Extends the general navigation contract with events for reaching a result and for cancelling,
 * the latter split into a plain case and one during processing. Each event has a matching Raise
 * method, and a getter returns the current HDR merge settings view model.
 */
using Common.Infrastructure;
using Common.Localizer;
using Common.Login;
using Luminar.UI.Controls;
using Luminar.UI.Services;
using Luminar;
using Prism.Events;
using System;
using System.Windows.Controls;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views;
using Luminar.UI.Windows;
using Prism.Mvvm;
using Unity;
using System.Windows;
using Common.UI;
using Luminar.TopBar.ViewModels;
using Common.ImageProcessing.Primitives;
using Common.ImageProcessing;

namespace Luminar.UI.Interfaces
{
	public interface IHdrMergeNavigationService : INavigationService
	{
		event Action NavigateToResult;
		event Action Cancel;
		event Action CancelWhileProcessing;
		void RaiseNavigateToResult();

		void RaiseCancel();

		void RaiseCancelProcessing();

		/// <summary>
		/// Read counterpart to the base contract's UpdateSettings, which takes the same settings
		/// type.
		/// </summary>
		HdrMergeSettingsViewModel GetSettings();
	}
}
