/*
 * MakePhotoRestorationAsync picks the reference item, RestoreAsync runs the round trip, and the
 * base's IsExtensionReturnResult stores what comes back. RestoreAsync asks the processor for a
 * request image and sends it to the generative API, using the RestorationTask description as the
 * prompt. It then downloads the first returned URL into a temporary JPEG and lets the processor
 * apply that file. Every failure goes through Fail, which shows a translated message on the
 * dispatcher and returns null, so the caller only ever sees a null image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Web.DataModels.EvderiaAccount;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Prism.Events;

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// Restores one photo: the engine's restoration processor makes the request, the generative
	/// service restores the photo for the chosen task, and the restored image is written as a TIFF
	/// beside the photo and added to the catalogue.
	/// </summary>
	public class PhotoRestorationModel : BaseExtensionModel<IExtensionItem>
	{
		private const string ConnectionError = "Can`t connect to the server. Check your internet connection and try again in a few minutes.";
		private const string RestorationError = "The photo could not be restored.";

		private readonly IComposerFactory _composerFactory;
		private readonly IGenerativeApi _generativeApi;
		private readonly IPathsProvider _pathsProvider;

		public PhotoRestorationModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher,
		                             GalleryManager galleryManager, MainContainer mainContainer,
		                             IRightPanelStateReporter rightPanelStateReporter, IIgnorePathsProvider ignorePathsProvider,
		                             IDialogCreator dialogCreator, ICommonSettings commonSettings, OpenImagesModel openImagesModel,
		                             IEventAggregator eventAggregator, INavigationManager navigationManager,
		                             IComposerFactory composerFactory, IGenerativeApi generativeApi, IPathsProvider pathsProvider)
			: base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, rightPanelStateReporter,
			       ignorePathsProvider, dialogCreator, commonSettings, openImagesModel, eventAggregator, navigationManager)
		{
			_composerFactory = composerFactory;
			_generativeApi = generativeApi;
			_pathsProvider = pathsProvider;
			_resultFileNameEnding = "_Restored.tif";
		}

		/// <summary>
		/// Read when the request is built; its description is the prompt sent to the service.
		/// </summary>
		public RestorationTask RestorationTask { get; set; }

		/// <summary>
		/// False, with the error shown, when the photo could not be restored, or its result not
		/// written or added.
		/// </summary>
		public async Task<bool> MakePhotoRestorationAsync(List<IExtensionItem> items, IExtensionItem referenceItem)
		{
			// An explicit reference wins over the first item; with neither, no request is made and
			// false is returned without a dialog.
			var reference = referenceItem ?? items?.FirstOrDefault();
			var image = reference == null ? null : await RestoreAsync(reference.ImagePath);
			return image != null && IsExtensionReturnResult(new ExtensionResult<IExtensionItem>(image, items, reference.ImagePath,
			                                                                                   Path.GetFileName(reference.ImagePath)));
		}

		private async Task<IExportImageInfo> RestoreAsync(string path)
		{
			// A fresh GUID name keeps runs from sharing a file. The finally deletes it on every
			// outcome, and File.Delete does not throw when the file was never created.
			var resultPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.jpg");
			try
			{
				using var processor = _composerFactory.CreateGenRestorationProcessor(path, null, _pathsProvider.GetTemplatesCollectionsFolderPath());
				if (processor == null)
				{
					return Fail(RestorationError);
				}

				var request = new GenApiRequest { Image = processor.GenerateRequest().Image, Promt = RestorationTask.GetDescription() };
				var response = await _generativeApi.GetGenerativeResultAsync(request, CancellationToken.None);
				// The service may ask for the request once more with a new token.
				if (response.IsNeedRequestToken)
				{
					// Only one retry is made; whatever the second response holds goes on to the
					// Succeed check.
					response = await _generativeApi.GetGenerativeResultAsync(request, CancellationToken.None);
				}

				if (!response.Result.Succeed)
				{
					Log.Warning("Photo restoration failed: " + response.Result.Error);
					// Only a connection error gets the network message; every other service error
					// gets the general one, and the raw error stays in the log.
					return Fail(response.Result.Error == GenerativeErrorType.ConnectionError ? ConnectionError : RestorationError);
				}

				// Only the first URL is used, and a missing model, empty data or a failed download
				// all end as the general error.
				var url = response.Result.Model?.Data?.FirstOrDefault();
				if (url == null || !await DownloadAsync(url, resultPath))
				{
					return Fail(RestorationError);
				}

				// ApplyResponse reads the temporary file before finally deletes it, and a null
				// result is treated as a failure.
				return processor.ApplyResponse(resultPath) ?? Fail(RestorationError);
			}
			catch (Exception ex)
			{
				// Exceptions, including a download timeout, end here with the general message.
				Log.Error("Photo restoration failed", ex);
				return Fail(RestorationError);
			}
			finally
			{
				File.Delete(resultPath);
			}
		}

		private static async Task<bool> DownloadAsync(string url, string savePath)
		{
			// The 60-second timeout bounds the whole request, and a timeout throws to
			// RestoreAsync's catch rather than returning false.
			using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
			using var response = await httpClient.GetAsync(url);
			if (!response.IsSuccessStatusCode)
			{
				Log.Error($"Failed to download the restored photo: status code is {response.StatusCode}");
				return false;
			}

			// FileMode.Create overwrites any file already at that path.
			await using var file = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None);
			await response.Content.CopyToAsync(file);
			return true;
		}

		private IExportImageInfo Fail(string error)
		{
			// Translates the message at call time. Returning null lets callers write return
			// Fail(...) in place of an image.
			_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate(error)));
			return null;
		}
	}
}
