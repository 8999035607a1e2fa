/*
 * Runs the print ordering flow for a set of images. It checks availability, login, image count and
 * connectivity, uploads the images through the shared printing model, stores the returned ids and
 * navigates to the order print module. IsInProgress blocks a second order while the upload runs,
 * and ImageIds holds the uploaded ids until the module is closed. Cancelling asks the user to
 * confirm and then closes the module, which clears ImageIds and navigates back. Failures show a
 * dialog whose text depends on whether the connection monitor reports a connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;

namespace Luminar.DAM.Core.Models.Export;

public class OrderPrintModel
{
    /// <summary>
    /// Orders larger than this show a limit message instead of uploading: 100 images pass, 101 do
    /// not.
    /// </summary>
    private const int MaxPhotosPerOrder = 100;

    private readonly MainContainer _mainContainer;
    private readonly IDialogCreator _dialogCreator;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IPluginHelper _pluginHelper;
    private readonly ILicenseChecker _licenseChecker;
    private readonly INavigationManager _navigationManager;
    private readonly PrintingShareModel _shareModel;

    public OrderPrintModel(
        MainContainer mainContainer,
        IDialogCreator dialogCreator,
        IApplicationInfo applicationInfo,
        IPluginHelper pluginHelper,
        ILicenseChecker licenseChecker,
        INavigationManager navigationManager,
        PrintingShareModel shareModel)
    {
        _mainContainer = mainContainer;
        _dialogCreator = dialogCreator;
        _applicationInfo = applicationInfo;
        _pluginHelper = pluginHelper;
        _licenseChecker = licenseChecker;
        _navigationManager = navigationManager;
        _shareModel = shareModel;
    }


    public bool IsInProgress { get; private set; }
    /// <summary>
    /// Filled only after an upload that returns at least one id; cleared when the order print
    /// module is closed.
    /// </summary>
    public IReadOnlyCollection<string> ImageIds { get; private set; } = [];


    /// <summary>
    /// False when the app is the Chinese version or runs in plugin mode, whatever the login state.
    /// </summary>
    public bool IsAvailable()
    {
        return !_applicationInfo.IsChineseVersion && !_pluginHelper.IsPluginMode;
    }

    public bool CanOrderPrint()
    {
        // Also false while an upload is running or when the order print module is already current,
        // so a repeated request does nothing.
        return IsAvailable() && !IsInProgress && _licenseChecker.IsLoggedIn
                             && !_navigationManager.IsCurrentModule(
                                 NavigationToViewEnum.OrderPrint);
    }

    public async Task OrderPrintAsync(IReadOnlyList<IDAMImageModel> images)
    {
        // Null or empty input and any failed precondition return silently, without a dialog.
        if (!CanOrderPrint() || images.IsNullOrEmpty())
        {
            return;
        }

        if (images.Count > MaxPhotosPerOrder)
        {
            ShowMessage(TranslatorExtension.Translate("Image limit reached"),
                string.Format(TranslatorExtension.Translate("You can print up to {0} photos at a time. Remove some photos to continue."),
                    MaxPhotosPerOrder));
            return;
        }

        // A missing connection monitor counts as offline.
        if (!IsConnected())
        {
            ShowFailureMessage();
            return;
        }
        
        IsInProgress = true;
        // Disposed in the outer finally on every path, including the early returns after the
        // upload.
        var cts = new CancellationTokenSource();
        
        try
        {
            PrintingUploadResult? uploadResult;
            try
            {
                uploadResult = await _shareModel.UploadImagesAsync(images, cts);
            }
            catch (OperationCanceledException) when (cts.IsCancellationRequested)
            {
                Log.Info("Order print was cancelled by user");
                return;
            }
            catch (Exception e)
            {
                Log.Error("Failed to upload photos for lab printing", e);
                uploadResult = null;
            }
            finally
            {
                // Reset before any dialog or navigation, so a new order can start while a message
                // is shown or the module is loading.
                IsInProgress = false;
            }

            // An upload that returns no ids counts as a failure even when no exception was thrown.
            if (uploadResult == null || uploadResult.ImageIds.Count == 0)
            {
                ShowFailureMessage();
                return;
            }

            // Partial export errors only produce a warning; the order still goes ahead with the
            // ids that were uploaded.
            if (uploadResult.HasExportErrors)
            {
                ShowMessage(TranslatorExtension.Translate("Some photos weren't added to the order"),
                    TranslatorExtension.Translate("They couldn't be exported for printing."));
            }

            // Set before navigating, so the ids are in place when the module becomes current.
            ImageIds = uploadResult.ImageIds;

            await _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.OrderPrint);
        }
        finally
        {
            cts.Dispose();
        }
    }

    public async Task CancelOrderPrintsAsync()
    {
        var info = new MessageBoxInfo(
            TranslatorExtension.Translate("Exit print ordering?"),
            TranslatorExtension.Translate("Your print settings will not be saved. You can always order prints later."),
            CustomMessageBoxButton.OK)
        {
            Buttons = CustomMessageBoxButton.OkCancel,
            OkButtonText = TranslatorExtension.Translate("Exit Ordering")
        };

        var result = _dialogCreator.CustomMessageBox.ShowDialog(info);

        // Any other dialog result leaves the module open.
        if (result == DialogResult.OK)
        {
            await CloseOrderPrintsAsync();
        }
    }

    public async Task CloseOrderPrintsAsync()
    {
        // Does nothing outside the order print module, so ImageIds survive a call made from
        // anywhere else.
        if (!_navigationManager.IsCurrentModule(NavigationToViewEnum.OrderPrint))
        {
            return;
        }

        ImageIds = [];
        await _navigationManager.NavigateToPreviousModuleAsync();
    }

    private bool IsConnected()
    {
        return _mainContainer.InternetConnectionMonitor?.IsConnected ?? false;
    }

    private void ShowFailureMessage()
    {
        // Connectivity is checked again when the message is shown, so an upload that failed
        // because the connection dropped gets the offline text.
        if (IsConnected())
        {
            ShowMessage(
                TranslatorExtension.Translate("Something went wrong.") + Environment.NewLine +
                TranslatorExtension.Translate("Please try again."), string.Empty);
        }
        else
        {
            ShowMessage(TranslatorExtension.Translate(
                "No Internet connection available. Please, connect to the Internet and try again."), string.Empty);
        }
    }

    private void ShowMessage(string caption, string text)
    {
        _dialogCreator.CustomMessageBox.ShowDialog(new MessageBoxInfo(caption, text, CustomMessageBoxButton.OK));
    }
}
