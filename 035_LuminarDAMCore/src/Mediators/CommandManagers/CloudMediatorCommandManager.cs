/*
 * Binds the cloud commands of a shared command mediator to handlers that import, delete, upload
 * and inspect images in cloud storage. The constructor stores its services and then calls Init,
 * which gets the DAM mediator from the CommandMediatorContainer singleton and sets each command's
 * ActionExecute, so this object must exist before those commands do anything. Imports take the
 * cloud storage selection, check edit-state support, resolve duplicates against the cloud import
 * folder and pass each image to the download manager one at a time. Uploads walk a folder's
 * visible non-video images, send edit resources, state, previews and the image itself, and report
 * success and failure counts in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Events.Files;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Helpers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.Web.Cloud.DataModels;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Extensions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Views.Dialogs;
using Prism.Events;

namespace Luminar.DAM.Core.Mediators.CommandManagers;

/// <summary>
/// Its only public member is the constructor, so all of its work is reached through the mediator
/// commands bound in Init.
/// </summary>
public class CloudMediatorCommandManager
{
    private readonly MainContainer _mainContainer;
    private readonly ICloudApi _cloudApi;
    private readonly IDialogCreator _dialogCreator;
    private readonly IPreviewManager _previewManager;
    private readonly ICloudDownloadManager _cloudDownloadManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly ILostEditsManger _lostEditsManger;

    /// <summary>
    /// Not injected: each instance creates its own performance logger, used only for start and end
    /// markers around uploading and cloud info retrieval.
    /// </summary>
    private readonly IPerformanceLogger _logger;
    /// <summary>
    /// Set in Init rather than the constructor because it comes from the CommandMediatorContainer
    /// singleton, not from dependency injection.
    /// </summary>
    private IDAMCommandMediatorContainer _damMediatorContainer;

    public CloudMediatorCommandManager(MainContainer mainContainer,
        ICloudApi cloudApi,
        IDialogCreator dialogCreator,
        IPreviewManager previewManager,
        ICloudDownloadManager cloudDownloadManager,
        IEventAggregator eventAggregator,
        ILostEditsManger lostEditsManger)
    {
        _mainContainer = mainContainer;
        _cloudApi = cloudApi;
        _dialogCreator = dialogCreator;
        _previewManager = previewManager;
        _cloudDownloadManager = cloudDownloadManager;
        _eventAggregator = eventAggregator;
        _lostEditsManger = lostEditsManger;

        _logger = LoggersFactory.CreatePerformanceLogger();

        // Init runs after every injected field is assigned, so no command handler bound there can
        // see an unset service.
        Init();
    }

    private void Init()
    {
        // The mediator is looked up on a shared singleton, so the handlers set below apply to
        // every caller that runs these commands.
        _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

        _damMediatorContainer.CloudCommands.AddFolderToCloud.ActionExecute = AddFolderToCloudExecute;
        _damMediatorContainer.CloudCommands.AddFolderToCloudWithDelays.ActionExecute = AddFolderToCloudWithDelaysExecute;
        _damMediatorContainer.CloudCommands.GetAllCloudInfo.ActionExecute = GetAllCloudInfo;
        _damMediatorContainer.CloudCommands.ImportImageFromCloud.ActionExecute = ImportFromCloud;
        _damMediatorContainer.CloudCommands.ImportSelectedImagesFromCloud.ActionExecute = ImportSelectedImageFromCloud;
        _damMediatorContainer.CloudCommands.CleanCloud.ActionExecute = CleanCloud;
        _damMediatorContainer.CloudCommands.DeleteSelectedImagesFromCloud.ActionExecute = DeleteSelectedImagesFromCloud;
    }

    /// <summary>
    /// Handles a multiselection from cloud storage; the null-conditional chain treats a missing
    /// cloud container or storage like an empty selection.
    /// </summary>
    private void ImportSelectedImageFromCloud()
    {
        var selectedImages = _mainContainer.Cloud?.Storage?.MultiselectedModels;

        if (selectedImages == null || !selectedImages.Any())
        {
            return;
        }

        // Analytics gets the full selection count before the version check, so images later
        // dropped as unsupported or cancelled are still counted.
        Analytics.Send(AnalyticsEventsEnum.CloudImageImport, selectedImages.Count);

        ImportImagesFromCloudAsync(selectedImages);
    }

    /// <summary>
    /// The whole multiselection is passed on; DeleteImagesFromCloud itself ignores entries that are
    /// not cloud images.
    /// </summary>
    private void DeleteSelectedImagesFromCloud()
    {
        var selectedImages = _mainContainer.Cloud?.Storage?.MultiselectedModels;

        if (!selectedImages.HasItems())
        {
            return;
        }

        DeleteImagesFromCloud(selectedImages);
    }

    private void ImportFromCloud()
    {
        var selectedImage = _mainContainer.Cloud?.Storage?.SelectedModel;

        if (selectedImage == null)
        {
            return;
        }

        // The single selection is wrapped in a one-item list so both import commands share the
        // same import path.
        ImportImagesFromCloudAsync(selectedImage.ToSingleItemList());
    }

    /// <summary>
    /// async void, so callers cannot await it; errors for one image are caught inside the loop and
    /// the next image is still processed.
    /// </summary>
    private async void ImportImagesFromCloudAsync(IEnumerable<IDAMImageModel> selectedImages)
    {
        if (!selectedImages.HasItems())
        {
            return;
        }

        var cloudImportFolder = _cloudDownloadManager.GetCloudImportFolder();

        // The version check runs before filtering, so the user sees the update prompt and may stop
        // the whole import before any progress is shown.
        if (!CheckStatesVersion(selectedImages))
        {
            return;
        }

        // Drops null and unsupported-state images. Example: 5 selected, 2 unsupported, user picks
        // Skip Unsupported, so 3 images are imported and the progress shows 3.
        var supportedImages = selectedImages.Where(image => image != null && image.GetIsSupportedCloudState()).ToList();
        if (!supportedImages.Any())
        {
            return;
        }

        _cloudDownloadManager.ShowImportProgress(supportedImages.Count);
        // Captured once before the loop; lost images with a matching CloudId supply the file name
        // to reuse when a new copy is downloaded.
        var lostImages = cloudImportFolder?.Images?.Where(x => x.IsLost).ToList() ?? [];
        var folderPath = cloudImportFolder?.FolderPathModel?.FullPath;
        // True only when the folder path is known but missing on disk; then no duplicate prompt is
        // shown and every image is downloaded as new.
        var isFolderDoesNotExist = !string.IsNullOrEmpty(folderPath) && !Directory.Exists(folderPath);
        // Kept across iterations: once the answer carries DontAskAgain, later duplicates reuse
        // that same answer with no prompt.
        var lastDialogResult = FileOverwriteEnum.NoActionSelected;

        foreach (var image in supportedImages)
        {
            try
            {
                var isDuplicate = false;
                var duplicates = cloudImportFolder?.Images?.Where(img => img.CloudId == image.CloudId).ToList() ?? [];
                // A duplicate is an image in the import folder with the same CloudId, none of
                // whose matches is lost, while the folder exists on disk.
                if (duplicates.Any() && !duplicates.Any(x => x.IsLost) && !isFolderDoesNotExist)
                {
                    var fileName = image.GetFileName();
                    var fileExistsDialog = _dialogCreator.CreateDuplicateAlertDialog(fileName);

                    if (!lastDialogResult.HasFlag(FileOverwriteEnum.DontAskAgain))
                    {
                        // Downloads are paused while the dialog waits for the user and resumed
                        // right after, whatever the answer.
                        _cloudDownloadManager.PauseDownload();

                        lastDialogResult = fileExistsDialog.ShowDialog(fileName);

                        _cloudDownloadManager.ContinueDownload();
                    }

                    isDuplicate = true;
                }

                // Awaited inside the loop, so images are handled in order and one at a time.
                await HandleImageImportAsync(image, cloudImportFolder, lostImages, lastDialogResult, isDuplicate);
            }
            catch (Exception ex)
            {
                Log.Error($"Error importing image {image.GetFileName()}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Non-duplicates and KeepBothFiles answers download a new copy; ReplaceFile reapplies the
    /// cloud state to the existing copies; SkipFile tells the download manager to skip; any other
    /// answer does nothing for this image.
    /// </summary>
    private async Task HandleImageImportAsync(
        IDAMImageModel image,
        FolderNodeModel cloudImportFolder,
        List<IDAMImageModel> lostImages,
        FileOverwriteEnum lastDialogResult,
        bool isDuplicate)
    {
        var fileName = image.GetFileName();
        if (lastDialogResult.HasFlag(FileOverwriteEnum.KeepBothFiles) || !isDuplicate)
        {
            if (cloudImportFolder != null)
            {
                // Without an import folder the image's own file name is used unchanged.
                fileName = ResolveFileNameForKeepBoth(image, cloudImportFolder, lostImages, fileName);
            }

            await Task.Run(() => _cloudDownloadManager.DownloadOriginalCloudImageAsync(image, fileName));
            return;
        }

        if (lastDialogResult.HasFlag(FileOverwriteEnum.ReplaceFile))
        {
            // Not awaited: the state is applied on a background task while the import loop moves
            // on.
            UpdateDuplicatesStatesAsync(image, cloudImportFolder);
            return;
        }

        if (lastDialogResult.HasFlag(FileOverwriteEnum.SkipFile))
        {
            _cloudDownloadManager.SkipImage();
        }
    }

    /// <summary>
    /// When a lost image shares the CloudId, its file name is reused and it is removed from the
    /// lost edits manager; the name is then made unique in the import folder using the "_{0}"
    /// suffix pattern.
    /// </summary>
    private string ResolveFileNameForKeepBoth(IDAMImageModel image,
        FolderNodeModel cloudImportFolder,
        List<IDAMImageModel> lostImages,
        string fileName)
    {
        var relatedLostImage = lostImages
            .FirstOrDefault(x => x.CloudId == image.CloudId);

        if (relatedLostImage != null)
        {
            fileName = relatedLostImage.GetFileName();
            _lostEditsManger.RemoveImages(relatedLostImage.ToSingleItemList());
        }

        var fileNameWithoutSuffix = FileOperationsHelper.NextAvailableFilePath(
            Path.Combine(cloudImportFolder?.Path, fileName), "_{0}");

        // Only the file name is returned, because the download manager is given a name and not a
        // full path.
        return Path.GetFileName(fileNameWithoutSuffix);
    }


    /// <summary>
    /// Returns true when no message is needed, or when the user picks "Skip Unsupported" (No) in the
    /// partial case. The all-unsupported box has only an OK button, so it always stops the import.
    /// In the partial case, "Check for Updates" (Yes) returns false, so the import stops there.
    /// </summary>
    private bool CheckStatesVersion(IEnumerable<IDAMImageModel> selectedImages)
    {
        // Counts only cloud images whose state is unsupported; null entries and non-cloud images
        // are not counted. Example: 4 selected, all unsupported, so the OK-only box is shown; 4
        // selected, 1 unsupported, so the Yes/No box is shown; 0 unsupported, so no box.
        var unsupportedStateImagesCount = selectedImages.Count(image => image is { IsCloudImage: true } && !image.GetIsSupportedCloudState());

        MessageBoxInfo messageBoxInfo = null;
        // An empty selection would also match here (0 equals 0); the caller returns earlier when
        // the selection is empty.
        if (selectedImages.Count() == unsupportedStateImagesCount)
        {
            messageBoxInfo = new MessageBoxInfo("App update required to import selected photo(s)".Translate(),
                "Selected photo(s) include edits that aren’t supported in your current version of Luminar Neo.".Translate())
            {
                Buttons = CustomMessageBoxButton.OkButton,
                OkButtonText = "Check for Updates".Translate(),
                OkCommand = CheckForUpdatesCommandExecute
            };
        }
        else if (selectedImages.Count() > unsupportedStateImagesCount && unsupportedStateImagesCount > 0)
        {
            messageBoxInfo = new MessageBoxInfo("App update required to import some of the selected photo(s)".Translate(),
                "Some of the selected photo(s) include edits that aren’t supported in your current version of Luminar Neo.".Translate())
            {
                Buttons = CustomMessageBoxButton.YesNoButton,
                YesButtonText = "Check for Updates".Translate(),
                NoButtonText = "Skip Unsupported".Translate(),
                YesCommand = CheckForUpdatesCommandExecute
            };
        }

        // Only an explicit No lets the import go on; OK, Yes or closing the box all return false.
        return messageBoxInfo == null
               || _dialogCreator.CustomMessageBox.ShowDialog(messageBoxInfo) == DialogResult.No;
    }

    private void CheckForUpdatesCommandExecute()
    {
        // Only publishes the event; whatever subscribes to CheckForUpdates runs the actual update
        // check.
        _eventAggregator.GetEvent<CheckForUpdates>().Publish();
    }

    /// <summary>
    /// Despite the name it returns void: it starts ApplyCloudStateToImagesAsync on the thread pool
    /// for every folder image with the same CloudId and returns at once.
    /// </summary>
    private void UpdateDuplicatesStatesAsync(IDAMImageModel imageModel, FolderNodeModel cloudImportFolder)
    {
        if (imageModel == null || cloudImportFolder == null)
        {
            return;
        }

        Task.Run(async () =>
        {
            var relatedImages = cloudImportFolder?.Images?.Where(img => img.CloudId == imageModel.CloudId);
            await _cloudDownloadManager.ApplyCloudStateToImagesAsync(relatedImages, imageModel, true);
        });
    }

    /// <summary>
    /// For each cloud image, an edited image first loses the resources of its current state, then
    /// the state, then the image itself. One exception ends the loop for all remaining images and
    /// logs the size of the whole selection.
    /// </summary>
    private async void DeleteImagesFromCloud(IEnumerable<IDAMImageModel> selectedImages)
    {
        try
        {
            foreach (var image in selectedImages)
            {
                if (image.IsCloudImage)
                {
                    if (!image.IsOriginalState)
                    {
                        // Resources are read from the Cloud container's database, while uploads
                        // read them from the Current container's database.
                        var resources = await _mainContainer.Cloud?.DBManager.GetResourcesByHistoryStateIDAsync(image.CurrentState.Id);

                        foreach (var resource in resources.OrEmptyIfNull())
                        {
                            await _cloudApi.DeleteResourceAsync(resource.CloudId);
                        }

                        await _cloudApi.DeleteStateAsync(image.CurrentState);
                    }

                    await _cloudApi.DeleteImageAsync(image);
                }
            }
        }
        catch (Exception e)
        {
            Common.Infrastructure.Logics.Loggers.Log.Error($"Failed to delete {selectedImages.Count()} image(s) from the cloud. Error: {e.Message}");
        }
    }

    /// <summary>
    /// Both execute handlers are async void wrappers; the only difference is the withDelays flag.
    /// </summary>
    private async void AddFolderToCloudExecute(FolderNodeModel model)
    {
        await AddFolderToCloudAsync(model, false);
    }

    private async void AddFolderToCloudWithDelaysExecute(FolderNodeModel model)
    {
        await AddFolderToCloudAsync(model, true);
    }

    private async Task AddFolderToCloudAsync(FolderNodeModel model, bool withDelays)
    {
        _logger?.WriteLogStart("UploadImagesToCloud");
        // Videos are excluded, so the logged count and the final totals cover still images only.
        var images = model.GetAllVisibleNodeImages().Where(item => !item.IsVideo).ToList();
        Common.Infrastructure.Logics.Loggers.Log.CloudInfo($"Uploading {images.Count()} images...");

        var successCount = 0;
        var failCount = 0;
        // Captured before the background task so that every image in this run uses the same
        // container's catalog paths.
        var container = _mainContainer.Current;

        await Task.Run(async () =>
        {
            // CancellationToken.None is passed to every call, so an upload run cannot be cancelled
            // once started.
            CancellationToken cancellationToken = CancellationToken.None;

            foreach (var image in images)
            {
                try
                {
                    string cloudStateId = null;
                    string editSmallPreview = null;
                    string editLargePreview = null;

                    // Only edited images upload resources, state and edit previews; original-state
                    // images go up with a null state id and null edit previews.
                    if (!image.IsOriginalState)
                    {
                        var stateResources = await SaveStateResourcesAsync(container, image, cancellationToken);

                        // With delays, an edited image waits 61000 ms after its resources (only if
                        // any were uploaded) and again after its state step, so it can add 122
                        // seconds.
                        if (withDelays && stateResources.HasItems())
                        {
                            await Task.Delay(61000);
                        }

                        var stateResponse = await _cloudApi.SaveStateAsync(
                            image.CurrentState,
                            stateResources,
                            container?.CatalogPathsProvider,
                            cancellationToken);

                        // A null state response still lets the image upload, just without a state
                        // id or edit previews.
                        if (stateResponse != null)
                        {
                            cloudStateId = stateResponse.Id;

                            editSmallPreview = await _previewManager.GetBase64PreviewAsync(
                                PreviewSizeEnum.Small,
                                image,
                                cancellationToken: cancellationToken);

                            editLargePreview = await _previewManager.GetBase64PreviewAsync(
                                PreviewSizeEnum.Large,
                                image,
                                cancellationToken: cancellationToken);
                        }

                        if (withDelays)
                        {
                            await Task.Delay(61000);
                        }
                    }

                    // These previews are requested for every image, edited or not, with true as
                    // the third argument, unlike the edit previews above.
                    var smallPreview = await _previewManager.GetBase64PreviewAsync(
                        PreviewSizeEnum.Small,
                        image,
                        true,
                        cancellationToken);

                    var largePreview = await _previewManager.GetBase64PreviewAsync(
                        PreviewSizeEnum.Large,
                        image,
                        true,
                        cancellationToken);

                    var uploadResult = await _cloudApi.UploadImageAsync(image,
                        cloudStateId,
                        smallPreview,
                        largePreview,
                        editSmallPreview,
                        editLargePreview,
                        cancellationToken);

                    // A null upload result and an exception both count as one failure; the loop
                    // always moves on to the next image.
                    if (uploadResult != null)
                    {
                        successCount++;
                    }
                    else
                    {
                        failCount++;
                    }

                    cloudStateId = null;
                    editSmallPreview = null;
                    editLargePreview = null;
                }
                catch (Exception ex)
                {
                    Common.Infrastructure.Logics.Loggers.Log.Error("Unexpected error uploading image " + image.GetImagePath() + ": " + ex.Message);
                    failCount++;
                }
            }
        });

        _logger?.WriteLogEnd("UploadImagesToCloud");
        Common.Infrastructure.Logics.Loggers.Log.CloudInfo($"Upload completed. Successful: {successCount}, Failed: {failCount}");

        // Shown after the whole background loop ends, with the same totals that were logged.
        _dialogCreator.MessageBox.Show("Cloud Upload Result", $"Upload completed. Successful: {successCount}, Failed: {failCount}");
    }

    /// <summary>
    /// Returns the cloud ids of the resources that uploaded; a resource whose upload returns null
    /// is left out, so the list can be shorter than the database list. With no database manager it
    /// returns an empty list.
    /// </summary>
    private async Task<List<string>> SaveStateResourcesAsync(LuminarContainer container, IDAMImageModel image, CancellationToken cancellationToken)
    {
        var stateResources = new List<string>();
        var dbManager = _mainContainer?.Current?.DBManager;

        if (dbManager != null)
        {
            var resources = await dbManager.GetResourcesByHistoryStateIDAsync(image.CurrentState.Id);

            if (resources.HasItems())
            {
                foreach (var resource in resources)
                {
                    // Only the resource's file name is sent; the catalog paths provider is passed
                    // along so the API can find the file.
                    var uploadResourceResult = await _cloudApi.UploadResourceAsync(Path.GetFileName(resource.Path),
                        container?.CatalogPathsProvider,
                        cancellationToken);

                    if (uploadResourceResult != null)
                    {
                        stateResources.Add(uploadResourceResult.Id);
                    }
                }
            }
        }

        return stateResources;
    }

    /// <summary>
    /// Fetches all cloud images, states and resources only to log their counts; images with a
    /// DeletedAt value are left out of the image count. Any failure is logged and shown in an error
    /// box.
    /// </summary>
    private async void GetAllCloudInfo()
    {
        try
        {
            _logger?.WriteLogStart("GetAllCloudImages");

            var cloudImages = await _cloudApi.GetAllImagesAsync();
            var cloudImagesWithouedDeleted = cloudImages.Where(image => !image.DeletedAt.HasValue);
            var cloudStates = await _cloudApi.GetAllStatesAsync();
            var cloudResources = await _cloudApi.GetAllResourcesAsync();
            _logger?.WriteLogEnd("GetAllCloudImages");

            Log.CloudInfo($"Retrieved {cloudImagesWithouedDeleted?.Count()} images, {cloudStates.Count} states, {cloudResources?.Count} resources from the cloud.");
        }
        catch (Exception ex)
        {
            Log.Error("Error retrieving cloud info: " + ex.Message);
            _dialogCreator.MessageBox.Show("Error", "Error retrieving cloud info: " + ex.Message);
        }
    }

    private void CleanCloud()
    {
    }
}
