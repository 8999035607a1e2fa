/*
 * Holds the view model of the popup shown after photos are exported: it builds a translated
 * message with the photo count and offers three commands, to show the files in the file browser,
 * to copy the folder path and to close. Both closing paths raise CloseRequested for the view and
 * reset IsCopied. Analytics for each action are sent only when the popup was created in export
 * mode.
 */
using System;
using System.Windows;
using Common.Enums.Analytics;
using Common.Files.Helpers;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Prism.Commands;

namespace Luminar5.UI.ViewModels
{
	/// <summary>
	/// View model of the "Exported" popup shown after the export process of files has finished.
	/// </summary>
	public class ExportFinishedPopupViewModel : ObservableItem
	{
		private readonly string _folderPath;
		private readonly string[] _fileNames;
		/// <summary>
		/// When false, SendPostActionAnalytics sends nothing, so the popup can be reused outside
		/// export mode without reporting.
		/// </summary>
		private readonly bool _isExportMode;

		private DelegateCommand _openInFinderCommand;
		private DelegateCommand _copyPathCommand;
		private DelegateCommand _closeExportPopupCommand;

		private string _exportedText;
		private bool _isCopied;

		public string ExportedText
		{
			get { return _exportedText; }
			set { SetProperty(ref _exportedText, value); }
		}

		public bool IsCopied
		{
			get { return _isCopied; }
			set { SetProperty(ref _isCopied, value); }
		}

		public DelegateCommand OpenInFinderCommand
		{
			// Each command is created on first access and the same instance is returned after
			// that.
			get { return _openInFinderCommand ?? (_openInFinderCommand = new DelegateCommand(OpenInFinder)); }
		}

		public DelegateCommand CopyPathCommand
		{
			get { return _copyPathCommand ?? (_copyPathCommand = new DelegateCommand(CopyPathToClipboard)); }
		}

		public DelegateCommand CloseExportPopupCommand
		{
			get { return _closeExportPopupCommand ?? (_closeExportPopupCommand = new DelegateCommand(CloseExportPopupExecute)); }
		}

		/// <summary>
		/// Raised when the popup should be closed (the "x" button or "Show in Finder").
		/// </summary>
		public event EventHandler CloseRequested;

		public ExportFinishedPopupViewModel(int photosCount, string folderPath, string[] fileNames, bool isExportMode = false)
		{
			_folderPath = folderPath;
			_fileNames = fileNames;
			_isExportMode = isExportMode;

			// Only a count of exactly 1 takes the singular phrase; 0 and every larger count take
			// the plural, e.g. 3 gives "3 photos were successfully exported.".
			string photosWord = photosCount == 1
				? TranslatorExtension.Translate("photo was successfully exported.")
				: TranslatorExtension.Translate("photos were successfully exported.");

			ExportedText = $@"{photosCount} {photosWord}";
			IsCopied = false;
		}

		private void OpenInFinder()
		{
			SendPostActionAnalytics(ExportPostActionEnum.Show);

			// The popup is closed before the folder opens, so CloseRequested is raised even if
			// opening the folder throws.
			ClosePopup();
			ExplorerHelper.OpenFolderAndSelectFiles(_folderPath, _fileNames);
		}

		private void CopyPathToClipboard()
		{
			// With no folder there is nothing to copy, so no analytics are sent either.
			if (string.IsNullOrEmpty(_folderPath))
			{
				return;
			}

			SendPostActionAnalytics(ExportPostActionEnum.Copy);

			try
			{
				Clipboard.SetText(_folderPath);
				// This is reached only when SetText did not throw, so the copied state is shown
				// only after a successful copy.
				IsCopied = true;
			}
			catch (Exception)
			{
				// Ignore clipboard errors.
			}
		}

		private void CloseExportPopupExecute()
		{
			SendPostActionAnalytics(ExportPostActionEnum.Close);

			ClosePopup();
		}

		private void SendPostActionAnalytics(ExportPostActionEnum action)
		{
			if (_isExportMode)
			{
				ExportModeAnalytics.SendPostAction(action);
			}
		}

		private void ClosePopup()
		{
			CloseRequested?.Invoke(this, EventArgs.Empty);

			// Resetting here means a popup that is shown again does not start in the copied state.
			IsCopied = false;
		}
	}
}
