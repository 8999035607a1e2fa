/*
 * Exports the chosen photos one by one to temporary JPEG files and uploads them to a portfolio
 * album, reporting progress and steps through the caller's callbacks. Videos, lost or missing
 * files and failed exports are skipped and set HasExportErrors instead of stopping the run. The
 * album returns one upload address per exported file, and files are paired with addresses by
 * position. Temporary files and export providers are released in a finally block, whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Files.Export;
using Common.Files.Helpers;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Exceptions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models.Export;

/// <summary>
/// Publishes photos to a web page (a portfolio album): each photo is exported to a temporary
/// sRGB JPEG, the album gives an upload address for each exported photo and each is uploaded
/// there; then the published page is shown. A photo that fails to export is skipped and marked in
/// the result; a failure to get the addresses or to upload is a <see cref="WebUploadException"/>.
/// </summary>
public class WebPagesShareModel : BaseShareModel
{
    private const double MaxJpegQuality = 100.0;

    private readonly IDAMPathsProvider _pathsProvider;

    protected override AnalyticsEventsEnum ShareSuccessEvent => AnalyticsEventsEnum.ImageExportFinished;

    public WebPagesShareModel(
        MainContainer mainContainer,
        IApplicationInfo applicationInfo,
        IImageWriterWrapper imageWriter,
        IImageComposerCreator composerCreator,
        IImageComposerStorage composerStorage,
        IToolsLocker toolsLocker,
        IDAMPathsProvider pathsProvider)
        : base(mainContainer, applicationInfo, imageWriter, composerCreator, composerStorage, toolsLocker)
    {
        _pathsProvider = pathsProvider;
    }

    /// <summary>
    /// Progress is the share of photos exported (0 to 1); the next step is announced when the
    /// exports are done and again when the uploads are done, before the page is shown.
    /// </summary>
    public async Task<WebPagesShareResult> ShareImagesAsync(string albumId, List<IDAMImageModel> images,
        Action<double> updateProgress, Action goToNextStep, Func<Task> showWebPage, CancellationToken token)
    {
        var result = new WebPagesShareResult { AlbumId = albumId };
        var container = _mainContainer.Current;
        // An empty list or no current container ends with an empty result and no callbacks.
        if (images.IsNullOrEmpty() || container == null)
            return result;

        var portfolioManager = container.PortfolioManager
                               ?? throw new WebUploadException("No portfolio to publish to", null);

        var imageModels = images.Where(x => !x.IsVideo).ToList();
        // Example: five images of which one is a video leave four to export and set the error
        // flag.
        result.HasExportErrors = imageModels.Count < images.Count;
        // Each provider sits at the same index as its image and is disposed in the finally block.
        var providers = imageModels.Select(x => new DAMExportInformationProvider(x, _pathsProvider, container.CatalogPathsProvider)).ToList();
        // The dictionary is keyed by image, so an image listed twice makes Add throw.
        var exported = new Dictionary<IDAMImageModel, FileInfo>();

        try
        {
            for (int i = 0; i < imageModels.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                string filePath = await ExportForWebAsync(imageModels[i], providers[i], container);
                if (filePath == null)
                    result.HasExportErrors = true;
                else
                    exported.Add(imageModels[i], new FileInfo(filePath));

                // Progress counts every attempt, successful or not. With four photos it goes 0.25,
                // 0.5, 0.75, 1.
                updateProgress?.Invoke((i + 1) / (double)imageModels.Count);
            }

            // The first step is announced even when nothing was exported, just before the
            // exception.
            goToNextStep?.Invoke();
            if (exported.Count == 0)
                throw new WebUploadException("No photo was exported for the web page", null);

            try
            {
                var presigned = await portfolioManager.PresignImageAsync(exported, albumId, token);
                // A null response gives an empty list, so the first file then marks an error and
                // nothing is uploaded.
                var addresses = presigned?.Images ?? new List<Common.Web.Cloud.DataModels.PortfolioImagePresignResponse>();
                int index = 0;
                foreach (FileInfo file in exported.Values)
                {
                    token.ThrowIfCancellationRequested();
                    // Example: three files and two addresses upload the first two files and flag
                    // the third as an error.
                    if (index >= addresses.Count)
                    {
                        result.HasExportErrors = true;
                        break;
                    }

                    // The stream is disposed at the end of each pass, after its upload.
                    await using var stream = File.OpenRead(file.FullName);
                    await portfolioManager.UploadToPresignedUrlAsync(addresses[index++], stream, token);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through unwrapped, while any other failure of presigning or
                // uploading becomes a WebUploadException.
                throw;
            }
            catch (Exception e)
            {
                throw new WebUploadException("Error uploading photos to the web page", e);
            }

            goToNextStep?.Invoke();
            // The page is shown before the temporary files are deleted.
            if (showWebPage != null)
                await showWebPage();
        }
        finally
        {
            // Files of failed exports were already deleted in ExportForWebAsync, and
            // DeleteTempFile ignores missing files.
            foreach (FileInfo file in exported.Values)
                DeleteTempFile(file.FullName);
            providers.ForEach(x => x.Dispose());
        }

        return result;
    }

    protected override void ConfigureExportParameters(ExportParameters parameters)
    {
        parameters.FileFormat = FileFormats.JPEG;
        parameters.ColorSpace = ColorSpaces.sRGB;
        // Every web export is an sRGB JPEG at the highest quality.
        parameters.Quality = MaxJpegQuality;
    }

    private async Task<string> ExportForWebAsync(IDAMImageModel image, DAMExportInformationProvider provider, LuminarContainer container)
    {
        if (image.IsLost || !image.GetIsImageExist())
            return null;

        // The temporary path is built from the image's Guid; an empty path skips the image.
        var filePath = GetTempAttachmentPath(image.Guid ?? string.Empty);
        if (string.IsNullOrEmpty(filePath))
            return null;

        try
        {
            await ExportImageAsync(filePath, image, provider, container.CatalogPathsProvider, container.CacheManager, showProgress: false);
        }
        catch (Exception e)
        {
            Log.Warning($"Failed to export image {image.GetFileName()} for the web page", e);
            // A partial file left by the failed export is deleted before null is returned.
            DeleteTempFile(filePath);
            return null;
        }

        // An export that raised no error but wrote no file also counts as failed.
        return File.Exists(filePath) ? filePath : null;
    }

    private static void DeleteTempFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            return;

        // Deletion errors are logged and not rethrown, so the cleanup loop goes on through all
        // files.
        try
        {
            FileSystemHelper.DeleteFile(filePath);
        }
        catch (Exception exception)
        {
            Log.Warning($"Failed to delete web page export file: {filePath}", exception);
        }
    }
}
