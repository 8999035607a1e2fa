/*
 * Hands out the application's dialogs: file pickers built by FileDialogHelper and wrapped as
 * Dialog or OpenDialog, message-box objects, and modal WPF views, each paired with a new view
 * model. The connect-to-device and connection-lost views are kept in fields, so a second request
 * first closes the one already open. Their view models close them through a CloseRequest event
 * that is handled here. Methods that show a view block until it closes.
 */
#region Usings

using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Models;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.ViewModels.Dialogs.Export;
using Luminar.UI.Views.Dialogs;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public class DialogCreator : IDialogCreator
	{
		/// <summary>
		/// MessageBox, FileOverwriteDialog and UpdateWindowsDialog are created once for each
		/// DialogCreator instance.
		/// </summary>
		public IMessageBox MessageBox { get; } = new MessageBox();

		public IFileOverwriteDialog FileOverwriteDialog { get; } = new FileOverwriteDialog();

		public IUpdateWindowsDialog UpdateWindowsDialog { get; } = new UpdateWindowsDialog();

		/// <summary>
		/// Read from static fields, so every DialogCreator exposes the same CustomMessageBox and
		/// CustomInfoBox objects; static fields are set before any instance initializer runs.
		/// </summary>
		public ICustomMessageBox CustomMessageBox { get; } = _customMessageBox;

		public ICustomMessageBox CustomInfoBox { get; } = _customInfoBox;

		private static ICustomMessageBox _customMessageBox = new CustomMessageBox();

		private static ICustomMessageBox _customInfoBox = new CustomInfoBox();

		/// <summary>
		/// Holds the view currently shown, so a later call can close it and
		/// OnCloseConnectToDeviceDialog knows what to close.
		/// </summary>
		private ConnectToDeviceView _connectToDeviceDialog;

		private ConnectionLostView _connectionLostView;

		public IDialog CreateSaveFileDialog(string filter, string initialFileName, string initialDirectory)
		{
			return new Dialog(FileDialogHelper.CreateSaveFileDialog(filter, initialFileName, initialDirectory));
		}

		/// <summary>
		/// Same as the three-argument overload, then sets OverwritePrompt on the SaveFileDialog
		/// before wrapping it.
		/// </summary>
		public IDialog CreateSaveFileDialog(string filter, string initialFileName, string initialDirectory, bool overwritePrompt)
		{
			var dialog = FileDialogHelper.CreateSaveFileDialog(filter, initialFileName, initialDirectory);
			dialog.OverwritePrompt = overwritePrompt;
			return new Dialog(dialog);
		}

		public IDialog CreateLoadDialog(string filter)
		{
			return new Dialog(FileDialogHelper.CreateLoadDialog(filter));
		}

		public IOpenDialog CreateOpenFileDialogWithAdditionalExtensions()
		{
			return new OpenDialog(FileDialogHelper.CreateOpenFileDialogWithAdditionalExtensions());
		}

		public IDialog CreateOpenFileDialog(string fileExtension)
		{
			return new Dialog(FileDialogHelper.CreateOpenFileDialog(fileExtension));
		}

		public IOpenDialog CreateMultiFileDialog(string fileExtension)
		{
			return new OpenDialog(FileDialogHelper.CreateMultiFileDialog(fileExtension));
		}

		public IDialog CreateOpenFileDialog()
		{
			return new Dialog(FileDialogHelper.CreateOpenFileDialog());
		}

		public IOpenDialog CreateMultiOpenFileDialog(string extensionFilter)
		{
			return new OpenDialog(FileDialogHelper.CreateMultiOpenFileDialog(extensionFilter));
		}

		public IOpenDialog CreateLutFileDialog()
		{
			return new OpenDialog(FileDialogHelper.CreateLutFileDialog());
		}

		public IDialog CreateOpenFileDialog(bool isTexture)
		{
			return new OpenDialog(FileDialogHelper.CreateOpenFileDialog(isTexture));
		}

		public bool ShowConnectToDeviceDialog(IDeviceModel deviceModel, IDispatcher dispatcher, IDialogCreator dialogCreator, bool isReconnection)
		{
			// Closing the previous view first keeps at most one connect dialog open; the field is
			// cleared before it is replaced.
			if (_connectToDeviceDialog != null)
			{
				_connectToDeviceDialog.Close();
				_connectToDeviceDialog = null;
			}

			var connectToDeviceViewModel = new ConnectToDeviceViewModel(deviceModel, dispatcher, dialogCreator, isReconnection);

			_connectToDeviceDialog = new ConnectToDeviceView
			{
				DataContext = connectToDeviceViewModel
			};

			// The view model learns that the window closed from the Closed event, and asks for
			// closing through CloseRequest, which OnCloseConnectToDeviceDialog handles.
			_connectToDeviceDialog.Closed += connectToDeviceViewModel.DialogClosed;
			connectToDeviceViewModel.CloseRequest += OnCloseConnectToDeviceDialog;

			// Init runs before ShowDialog because ShowDialog blocks until the window closes.
			connectToDeviceViewModel.Init();

			_connectToDeviceDialog.ShowDialog();

			// The result is true whenever ShowDialog returns, however the dialog was closed.
			return true;
		}

		public void ShowUpdateDriversDialogs()
		{
			var updateDriversViewModel = new UpdateDriversViewModel(Common.Core.Containers.AppStorages.AppSettings.AppIconUri);

			var updateDriverView = new UpdateDriversDialogView(updateDriversViewModel);

			updateDriverView.ShowDialog();

			// Read only after the modal view has closed, so the checkbox state the user left is
			// the value saved to IsNeverCheckDrivers.
			Luminar.DAM.Core.Settings.SettingsProvider.DAMSettings.IsNeverCheckDrivers = updateDriversViewModel.IsDontShowAgain;
		}

		public void ConnectionLostDialog()
		{
			// Same close-and-replace pattern as the connect dialog, but here the view's Closed
			// event is not wired to the view model.
			if (_connectionLostView != null)
			{
				_connectionLostView.Close();
				_connectionLostView = null;
			}

			var connectionLostViewModel = new ConnectionLostViewModel();

			_connectionLostView = new ConnectionLostView()
			{
				DataContext = connectionLostViewModel
			};

			connectionLostViewModel.CloseRequest += OnCloseConnectionLostDialog;

			_connectionLostView.ShowDialog();
		}

		public bool ShowStopCloudImportDialog(string titleActionText, string infoMessage, string actionText)
		{
			var stopCloudImportDialog = new StopCloudImportDialog(titleActionText, infoMessage, actionText);
			// Only a result equal to true counts as confirmation; any other result gives false.
			return stopCloudImportDialog.ShowDialog() == true;
		}

		public IFileOverwriteDialog CreateDuplicateAlertDialog(string fileName)
		{
			return new DuplicateAlertDialog(fileName);
		}

		private void OnCloseConnectToDeviceDialog()
		{
			// Closes whichever view the field holds when the request arrives.
			_connectToDeviceDialog.Close();
		}

		private void OnCloseConnectionLostDialog()
		{
			_connectionLostView.Close();
		}
	}
}
