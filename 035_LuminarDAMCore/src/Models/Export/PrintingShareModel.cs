/*
 * Exports catalog images as full-quality sRGB JPEG temp files and uploads them for lab printing,
 * returning the upload ids. UploadImagesAsync drives the flow: GetExportInfoProviders prepares one
 * export provider per still image, and ExportImageForPrintAsync writes each image to a temp file,
 * one at a time. PrintingUploadQueue then runs UploadFileAsync over the exported files in
 * parallel. A failed export is recorded in the result and skipped, while a failed upload or a
 * cancellation ends the call with an exception. Progress UI, temp files and providers are released
 * in a finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Files.Export;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Files.Helpers;
using Common.Localizer.Helpers;
using Common.Web.Cloud.DataModels;
using Common.Web.Cloud.Services;
using Common.Core.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Exceptions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Models.Export;

public class PrintingShareModel : BaseShareModel
{
	private const double MaxJpegQuality = 100.0;
	private const string JpegMimeType = "image/jpeg";
	private const string JpegExtension = ".jpg";
	/// <summary>
	/// Upper bound on uploads running at once, passed to PrintingUploadQueue.
	/// </summary>
	private const int MaxConcurrentUploads = 5;

	private readonly IDAMPathsProvider _pathsProvider;
	private readonly PrintingUploadService _uploadService;

	protected override AnalyticsEventsEnum ShareSuccessEvent => AnalyticsEventsEnum.ImageExportFinished;

	public PrintingShareModel(
		MainContainer mainContainer,
		IApplicationInfo applicationInfo,
		IImageWriterWrapper imageWriter,
		IImageComposerCreator composerCreator,
		IImageComposerStorage composerStorage,
		IToolsLocker toolsLocker,
		IDAMPathsProvider pathsProvider,
		PrintingUploadService uploadService
		)
		: base(mainContainer, applicationInfo, imageWriter, composerCreator, composerStorage, toolsLocker)
	{
		_pathsProvider = pathsProvider;
		_uploadService = uploadService;
	}

	/// <summary>
	/// Returns an empty result for a null or empty list, or when no catalog is open. Example: three
	/// images, one of them a video, yield two temp files, HasExportErrors true, and two ids in the
	/// order the files were exported.
	/// </summary>
	public async Task<PrintingUploadResult> UploadImagesAsync(IReadOnlyList<IDAMImageModel> images, CancellationTokenSource cts)
	{
		var result = new PrintingUploadResult();
		var container = _mainContainer.Current;

		if (images.IsNullOrEmpty() || container == null)
		{
			return result;
		}

		var token = cts.Token;
		var exportProviders = GetExportInfoProviders(images, container);
		var exportedFiles = new List<ExportedFile>();

		ExportProgressReporter exportProgress = ShowProgress(TranslatorExtension.Translate("Exporting..."), cts, images.Count);

		try
		{
			foreach (var image in images)
			{
				// Cancellation between images throws out of the method; the finally block still
				// cleans up.
				token.ThrowIfCancellationRequested();

				var filePath = await ExportImageForPrintAsync(image, exportProviders, container);

				if (filePath == null)
				{
					result.HasExportErrors = true;
				}
				else
				{
					exportedFiles.Add(new ExportedFile(filePath, GetUploadFileName(image, exportProviders)));
				}

				exportProgress.ReportProgress(1);
			}

			if (exportedFiles.Count > 0)
			{
				// Replaces the progress message; count defaults to 0 and the returned reporter is
				// discarded, since the upload passes no per-item callback.
				ShowProgress(TranslatorExtension.Translate("Preparing..."), cts);

				var imageIds = await PrintingUploadQueue.UploadAsync(
					exportedFiles,
					UploadFileAsync,
					MaxConcurrentUploads,
					null,
					token: token
					);

				// Ids are stored by the index of their file in exportedFiles, so they follow
				// export order, not completion order.
				result.ImageIds.AddRange(imageIds);
			}
		}
		finally
		{
			HideProgress();
			// Runs on success, cancellation and upload failure alike; DeleteTempFile logs its own
			// errors, so cleanup cannot replace the original exception.
			exportedFiles.ForEach(x => DeleteTempFile(x.FilePath));
			exportProviders.ForEach(x => x.Dispose());
		}

		return result;
	}

	/// <summary>
	/// Shows a blocking progress display tied to cts and returns a reporter sized to count items.
	/// </summary>
	private Common.Infrastructure.DataModels.Export.Models.ExportProgressReporter ShowProgress(
		string message,
		CancellationTokenSource cts,
		int count = 0
		)
	{
		var progressInfo = new BlockingProgressInfo(message, false, cts);
		progressInfo.SetTotalItems(count);

		ShowProgress(progressInfo);

		var reporter = new ExportProgressReporter(progressInfo);
		reporter.SetTotalCount(count);

		return reporter;
	}

	/// <summary>
	/// Every print export is JPEG in sRGB at the highest quality, matching the .jpg name and
	/// image/jpeg type sent with the upload.
	/// </summary>
	protected override void ConfigureExportParameters(ExportParameters parameters)
	{
		parameters.FileFormat = FileFormats.JPEG;
		parameters.ColorSpace = ColorSpaces.sRGB;
		parameters.Quality = MaxJpegQuality;
	}

	/// <summary>
	/// Called concurrently by PrintingUploadQueue. It asks the upload service for a target using
	/// the file's name, byte size and MIME type, streams the temp file to it, and returns the
	/// ImageId from that request.
	/// </summary>
	private async Task<string> UploadFileAsync(ExportedFile file, CancellationToken token)
	{
		var uploadResult = await _uploadService.RequestUploadUrlAsync(
			file.UploadFileName,
			new FileInfo(file.FilePath).Length,
			JpegMimeType
			).ConfigureAwait(false);

		await using var stream = File.OpenRead(file.FilePath);

		await UploadFileAsync(uploadResult, stream, _uploadService, token).ConfigureAwait(false);

		return uploadResult.ImageId;
	}

	private async Task<string> ExportImageForPrintAsync(
		IDAMImageModel image,
		List<DAMExportInformationProvider> exportProviders,
		LuminarContainer container
		)
	{
		// A missing provider covers videos, which GetExportInfoProviders leaves out.
		var exportProvider = exportProviders.FirstOrDefault(x => x.OriginalImageGuid == image.Guid);

		if (exportProvider == null || image.IsLost || !image.GetIsImageExist())
		{
			Log.Warning($"Image {image.GetFileName()} is not available for lab printing export");
			return null;
		}

		// The temp file path is built from the image guid; an empty path counts as an export
		// failure.
		var filePath = GetTempAttachmentPath(image.Guid ?? string.Empty);

		if (string.IsNullOrEmpty(filePath))
		{
			return null;
		}

		try
		{
			await ExportImageAsync(filePath, image, exportProvider, container.CatalogPathsProvider, container.CacheManager, isEdited: false);
		}
		catch (Exception e)
		{
			Log.Warning($"Failed to export image {image.GetFileName()} for lab printing", e);
			// A partly written file is removed here because it never reaches exportedFiles and
			// would otherwise escape the cleanup in UploadImagesAsync.
			DeleteTempFile(filePath);
			return null;
		}

		// A missing output counts as a failure even when no exception was thrown.
		return File.Exists(filePath) ? filePath : null;
	}

	private List<DAMExportInformationProvider> GetExportInfoProviders(
		IReadOnlyList<IDAMImageModel> images,
		LuminarContainer container
		)
	{
		// Videos are dropped here, so they get no provider and later fail export.
		var imageModels = images.Where(x => !x.IsVideo).ToList();

		container.ImageUpdatingManager.UpdateImagesMetadataIfNeeded(imageModels);

		var providers = new List<DAMExportInformationProvider>();

		foreach (var image in imageModels)
		{
			container.ImageUpdatingManager.UpdateShortImageMetadataIfNeeded(image);

			providers.Add(new DAMExportInformationProvider(image, _pathsProvider, container.CatalogPathsProvider));
		}

		// Callers own the providers and must dispose them; UploadImagesAsync does so in its
		// finally block.
		return providers;
	}

	private static string GetUploadFileName(IDAMImageModel image, List<DAMExportInformationProvider> exportProviders)
	{
		var exportProvider = exportProviders.FirstOrDefault(x => x.OriginalImageGuid == image.Guid);
		var exportFileName = exportProvider?.ExportFileName;
		// Falls back to the guid when the provider has no export file name. Example: IMG_0012.CR2
		// becomes IMG_0012.jpg.
		var uploadFileName = string.IsNullOrEmpty(exportFileName) ? image.Guid : exportFileName;

		// Always JPEG for the uploaded attachment.
		return Path.ChangeExtension(uploadFileName, JpegExtension);
	}

	/// <summary>
	/// No-op for an empty path or a missing file; delete errors are logged, never thrown.
	/// </summary>
	private static void DeleteTempFile(string filePath)
	{
		if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
		{
			return;
		}

		try
		{
			FileSystemHelper.DeleteFile(filePath);
		}
		catch (Exception exception)
		{
			Log.Warning($"Failed to delete lab printing export file: {filePath}", exception);
		}
	}

	/// <summary>
	/// Temp file on disk paired with the file name sent to the upload service.
	/// </summary>
	private record ExportedFile(
		string FilePath,
		string UploadFileName
		);
}
