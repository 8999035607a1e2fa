/*
 * Shows the creative library web page through the tokenized base class and links it to local
 * extension and asset state. The constructor records which extensions are installed or available
 * and forwards the asset loader's finished and failed events to the current web view. On
 * navigation, the installed products list is sent to the page, and it is sent again whenever the
 * web client requests it. On leaving, the user is asked to confirm if a download is running. If
 * confirmed or idle, license data is updated and events are raised for extensions that appeared
 * meanwhile. Templates are then updated and pending downloads discarded.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Web.DataModels;

namespace Luminar.UI.ViewModels;

public class CreativeLibraryViewModel : BaseTokenizedWebViewModel
{
    private readonly IDialogCreator _dialogCreator;
    private readonly IExtensionsManager _extensionsManager;
    private readonly IExtensionsShowWebClient _webClient;
    private readonly ILicenseChecker _licenseChecker;
    private readonly IOnlineUrls _onlineUrls;
    private readonly IAssetsLoader _assetsLoader;
    /// <summary>
    /// Taken once in the constructor; Close compares them with the manager's current values to
    /// detect what became installed or available while this view model existed.
    /// </summary>
    private readonly bool _isHDRMergeInstalled;
    private readonly bool _isFocusStackingInstalled;
    private readonly bool _isUpscaleInstalled;
    private readonly bool _isPanoramaInstalled;
    private readonly bool _isBackgroundRemovalInstalled;
    private readonly bool _isGenEraseAvailable;
    private readonly bool _isGenSwapAvailable;
    private readonly bool _isGenExpandAvailable;
    private readonly bool _isPhotoRestorationAvailable;

    public Action<string> AssetDownloadFinished;
    public Action<string> AssetDownloadFailed;

    protected override string PageUrl => _onlineUrls.CreativeLibrary;
    protected override IMedusaTokenRefreshClient WebClient => _webClient;

    public CreativeLibraryViewModel(IExtensionsShowWebClient webClient, 
        ISpecialWebHelper specialWebHelper, 
        IInternetConnectionMonitor connectionMonitor, 
        IDispatcher dispatcher, 
        ILicenseChecker licenseChecker, 
        IOnlineUrls onlineUrls,
        IWebViewTokenProvider tokenProvider,
        IWebViewTokenRefresher tokenRefresher,
        IAssetsLoader assetsLoader,
        IDialogCreator dialogCreator,
        IExtensionsManager extensionsManager
    ) : base(connectionMonitor, dispatcher, specialWebHelper, tokenProvider, tokenRefresher)
    {
        _isHDRMergeInstalled = extensionsManager.IsHDRMergeInstalled;
        _isFocusStackingInstalled = extensionsManager.IsFocusStackingInstalled;
        _isUpscaleInstalled = extensionsManager.IsUpscaleInstalled;
        _isPanoramaInstalled = extensionsManager.IsPanoramaInstalled;
        _isBackgroundRemovalInstalled = extensionsManager.IsBackgroundRemovalInstalled;
        _isGenEraseAvailable = extensionsManager.IsGenEraseAvailable;
        _isGenSwapAvailable = extensionsManager.IsGenSwapAvailable;
        _isGenExpandAvailable = extensionsManager.IsGenExpandAvailable;
        _isPhotoRestorationAvailable = extensionsManager.IsPhotoRestorationAvailable;
        _dialogCreator = dialogCreator;
        _extensionsManager = extensionsManager;
        _webClient = webClient;
        _licenseChecker = licenseChecker;
        _onlineUrls = onlineUrls;
        _assetsLoader = assetsLoader;
        // WebViewModel is read when the event fires, so the id goes to whichever view exists then,
        // and nothing happens while there is none.
        _assetsLoader.AssetDownloadFinished += (id =>
        {
            if (WebViewModel is not null)
                WebViewModel.AssetDownloadFinished?.Invoke(id);
        });

        _assetsLoader.AssetDownloadFailed += (id =>
        {
            if (WebViewModel is not null)
                WebViewModel.AssetDownloadFailed?.Invoke(id);
        });
    }

    protected override WebBrowserSettingsBase CreateWebSettings() =>
        new CreativeLibraryWebSettings(_webClient);

    public override async Task OnNavigateToAsync()
    {
        // Removing before adding keeps a single subscription across repeated navigations instead
        // of adding one handler per visit.
        _webClient.InstalledProductsRequested -= OnInstalledProductsRequested;
        _webClient.InstalledProductsRequested += OnInstalledProductsRequested;

        await base.OnNavigateToAsync();
        // Sent after base initialization because the web view may have just been created; when
        // offline, WebViewModel is null and this does nothing.
        OnInstalledProductsRequested();
    }

    /// <summary>
    /// If the user declines the leave dialog, Close does not run, so no events are raised and
    /// downloads are not discarded.
    /// </summary>
    protected override Task OnBeforeDisposeAsync() => CloseWithDialog();

    private void OnInstalledProductsRequested()
    {
        WebViewModel?.SetInstalledProducts(_extensionsManager.GetInstalledProductsInfo());
    }

    private async Task CloseWithDialog()
    {
        if (_assetsLoader.IsDownloadInProgress)
        {
            // LeaveDialog returns true only for an Ok result.
            var isLeaveConfirmed = LeaveDialog();
            if (isLeaveConfirmed)
                await Close();
        }
        else
        {
            await Close();
        }
    }

    private async Task Close()
    {
        // Awaited before the checks below, so they read the extension manager's state after this
        // update.
        await _licenseChecker.UpdateUserExtensionsLicenseDataAsync();

        // Each check fires only on a false-to-true change; for example, HDR merge absent at
        // construction and installed now raises RaiseHRDMergeInstalled, while one already
        // installed at construction raises nothing.
        if (_isHDRMergeInstalled == false && _extensionsManager.IsHDRMergeInstalled)
            _extensionsManager.RaiseHRDMergeInstalled();

        if (_isFocusStackingInstalled == false && _extensionsManager.IsFocusStackingInstalled)
            _extensionsManager.RaiseFocusStackingInstalled();

        if (_isUpscaleInstalled == false && _extensionsManager.IsUpscaleInstalled)
            _extensionsManager.RaiseUpscaleInstalled();

        if (_isBackgroundRemovalInstalled == false && _extensionsManager.IsBackgroundRemovalInstalled)
            _extensionsManager.RaiseBackgroundRemovalInstalled();

        if (_isPanoramaInstalled == false && _extensionsManager.IsPanoramaInstalled)
            _extensionsManager.RaisePanoramaInstalled();

        if (_isGenEraseAvailable == false && _extensionsManager.IsGenEraseAvailable)
            _extensionsManager.RaiseGenEraseAvailabilityChanged();

        if (_isGenSwapAvailable == false && _extensionsManager.IsGenSwapAvailable)
            _extensionsManager.RaiseGenSwapAvailabilityChanged();

        if (_isGenExpandAvailable == false && _extensionsManager.IsGenExpandAvailable)
            _extensionsManager.RaiseGenExpandAvailabilityChanged();
        
        if (_isPhotoRestorationAvailable == false && _extensionsManager.IsPhotoRestorationAvailable)
            _extensionsManager.RaisePhotoRestorationAvailabilityChanged();

        // Raised on every Close, whether or not any extension changed.
        _extensionsManager.RaiseUpdateTemplates();
        // Runs last, after all notifications.
        _assetsLoader.DiscardDownloads();
    }

    private bool LeaveDialog()
    {
        // The dialog offers Ok, labelled "Leave", and Cancel.
        var confirmation = new MessageBoxInfo(TranslatorExtension.Translate("Leaving already?"),
            TranslatorExtension.Translate("If you leave now, your content will not finish downloading"),
            CustomMessageBoxButton.Cancel)
        {
            Buttons = CustomMessageBoxButton.OkCancel,
            OkButtonText = TranslatorExtension.Translate("Leave")
        };

        // Any result other than DialogResult.Ok, including closing the dialog, counts as staying.
        var isLeaveConfirmed = _dialogCreator.CustomMessageBox.ShowDialog(confirmation) == DialogResult.Ok;
        return isLeaveConfirmed;
    }
}
