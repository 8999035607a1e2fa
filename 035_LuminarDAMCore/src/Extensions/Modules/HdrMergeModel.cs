using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.MiplModels;
using Common.ImageProcessing.Primitives;
using ImageProcessing;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.Settings;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using MiplWrapper;
using Prism.Events;

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// Merges one bracket of exposures into an HDR image through the engine, writes it as a TIFF
	/// beside the reference image and adds it to the catalogue.
	/// </summary>
	public class HdrMergeModel : BaseExtensionModel<IBracketExtensionItem>
	{
		private HDRSettingWrapper _currentSettings;

		public HdrMergeModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher,
		                     GalleryManager galleryManager, MainContainer mainContainer,
		                     IRightPanelStateReporter rightPanelStateReporter, IIgnorePathsProvider ignorePathsProvider,
		                     IDialogCreator dialogCreator, ICommonSettings commonSettings, OpenImagesModel openImagesModel,
		                     IEventAggregator eventAggregator, INavigationManager navigationManager)
			: base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, rightPanelStateReporter,
			       ignorePathsProvider, dialogCreator, commonSettings, openImagesModel, eventAggregator, navigationManager)
		{
			_resultFileNameEnding = "_HDR.tif";
		}

		/// <summary>
		/// The general checks, then the engine's: readable files of one type, size, orientation and
		/// bit depth (one image alone makes a single-image HDR).
		/// </summary>
		public override string GetPathesError(List<IDAMImageModel> images, int? maxCount)
		{
			var error = base.GetPathesError(images, maxCount);
			return string.IsNullOrEmpty(error)
				? new HdrWrapper().GetHDRPathesError(images.Select(image => image.GetImagePath()).ToArray())
				: error;
		}

		/// <summary>
		/// False when the merge fails, is cancelled, or its result can't be written or added.
		/// </summary>
		public bool Make(IEnumerable<IBracketExtensionItem> items, HDRSettingWrapper settings, string referenceFileName,
		                 string referenceFolder, CancellationToken cancellationToken = default)
		{
			var paths = items.Select(item => item.ImageModel.GetImagePath()).ToArray();
			var resultPath = GetResultFileName(_extensionResultPath ?? referenceFolder, Path.GetFileNameWithoutExtension(referenceFileName));
			if (paths.Length == 0 || resultPath == null)
			{
				return false;
			}

			_currentSettings = settings;
			_ignorePathsProvider.LockPaths(new[] { resultPath });
			try
			{
				var wrapper = new HdrWrapper();
				wrapper.MakeHDR(paths, settings);
				if (settings.Cancel || cancellationToken.IsCancellationRequested || wrapper.MiplImage == null)
				{
					return false;
				}

				var parameters = new MiplExportParameters { FileName = resultPath, Ext = ExportFileTypeEnum.TIFF, ColorDepth = 16, Quality = 100 };
				return new CommonWrapper().WriteImageToFile(wrapper.MiplImage, parameters) && AddResultToCatalog(resultPath) != null;
			}
			catch (Exception ex)
			{
				Log.Error("HDR merge failed", ex);
				_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate("The images could not be merged.")));
				return false;
			}
			finally
			{
				_currentSettings = null;
				_ignorePathsProvider.UnlockPaths(new[] { resultPath });
			}
		}

		/// <summary>
		/// Merges the bracket for the host program, saves it named after the reference photo and
		/// opens it; false when the merge fails or is cancelled.
		/// </summary>
		public async Task<bool> MakeInPluginAsync(List<IHdrMergeExtensionItem> items, HDRSettingWrapper settings,
		                                          string referenceFileName, string referenceFolder)
		{
			_currentSettings = settings;
			try
			{
				var wrapper = new HdrWrapper();
				wrapper.MakeHDR(items.Select(item => item.ImagePath).ToArray(), settings);
				if (settings.Cancel || wrapper.MiplImage == null)
				{
					return false;
				}

				var image = new ExportImageInfo(new CreatedImageInfo(wrapper.MiplImage.GetImageData()), WrapRenderResultStatusEnum.Success, string.Empty);
				return await IsPluginExtensionReturnResultAsync(new BaseExtensionResult<IExtensionItemBase>(image, items, referenceFolder, referenceFileName));
			}
			catch (Exception ex)
			{
				Log.Error("HDR merge failed", ex);
				_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate("The images could not be merged.")));
				return false;
			}
			finally
			{
				_currentSettings = null;
			}
		}

		/// <summary>
		/// Asks the merge in progress to stop.
		/// </summary>
		public void MakeHDRCancel()
		{
			if (_currentSettings != null)
			{
				_currentSettings.Cancel = true;
			}
		}
	}
}
