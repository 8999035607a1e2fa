/*
 * Drives the top toolbar's cloud-import popup, its import progress and its storage-usage warning.
 * It reacts to events from the cloud download manager, the connection monitor, the catalog
 * container and the storage-size notifier. The pause, progress and finish handlers are attached
 * when a download starts and detached when it finishes, so each run adds them once. When import
 * progress finishes, the view moves to the cloud import folder on the UI thread, switches to
 * library mode if needed and selects the imported images. Storage updates recompute a warning
 * shown once usage exceeds 90% of the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Models.Nodes;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Settings;
using Common.Web.Cloud.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Settings;
using Prism.Commands;
using Prism.Events;
using System.Windows;
using System.Windows.Input;

namespace Luminar5.UI.ViewModels.TopToolBar
{
	public class CloudImportViewModel : ObservableItem
	{
		#region Private Fields

		/// <summary>
		/// Percent of StorageSizeGb that UsedGb must exceed to show the warning; a 200 GB limit
		/// gives a 180 GB threshold.
		/// </summary>
		private const double StorageWarningThresholdPercent = 90;

		private readonly MainContainer _mainContainer;

		private readonly ICloudDownloadManager _cloudDownloadManager;

		private readonly IRightPanelStateReporter _rightPanelStateReporter;

		private readonly IInternetConnectionMonitor _connectionMonitor;

		private readonly IEventAggregator _eventAggregator;

		private readonly GalleryManager _galleryManager;

		private readonly INavigationManager _navigationManager;

		private bool _isInternetConnectionAvailable;

		private bool _isImporting;

		private bool _isCloudPopupShowed;

		private bool _isCloudThresholdWarningVisible;

		private bool _isImportedInCurrentSession;

		private double _storageSizeGb;

		private double _usedGb;

		private int _progressTotal;

		private int _progressCurrent;

		private int _importedCount;

		private int _notImportedCount;

		private int _importProgress;

		private DelegateCommand _stopImportCommand;

		private DelegateCommand<string> _showLuminarMobileCommand;

		private DelegateCommand _showCloudImportFolderCommand;

		private DelegateCommand _showUpgradeStorageCommand;

		#endregion Private Fields

		#region Public Properties

		public bool IsImporting
		{
			get => _isImporting;
			set => SetProperty(ref _isImporting, value);
		}

		public bool IsCloudPopupShowed
		{
			get => _isCloudPopupShowed;
			set
			{
				// Showing the popup clears NotImportedCount and keeps IsImportedInCurrentSession
				// only if something was imported. OnImportFinished sets this before it assigns new
				// counts, so the reset acts on counts left from an earlier run.
				if (value && NotImportedCount > 0)
				{
					NotImportedCount = 0;
					IsImportedInCurrentSession = ImportedCount > 0;
				}

				SetProperty(ref _isCloudPopupShowed, value);
			}
		}

		public bool IsCloudThresholdWarningVisible
		{
			get => _isCloudThresholdWarningVisible;
			set => SetProperty(ref _isCloudThresholdWarningVisible, value);
		}

		public double StorageSizeGb
		{
			get => _storageSizeGb;
			// StorageSizeGb and UsedGb both pass OnSizeChanged to SetProperty, so a new limit or a
			// new usage value re-evaluates the warning.
			set => SetProperty(ref _storageSizeGb, value, () => OnSizeChanged());
		}

		public double UsedGb
		{
			get => _usedGb;
			set => SetProperty(ref _usedGb, value, () => OnSizeChanged());
		}

		public bool IsInternetConnectionAvailable
		{
			get => _isInternetConnectionAvailable;
			set => SetProperty(ref _isInternetConnectionAvailable, value);
		}

		public int ProgressTotal
		{
			get => _progressTotal;
			set => SetProperty(ref _progressTotal, value);
		}

		public int ProgressCurrent
		{
			get => _progressCurrent;
			set => SetProperty(ref _progressCurrent, value);
		}

		public int ImportProgress
		{
			get => _importProgress;
			set => SetProperty(ref _importProgress, value);
		}

		public int ImportedCount
		{
			get => _importedCount;
			set => SetProperty(ref _importedCount, value);
		}

		public int NotImportedCount
		{
			get => _notImportedCount;
			set => SetProperty(ref _notImportedCount, value);
		}

		public bool IsImportedInCurrentSession
		{
			get => _isImportedInCurrentSession;
			set => SetProperty(ref _isImportedInCurrentSession, value);
		}
		/// <summary>
		/// Reads the setting on every get, so ShowLuminarMobileExecute must raise the change by
		/// hand after writing it.
		/// </summary>
		public bool IsMobileToDesktopBannerShowed => SettingsProvider.DAMSettings.IsMobileToDesktopBannerShowed;

		/// <summary>
		/// Each command is created on first access and then reused.
		/// </summary>
		public ICommand ShowLuminarMobileCommand => _showLuminarMobileCommand ?? (_showLuminarMobileCommand = new DelegateCommand<string>(ShowLuminarMobileExecute));

		public ICommand StopImportCommand => _stopImportCommand ?? (_stopImportCommand = new DelegateCommand(StopImportCommandExecute));

		public ICommand ShowCloudImportFolderCommand => _showCloudImportFolderCommand ?? (_showCloudImportFolderCommand = new DelegateCommand(ShowCloudImportFolderCommandExecute));

		public ICommand ShowUpgradeStorageCommand => _showUpgradeStorageCommand ?? (_showUpgradeStorageCommand = new DelegateCommand(ShowUpgradeStorageCommandExecute));

		#endregion Public Properties

		#region Ctor

		public CloudImportViewModel(MainContainer mainContainer, IInternetConnectionMonitor connectionMonitor, ICloudDownloadManager cloudDownloadManager, IRightPanelStateReporter rightPanelStateReporter, IEventAggregator eventAggregator, GalleryManager galleryManager, INavigationManager navigationManager, ICloudSizeNotifier cloudSizeNotifier)
		{
			_mainContainer = mainContainer;

			_cloudDownloadManager = cloudDownloadManager;
			_rightPanelStateReporter = rightPanelStateReporter;
			_connectionMonitor = connectionMonitor;
			_eventAggregator = eventAggregator;
			_galleryManager = galleryManager;
			_navigationManager = navigationManager;

			// Only these three download events stay attached for the object's lifetime; the others
			// are attached per run in OnDownloadStarted.
			_cloudDownloadManager.DownloadStarted += OnDownloadStarted;
			_cloudDownloadManager.DownloadStarting += OnDownloadStarting;
			_cloudDownloadManager.ImportProgressStarted += OnImportProgressStarted;

			_connectionMonitor.ConnectionStatusChanged += OnConnectionStatusChanged;

			_mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
			_mainContainer.CatalogChanged += OnCatalogChanged;

			cloudSizeNotifier.StorageSizeUpdateReceived += OnStorageSizeUpdateReceived;

			// Hooks node changes of the catalog present now; OnCatalogChanged repeats this for
			// each new catalog.
			SubscribeContainerEvents();

			// These values stand until the first storage or progress update replaces them; no
			// usage shows no warning while the limit is still 0.
			UsedGb = 0;
			ProgressTotal = 0;
			ProgressCurrent = 0;
			// Starts from the monitor's current status; VerifyConnectionAndNotifyAsync refreshes
			// it later by asking the monitor to check.
			IsInternetConnectionAvailable = connectionMonitor.IsConnected;
		}

		#endregion Ctor

		#region Private Methods

		private void OnImportProgressStarted()
		{
			// The finish handler is attached only once progress starts and removes itself on its
			// first call, so navigation follows each finished import once.
			_cloudDownloadManager.ImportProgressFinished += OnImportProgressFinished;
		}

		private void OnImportProgressFinished()
		{
			_cloudDownloadManager.ImportProgressFinished -= OnImportProgressFinished;
			// Dispatcher.Invoke runs the navigation on the UI thread and blocks the raising thread
			// until it completes.
			Application.Current.Dispatcher.Invoke(NavigateToCloudFolder);
		}

		private void StopImportCommandExecute()
		{
			_cloudDownloadManager.StopDownload();
		}

		private void ShowCloudImportFolderCommandExecute()
		{
			NavigateToCloudFolder();
		}

		private void NavigateToCloudFolder()
		{
			var cloudImportFolder = _cloudDownloadManager.GetCloudImportFolder();
			var importedImages = _cloudDownloadManager.ImportedImages?.ToList();

			// With no import folder, or no imported images, nothing is shown and the view stays
			// where it is.
			if (cloudImportFolder == null || importedImages.IsNullOrEmpty())
			{
				return;
			}

			// The mode is checked before SetCurrentNode. The same flag goes to SetCurrentNode and
			// later decides whether to switch to MyLibrary.
			bool needNavigateToLibraryMode = !_rightPanelStateReporter.IsCurrentMode(NavigationToViewRightPanelEnum.Library);
			_mainContainer.Current.NodeManager.NodeNavigator.SetCurrentNode(cloudImportFolder, needNavigateToLibraryMode);

			HandleImportedImages(importedImages);

			if (needNavigateToLibraryMode)
			{
				// Not awaited, so the mode switch may complete after this method returns.
				NavigationManager.Instance.NavigateToViewModeAsync(ViewModesEnum.MyLibrary);
			}
		}

		private void HandleImportedImages(List<IDAMImageModel> importedImages)
		{
			if (importedImages != null && importedImages.Any())
			{
				var firstImportedImage = importedImages.First();
				// If the first imported image is already the super-selected one, the whole list
				// joins the multiselection at once.
				if (_mainContainer.Current.GalleryImagesCollection.CurrentSuperSelectedImage?.Model?.DamModel == firstImportedImage)
				{
					_galleryManager.AddImagesToMultiselectedCollection(importedImages);
				}
				else
				{
					// Otherwise a local handler removes itself on the first CurrentImageChanged
					// and then adds the images, so the multiselection waits until the selection
					// has moved.
					void OnCurrentImageChanged(IGalleryImageViewModel o)
					{
						_mainContainer.Current.GalleryImagesCollection.CurrentImageChanged -= OnCurrentImageChanged;
						_galleryManager.AddImagesToMultiselectedCollection(importedImages);
					}

					// Subscribed before SelectImage so that a change raised during that call is
					// not missed.
					_mainContainer.Current.GalleryImagesCollection.CurrentImageChanged += OnCurrentImageChanged;

					_galleryManager.SelectImage(firstImportedImage);
				}
			}
		}

		private void OnDownloadStarting()
		{
			// Checks connectivity in the background before a download begins and opens the popup
			// if offline.
			VerifyConnectionAndNotifyAsync();
		}

		private void OnDownloadStarted()
		{
			IsImporting = true;
			IsImportedInCurrentSession = true;

			_cloudDownloadManager.DownloadPauseChanged += OnDownloadPauseChanged;
			_cloudDownloadManager.DownloadFinished += OnImportFinished;
			// These handlers are removed again in OnImportFinished; without that, each new run
			// would add another copy.
			_cloudDownloadManager.DownloadProgressChanged += OnUpdateImportProgress;
		}

		private void OnDownloadPauseChanged(bool isPaused)
		{
			// Shown as importing only while not paused and while the manager still reports an
			// import in progress.
			IsImporting = !isPaused && _cloudDownloadManager.IsImporting;
		}

		private void OnUpdateImportProgress(int currentProgress, int total)
		{
			// Holds the items remaining, not those done: current 3 of total 10 gives 7, and
			// current 12 of total 10 is clamped to 0.
			ImportProgress = Math.Max(total - currentProgress, 0);
		}

		private void ShowLuminarMobileExecute(string parameter)
		{
			// Persists the banner as shown before raising the change, since the property reads
			// that setting.
			CloseBanner();
			RaisePropertyChanged(nameof(IsMobileToDesktopBannerShowed));
			_mainContainer.Current.NodeManager.NodeNavigator.SetLuminarMobileAsCurrentNode();
		}

		private void OnImportFinished()
		{
			_cloudDownloadManager.DownloadPauseChanged -= OnDownloadPauseChanged;
			_cloudDownloadManager.DownloadFinished -= OnImportFinished;
			_cloudDownloadManager.DownloadProgressChanged -= OnUpdateImportProgress;

			// Set before the counts below; see the IsCloudPopupShowed setter for the effect.
			IsCloudPopupShowed = true;
			ImportedCount = _cloudDownloadManager.ImportedCount;
			NotImportedCount = _cloudDownloadManager.NotImportedCount;
			IsImporting = false;
		}

		private void CloseBanner()
		{
			SettingsProvider.DAMSettings.IsMobileToDesktopBannerShowed = true;
		}

		private void OnConnectionStatusChanged(bool isAvailable)
		{
			IsInternetConnectionAvailable = isAvailable;

			// IsImporting is read here before the next line overwrites it. The popup opens only
			// when the connection drops during an import; any other status change closes it.
			ShowNoInternetConnectionPopup(!isAvailable && IsImporting);
			IsImporting = isAvailable && _cloudDownloadManager.IsImporting;
		}

		private void OnCatalogChangingStarted()
		{
			// Detaches from the outgoing catalog's navigator before it is replaced.
			UnsubscribeContainerEvents();
		}

		private void OnCatalogChanged()
		{
			// Unsubscribing again before subscribing keeps the handler from being attached twice
			// to the same navigator.
			UnsubscribeContainerEvents();
			SubscribeContainerEvents();
		}

		private void UnsubscribeContainerEvents()
		{
			if (_mainContainer.Current != null)
			{
				_mainContainer.Current.NodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
			}
		}

		private void SubscribeContainerEvents()
		{
			if (_mainContainer.Current != null)
			{
				_mainContainer.Current.NodeNavigator.CurrentNodeChanged += OnCurrentNodeChanged;
			}
		}

		private void OnCurrentNodeChanged(CatalogNodeModel node)
		{
			// Only moving to the Luminar Mobile node triggers a connectivity check.
			if (_mainContainer.IsCurrentNodeLuminarMobile)
			{
				VerifyConnectionAndNotifyAsync();
			}
		}

		private void ShowNoInternetConnectionPopup(bool isShow)
		{
			// One flag serves both the no-connection notice and the import-result popup, so either
			// caller can close what the other opened.
			IsCloudPopupShowed = isShow;
		}

		private async Task UpdateIsInternetConnectionAvailable()
		{
			IsInternetConnectionAvailable = await _connectionMonitor.UpdateIsInternetConnectionAvailableAsync();
		}

		private void VerifyConnectionAndNotifyAsync()
		{
			// Runs on the thread pool and is not awaited, so both property setters below run off
			// the UI thread.
			Task.Run(async () =>
			{
				await UpdateIsInternetConnectionAvailable();

				ShowNoInternetConnectionPopup(!IsInternetConnectionAvailable);
			});
		}

		private void OnStorageSizeUpdateReceived(double storageSizeLimit, double storageUsedSize)
		{
			// Each setter runs only for a changed value, so the warning is recomputed only when
			// the limit or usage really changes.
			if (_storageSizeGb != storageSizeLimit)
			{
				StorageSizeGb = storageSizeLimit;
			}
			if (_usedGb != storageUsedSize)
			{
				UsedGb = storageUsedSize;
			}
		}

		private void OnSizeChanged()
		{
			UpdateIsCloudThresholdWarningVisible();
		}

		private void UpdateIsCloudThresholdWarningVisible()
		{
			// A 500 GB limit gives 450 GB; a limit still at 0 gives 0, so any usage above zero
			// shows the warning.
			var warningThreshold = _storageSizeGb * StorageWarningThresholdPercent / 100;
			// Strictly greater: usage of exactly 90% shows no warning.
			IsCloudThresholdWarningVisible = UsedGb > warningThreshold;
		}

		private void ShowUpgradeStorageCommandExecute()
		{
			// Publishes with no payload; whichever subscriber handles ShowUpgradeStorage decides
			// what opens.
			_eventAggregator.GetEvent<ShowUpgradeStorage>().Publish();
		}

		#endregion Private Methods
	}
}
