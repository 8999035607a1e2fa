/*
 * Two paths share one engine call. MakeFocusStack, for catalogue images, writes a 16-bit TIFF and
 * adds it to the catalogue, while MakeFocusStackInPluginAsync wraps the stacked pixels and hands
 * them to the base's plug-in result handling. Both create a disposable engine per call and treat a
 * cancelled settings object or a null image as a quiet failure. Both also turn any exception into
 * a logged error plus a dialog shown through the dispatcher. GetPathesError is the pre-check that
 * stops single-image selections before either path runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
	/// Stacks shots focused at different distances into one sharp image through the engine, writes it
	/// as a TIFF beside the reference image and adds it to the catalogue.
	/// </summary>
	public class FocusStackingModel : BaseExtensionModel<IFocusStackingItem>
	{
		public FocusStackingModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher,
		                          GalleryManager galleryManager, MainContainer mainContainer,
		                          IRightPanelStateReporter rightPanelStateReporter, IIgnorePathsProvider ignorePathsProvider,
		                          IDialogCreator dialogCreator, ICommonSettings commonSettings, OpenImagesModel openImagesModel,
		                          IEventAggregator eventAggregator, INavigationManager navigationManager)
			: base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, rightPanelStateReporter,
			       ignorePathsProvider, dialogCreator, commonSettings, openImagesModel, eventAggregator, navigationManager)
		{
			_resultFileNameEnding = "_FocusStacking.tif";
		}

		/// <summary>
		/// The general checks; one image alone can't be stacked.
		/// </summary>
		public override string GetPathesError(List<IDAMImageModel> images, int? maxCount)
		{
			// The base's error wins, and the count rule applies only when the base finds none: one
			// image with no other fault gives the "at least 2" message, and two or more return the
			// base result unchanged.
			var error = base.GetPathesError(images, maxCount);
			return string.IsNullOrEmpty(error) && images.Count < 2
				? TranslatorExtension.Translate("Select at least 2 images to stack.")
				: error;
		}

		/// <summary>
		/// False when the stack fails, or its result can't be written or added.
		/// </summary>
		public bool MakeFocusStack(IEnumerable<IFocusStackingItem> items, FocusStackingSettingsWrapper settings,
		                           string referenceFileName, string referenceFolder)
		{
			var paths = items.Select(item => item.ImageModel.GetImagePath()).ToList();
			// A set extension result folder takes precedence over the reference folder, and the
			// name stem drops the extension, so reference IMG_1.CR2 passes IMG_1. A null path ends
			// the call before anything is locked.
			var resultPath = GetResultFileName(_extensionResultPath ?? referenceFolder, Path.GetFileNameWithoutExtension(referenceFileName));
			if (paths.Count < 2 || resultPath == null)
			{
				return false;
			}

			// The lock is released in finally on every outcome after this point, including a
			// cancel and an exception.
			_ignorePathsProvider.LockPaths(new[] { resultPath });
			try
			{
				using var engine = new MiplFocusStacking();
				var image = engine.MakeFocusStacking(paths, settings);
				// A cancel returns false without a dialog; only exceptions show one.
				if (settings.Cancel || image == null)
				{
					return false;
				}

				var parameters = new MiplExportParameters { FileName = resultPath, Ext = ExportFileTypeEnum.TIFF, ColorDepth = 16, Quality = 100 };
				// The && skips adding when the write fails, so the result counts only if the file
				// is written and AddResultToCatalog returns a model.
				return new CommonWrapper().WriteImageToFile(image, parameters) && AddResultToCatalog(resultPath) != null;
			}
			catch (Exception ex)
			{
				Log.Error("Focus stacking failed", ex);
				_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate("The images could not be stacked.")));
				return false;
			}
			finally
			{
				_ignorePathsProvider.UnlockPaths(new[] { resultPath });
			}
		}

		/// <summary>
		/// Stacks the shots for the host program, saves the result named after the reference photo
		/// and opens it; false when the stack fails or is cancelled.
		/// </summary>
		public async Task<bool> MakeFocusStackInPluginAsync(List<IFocusStackingExtensionItem> items, FocusStackingSettingsWrapper settings,
		                                                    string referenceFileName, string referenceFolder)
		{
			try
			{
				using var engine = new MiplFocusStacking();
				// Unlike MakeFocusStack, this path has no count check and no path lock; the engine
				// gets the items' paths directly.
				var stacked = engine.MakeFocusStacking(items.Select(item => item.ImagePath).ToList(), settings);
				if (settings.Cancel || stacked == null)
				{
					return false;
				}

				var image = new ExportImageInfo(new CreatedImageInfo(stacked.GetImageData()), WrapRenderResultStatusEnum.Success, string.Empty);
				// Naming and opening the result are left to the base, with the reference folder
				// and file name passed as given.
				return await IsPluginExtensionReturnResultAsync(new BaseExtensionResult<IExtensionItemBase>(image, items, referenceFolder, referenceFileName));
			}
			catch (Exception ex)
			{
				Log.Error("Focus stacking failed", ex);
				_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate("The images could not be stacked.")));
				return false;
			}
		}
}
}
