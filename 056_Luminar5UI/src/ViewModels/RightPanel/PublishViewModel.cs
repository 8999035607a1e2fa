using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Common.Enums.Analytics;
using Common.Files.Export;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Menu;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Localization.Interface;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Translation;
using Common.Localizer.Extensions;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Common.Web.Cloud.DataModels;
using Common.Web.Dialogs.Activation;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar5.UI.Models;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel;

/// <summary>
/// Builds the export and sharing menu for the current selection. The list is rebuilt rather than
/// edited, so bindings always see a fresh collection that reflects the selection count and whether
/// spaces are available.
/// </summary>
public class PublishViewModel : ObservableItem
{
    private const string ResourceBasePath = "pack://application:,,,/LuminarAI.UI;component/Resources/";
    private readonly IDispatcher _dispatcher;
    private readonly MainContainer _mainContainer;
    private readonly ICommonSettings _commonSettings;
    private readonly IDialogCreator _dialogCreator;
    private readonly IWebPagesManager _webPagesManager;
    private readonly GalleryManager _galleryManager;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IInternetConnectionMonitor _internetConnectionMonitor;
    private readonly IExtensionsManager _extensionsManager;

    /// <summary>
    /// Null until Init runs. UpdateExportMenu checks for null, so a refresh raised by a license
    /// event during construction is skipped instead of failing.
    /// </summary>
    private List<ICommonMenuItem>? _staticMenuItems;
    private BitmapImage _mailIcon;
    private BitmapImage _webPageIcon;
    private SelectableMenuItem _publishToWebPageItem;
    private ShareModesModel _shareModesModel;
    private ObservableCollection<ICommonMenuItem> _exportMenuList;
    private string _deviceName;
    private DelegateCommand _exportImageCommand;
    private DelegateCommand _exportWithPreviousCommand;
    private DelegateCommand _exportJPEG100Command;
    private DelegateCommand _exportJPEG80Command;
    private DelegateCommand _exportTIFF16Command;
    private DelegateCommand _exportTIFF8Command;
    private DelegateCommand _shareMailCommand;
    private DelegateCommand _publishToWebPageCommand;
    private DelegateCommand<ICommonMenuItem> _addToExistingWebPageCommand;
    private bool _isChineseVersion;

    public ObservableCollection<ICommonMenuItem> ExportMenuList
    {
        get => _exportMenuList;
        private set => SetProperty(ref _exportMenuList, value);
    }

    public string DeviceName
    {
        get => _deviceName;
        private set => SetProperty(ref _deviceName, value);
    }

    public bool IsChineseVersion
    {
        get => _isChineseVersion;
        set => SetProperty(ref _isChineseVersion, value);
    }

    public DelegateCommand ExportImageCommand
    {
        get
        {
            // InitCommands has already filled this field during construction, so the lazy branch
            // only runs if that order changes. The menu items and this property must hand out the
            // same instance, or the refresh calls would miss the bound command.
            return _exportImageCommand ??= new DelegateCommand(
                ExportImageExecute,
                _shareModesModel.GetExportImageCanExecute);
        }
    }

    public DelegateCommand ShareMailCommand
    {
        get
        {
            return _shareMailCommand ??= new DelegateCommand(
                _shareModesModel.ShareMail,
                _shareModesModel.GetShareMailImageCanExecute);
        }
    }

    public PublishViewModel(
        IEventAggregator eventAggregator,
        MainContainer mainContainer,
        ICommonSettings commonSettings,
        IDispatcher dispatcher,
        IDialogCreator dialogCreator,
        IApplicationInfo applicationInfo,
        IWebPagesManager webPagesManager,
        GalleryManager galleryManager,
        ILicenseChecker licenseChecker,
        IExtensionsManager extensionsManager)
    {
        _dispatcher = dispatcher;
        _mainContainer = mainContainer;
        _commonSettings = commonSettings;
        _extensionsManager = extensionsManager;
        _dialogCreator = dialogCreator;
        _webPagesManager = webPagesManager;
        _galleryManager = galleryManager;
        _licenseChecker = licenseChecker;
        // The export items' availability and the spaces entry depend on the user and edition, so
        // the menu is rebuilt as well as having its commands requeried.
        _licenseChecker.UserChanged += _ => UpdateCommandsCanExecute();
        _licenseChecker.IsLiteVersionChanged += _ => UpdateCommandsCanExecute();

        _internetConnectionMonitor = mainContainer.InternetConnectionMonitor;
        IsChineseVersion = applicationInfo.IsChineseVersion;
        Init(eventAggregator);
    }

    /// <summary>
    /// The menu is rebuilt before CanExecute is raised, so the new items, which hold the same
    /// command instances, pick up the change. The two spaces commands are not raised here; they
    /// follow the connection and a rebuilt menu.
    /// </summary>
    public void UpdateCommandsCanExecute()
    {
        UpdateExportMenu();
        _exportImageCommand?.RaiseCanExecuteChanged();
        _exportWithPreviousCommand?.RaiseCanExecuteChanged();
        _exportJPEG100Command?.RaiseCanExecuteChanged();
        _exportJPEG80Command?.RaiseCanExecuteChanged();
        _exportTIFF16Command?.RaiseCanExecuteChanged();
        _exportTIFF8Command?.RaiseCanExecuteChanged();
        _shareMailCommand?.RaiseCanExecuteChanged();
    }

    private void Init(IEventAggregator eventAggregator)
    {
        // Without a monitor the spaces commands are never requeried, and WebPageCommandCanExecute
        // treats the state as offline.
        if (_internetConnectionMonitor != null)
        {
            _internetConnectionMonitor.ConnectionStatusChanged += _ => UpdateWebPagesCommands();
        }

        // This must exist before InitCommands, because every export command takes its CanExecute
        // delegate from it.
        _shareModesModel = new ShareModesModel(eventAggregator);

        // Commands must be created before the menu items below, which copy the field values. If
        // this order is swapped, the items get null commands.
        InitCommands();
        _mailIcon = LoadResourceImage("mail.png");
        _webPageIcon = LoadResourceImage("webPage.png");

        // Kept as a single instance, so only its children are swapped on each refresh.
        _publishToWebPageItem = new SelectableMenuItem
        {
            Name = "Publish to Space".Translate(),
            ImageWidth = 17,
            ImageHeight = 17,
            Image = _webPageIcon,
            Children = GetPublishToWebSubItems()
        };

        // This is the fixed part of the menu. The selection header is placed in front and the
        // spaces entry is added at the end on each rebuild, so this list itself is never mutated.
        _staticMenuItems = new List<ICommonMenuItem>
        {
            new MenuSeparator(),
            new SelectableMenuItem
            {
                Name = "New Export...".Translate(),
                Command = _exportImageCommand,
                InputGestureText = "Shift+Ctrl+E"
            },
            new SelectableMenuItem
            {
                Name = "Export with previous".Translate(),
                Command = _exportWithPreviousCommand,
            },
            new MenuSeparator(),
            new HeaderMenuItem ( "Quick Export".Translate ()),
            new SelectableMenuItem
            {
                Name = "JPEG".Translate(),
                SecondaryText = "  100% quality".Translate(),
                Command = _exportJPEG100Command,
            },
            new SelectableMenuItem
            {
                Name = "JPEG".Translate(),
                SecondaryText = " • 80% quality".Translate(),
                Command = _exportJPEG80Command,
            },
            new SelectableMenuItem
            {
                Name = "TIFF".Translate(),
                SecondaryText = " • 16 bits".Translate(),
                Command = _exportTIFF16Command,
            },
            new SelectableMenuItem
            {
                Name = "TIFF".Translate(),
                SecondaryText = " • 8 bits".Translate(),
                Command = _exportTIFF8Command,
            },
            new MenuSeparator(),
            new SelectableMenuItem
            {
                Name = "Email".Translate(),
                Command = _shareMailCommand,
                ImageWidth = 20,
                ImageHeight = 20,
                Image = _mailIcon
            }
        };

        UpdateExportMenu();
    }

    private void InitCommands()
    {
        _exportImageCommand = new DelegateCommand(
            ExportImageExecute,
            _shareModesModel.GetExportImageCanExecute);

        _exportWithPreviousCommand = new DelegateCommand(
            ExportWithPreviousParametersExecute,
            ExportWithPreviousParametersCanExecute);

        _exportJPEG100Command = new DelegateCommand(
            () => QuickExportExecute(ExportParametersType.JPEG100),
            _shareModesModel.GetExportImageCanExecute);

        _exportJPEG80Command = new DelegateCommand(
            () => QuickExportExecute(ExportParametersType.JPEG80),
            _shareModesModel.GetExportImageCanExecute);
        _exportTIFF16Command = new DelegateCommand(
            () => QuickExportExecute(ExportParametersType.TIFF16),
            _shareModesModel.GetExportImageCanExecute);

        _exportTIFF8Command = new DelegateCommand(
            () => QuickExportExecute(ExportParametersType.TIFF8),
            _shareModesModel.GetExportImageCanExecute);

        _shareMailCommand = new DelegateCommand(
            _shareModesModel.ShareMail,
            _shareModesModel.GetShareMailImageCanExecute);

        _publishToWebPageCommand = new DelegateCommand(OnPublishToWebPage, WebPageCommandCanExecute);
        _addToExistingWebPageCommand = new DelegateCommand<ICommonMenuItem>(OnPublishToExistingWebPage, _ => WebPageCommandCanExecute());
    }

    private void QuickExportExecute(ExportParametersType exportParametersType)
    {
        Analytics.Send(AnalyticsEventsEnum.ProcessTabQuickExportExecute);
        switch (exportParametersType)
        {
            case ExportParametersType.JPEG100:
                _shareModesModel.ExportJPEG100Image();
                break;
            case ExportParametersType.JPEG80:
                _shareModesModel.ExportJPEG80Image();
                break;
            case ExportParametersType.TIFF16:
                _shareModesModel.ExportTIFF16Image();
                break;
            case ExportParametersType.TIFF8:
                _shareModesModel.ExportTIFF8Image();
                break;
        }
    }

    private void ExportImageExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ProcessTabExportExecute);
        _shareModesModel.ExportImage();
    }

    private void ExportWithPreviousParametersExecute()
    {
        // None means no earlier export exists, so nothing happens. A Share export is repeated as
        // an e-mail share rather than a file save.
        switch (_commonSettings.ExportType)
        {
            case ExportType.None:
                break;
            case ExportType.Save:
                Analytics.Send(AnalyticsEventsEnum.ExportWith);
                _shareModesModel.ExportWithPreviousParameters();
                break;
            case ExportType.Share:
                Analytics.Send(AnalyticsEventsEnum.ShareExportWithPreviousParameters);
                _shareModesModel.ShareMail();
                break;
        }
    }

    private bool ExportWithPreviousParametersCanExecute()
    {
        // Disabled until some export or share has been recorded, matching the None no-op above.
        return _shareModesModel.GetExportImageCanExecute() && _commonSettings.ExportType != ExportType.None;
    }

    private static BitmapImage LoadResourceImage(string imageName)
    {
        return new BitmapImage(new Uri(ResourceBasePath + imageName));
    }

    private void UpdateExportMenu()
    {
        if (_staticMenuItems != null && _publishToWebPageItem != null)
        {
            // A copy is made so the insert and add calls below leave _staticMenuItems untouched
            // between rebuilds.
            var newItems = new List<ICommonMenuItem>(_staticMenuItems);

            newItems.Insert(0, GetSelectedPhotosHeaderItem());

            // The spaces entry is shown when either the extension or the license allows it.
            if (_extensionsManager.IsWebSpacesAvailable || _licenseChecker.GetIsEcosystemAvailable())
            {
                newItems.Add(new MenuSeparator());
                newItems.Add(_publishToWebPageItem);
            }

            // Children are rebuilt every time so the album list and the "Add N Photos" count track
            // the current selection, even when the entry is hidden.
            _publishToWebPageItem.Children = GetPublishToWebSubItems();
            ExportMenuList = new ObservableCollection<ICommonMenuItem>(newItems);
        }
    }

    private ICommonMenuItem GetSelectedPhotosHeaderItem()
    {
        // No current container or selection counts as 0, which gives "0 Photos Selected". Only
        // exactly 1 uses the singular text.
        var count = _mainContainer.Current?.Storage.MultiselectedModels?.Count ?? 0;

        return new HeaderMenuItem(
            (count == 1)
                ? string.Format("{0} Photo Selected".Translate(), count)
                : string.Format("{0} Photos Selected".Translate(), count));
    }

    private ObservableCollection<ICommonMenuItem> GetPublishToWebSubItems()
    {
        var items = new ObservableCollection<ICommonMenuItem>
        {
            new SelectableMenuItem("New Space".Translate(), _publishToWebPageCommand)
        };

        // Album lookup failures are logged and swallowed. The menu then still offers "New Space"
        // alone, rather than the whole export menu failing to build.
        try
        {
            var existAlbums = _mainContainer.Current?.PortfolioManager?.Albums;
            if (existAlbums.HasItems())
            {
                var selectedCount = _mainContainer.Current?.Storage?.MultiselectedModels?.Count ?? 0;

                var header = string.Format(
                    (selectedCount == 1) ? "Add {0} Photo to:".Translate() : "Add {0} Photos to:".Translate(),
                    selectedCount);

                items.Add(new MenuSeparator());
                items.Add(new HeaderMenuItem(header));
                // The album id becomes ItemData, which OnPublishToExistingWebPage reads back as
                // the target id.
                items.AddRange(existAlbums.Select(album => new SelectableMenuItem(album.AlbumId, album.Name, _addToExistingWebPageCommand)));
            }
        }
        catch (Exception ex)
        {
            Log.Error("Error getting albums for Publish to Web Page menu", ex);
        }

        return items;
    }

    private void OnPublishToWebPage()
    {
        var uploadingModels = _galleryManager.GetFilteredMultiselectedImageModels();
        Analytics.Send(AnalyticsEventsEnum.SharingPage, AnalyticsEventCategory.Web, uploadingModels.Count);

        _webPagesManager.ShowNewWebPageInfoWindow(null, uploadingModels, "");
    }

    private void OnPublishToExistingWebPage(ICommonMenuItem menuItem)
    {
        // An item without a non-empty string id is ignored and nothing is uploaded.
        if (menuItem?.ItemData is string navId && !string.IsNullOrEmpty(navId))
        {
            var uploadingModels = _galleryManager.GetFilteredMultiselectedImageModels();
            Analytics.Send(AnalyticsEventsEnum.AddToExistingSharingPage, AnalyticsEventCategory.Web, uploadingModels.Count);
            _webPagesManager.ShowUploadingToExistingWebPageWindow(navId, uploadingModels);
        }
    }

    /// <summary>
    /// Checks run from cheapest to most specific. Tutorial images, disabled export, no connection
    /// (or no monitor) and video selections all disable publishing.
    /// </summary>
    private bool WebPageCommandCanExecute()
    {
        if (_mainContainer.Current?.Storage?.SelectedModel?.IsImageTutorial ?? false)
        {
            return false;
        }

        if (!_shareModesModel.GetExportImageCanExecute())
        {
            return false;
        }

        var isInternetConnected = _internetConnectionMonitor?.IsConnected ?? false;

        if (!isInternetConnected)
        {
            return false;
        }

        // CurrentSelectedModel is not null-checked here, unlike the Storage path above.
        return !_galleryManager.CurrentSelectedModel.IsVideo;
    }

    private void UpdateWebPagesCommands()
    {
        // The connection event may arrive off the UI thread, so CanExecute is raised through the
        // dispatcher.
        _dispatcher.Invoke(() =>
        {
            _publishToWebPageCommand?.RaiseCanExecuteChanged();
            _addToExistingWebPageCommand?.RaiseCanExecuteChanged();
        });
    }
}
