using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Imaging.MipImaging;
using Common.Imaging.MipImaging.Model;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Python.Models;
using Common.Infrastructure.Services;
using Common.Localizer.Helpers;
using Common.Settings;
using DBCoreWinWrapper.Model;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Exceptions;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Prism.Events;

namespace Luminar.DAM.Core.Extensions.Modules
{
	public abstract class BaseExtensionModel<T> : BaseExtensionModel
	{
		private readonly OpenImagesModel _openImagesModel;

		protected BaseExtensionModel(IApplicationInfo applicationInfo,
		                             IImageWriterWrapper imageWriter,
		                             IDispatcher dispatcher,
		                             GalleryManager galleryManager,
		                             MainContainer mainContainer,
		                             IRightPanelStateReporter rightPanelStateReporter,
		                             IIgnorePathsProvider ignorePathsProvider,
		                             IDialogCreator dialogCreator,
		                             ICommonSettings commonSettings,
		                             OpenImagesModel openImagesModel,
		                             IEventAggregator eventAggregator,
		                             INavigationManager navigationManager) : base(applicationInfo, imageWriter,
		                                                                          dispatcher, galleryManager,
		                                                                          mainContainer,
		                                                                          rightPanelStateReporter,
		                                                                          ignorePathsProvider, dialogCreator,
		                                                                          commonSettings, eventAggregator,
		                                                                          navigationManager)
		{
			_openImagesModel = openImagesModel;
		}

		/// <summary>
		/// Returns false, opening nothing, when no result file name could be built.
		/// </summary>
		protected async Task<bool> IsPluginExtensionReturnResultAsync(BaseExtensionResult<IExtensionItemBase> extensionResult)
		{
			// A fresh GUID gives each plugin result its own file name in the result folder.
			var resultFilePath = GetResultFileName(_extensionPluginResultPath, Guid.NewGuid().ToString());

			if (!string.IsNullOrEmpty(resultFilePath))
			{
				// The reference file path and name are combined so the saved result can be tied to
				// its source image.
				SaveResultFile(extensionResult.ExportImageInfo, resultFilePath,
				               Path.Combine(extensionResult.ReferenceFilePath, extensionResult.ReferenceFileName));

				// The result must be written before it is opened; the panel is then hidden and the
				// view moved to presets, in that order.
				await _openImagesModel.OpenImagesAsync(new List<string> { resultFilePath });
				_eventAggregator.GetEvent<PluginExtensionVisibilityChanged>().Publish(new PluginExtensionVisibilityArgs(ExtensionType.None, null));
				_openImagesModel.NavigateToPresets();
				return true;
			}

			return false;
		}
	}
}

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// Base of the extensions that make one image from catalogue images: checks the images they are
	/// given, writes the result beside the reference image and adds it to the catalogue.
	/// </summary>
	public abstract class BaseExtensionModel
	{
		protected readonly IApplicationInfo _applicationInfo;
		protected readonly IImageWriterWrapper _imageWriter;
		protected readonly IDispatcher _dispatcher;
		protected readonly GalleryManager _galleryManager;
		protected readonly MainContainer _mainContainer;
		protected readonly IRightPanelStateReporter _rightPanelStateReporter;
		protected readonly IIgnorePathsProvider _ignorePathsProvider;
		protected readonly IDialogCreator _dialogCreator;
		protected readonly ICommonSettings _commonSettings;
		protected readonly IEventAggregator _eventAggregator;
		protected readonly INavigationManager _navigationManager;

		/// <summary>
		/// The results' folder; null writes each result beside its reference image.
		/// </summary>
		protected string _extensionResultPath;
		/// <summary>
		/// Where a result for the host program is written in plug-in mode.
		/// </summary>
		protected string _extensionPluginResultPath = Path.GetTempPath();
		protected string _resultFileNameEnding = ".tif";

		private IDAMImageModel _addedImage;

		protected BaseExtensionModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher,
		                             GalleryManager galleryManager, MainContainer mainContainer,
		                             IRightPanelStateReporter rightPanelStateReporter, IIgnorePathsProvider ignorePathsProvider,
		                             IDialogCreator dialogCreator, ICommonSettings commonSettings, IEventAggregator eventAggregator,
		                             INavigationManager navigationManager)
		{
			_applicationInfo = applicationInfo;
			_imageWriter = imageWriter;
			_dispatcher = dispatcher;
			_galleryManager = galleryManager;
			_mainContainer = mainContainer;
			_rightPanelStateReporter = rightPanelStateReporter;
			_ignorePathsProvider = ignorePathsProvider;
			_dialogCreator = dialogCreator;
			_commonSettings = commonSettings;
			_eventAggregator = eventAggregator;
			_navigationManager = navigationManager;
		}

		/// <summary>
		/// Empty when every image's file is on disk; else the message naming the first one missing.
		/// </summary>
		public virtual string GetLostFileError(List<IDAMImageModel> images)
		{
			var lost = images?.FirstOrDefault(image => !image.GetIsImageExist());
			return lost == null ? string.Empty
				: string.Format(TranslatorExtension.Translate("The file {0} is missing or was moved."), lost.GetFileName());
		}

		/// <summary>
		/// Empty when the images can be used; else the message that says why not.
		/// </summary>
		public virtual string GetPathesError(List<IDAMImageModel> images, int? maxCount)
		{
			if (images == null || images.Count == 0)
			{
				return TranslatorExtension.Translate("No files to open.");
			}

			if (maxCount.HasValue && images.Count > maxCount.Value)
			{
				return string.Format(TranslatorExtension.Translate("No more than {0} images can be used at a time."), maxCount.Value);
			}

			return GetLostFileError(images);
		}

		/// <summary>
		/// Empty when the host program's files can be used; else the message that says why not.
		/// </summary>
		public virtual string GetPathsErrorInPlugin(List<string> paths, int? maxCount)
		{
			if (paths == null || paths.Count == 0)
			{
				return TranslatorExtension.Translate("No files to open.");
			}

			if (maxCount.HasValue && paths.Count > maxCount.Value)
			{
				return string.Format(TranslatorExtension.Translate("No more than {0} images can be used at a time."), maxCount.Value);
			}

			var lost = paths.FirstOrDefault(path => !File.Exists(path));
			return lost == null ? string.Empty
				: string.Format(TranslatorExtension.Translate("The file {0} is missing or was moved."), Path.GetFileName(lost));
		}

		public void ShowError(string error)
		{
			_dialogCreator.MessageBox.ShowError(TranslatorExtension.Translate("Error"), error);
		}

		/// <summary>
		/// Selects the last result added to the catalogue, if any.
		/// </summary>
		public void SelectAddedImage()
		{
			if (_addedImage != null)
			{
				_galleryManager.SelectImage(_addedImage);
			}
		}

		/// <summary>
		/// The result's path in the folder: the name with the result ending, numbered when taken;
		/// null without a folder or a name.
		/// </summary>
		protected string GetResultFileName(string folder, string name)
		{
			if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(name))
			{
				return null;
			}

			var path = Path.Combine(folder, name + _resultFileNameEnding);
			for (var i = 1; File.Exists(path); i++)
			{
				path = Path.Combine(folder, $"{name}_{i}{_resultFileNameEnding}");
			}

			return path;
		}

		protected bool SaveResultFile(IExportImageInfo exportImageInfo, string resultFilePath, string referenceFilePath)
		{
			var image = exportImageInfo?.GetExportedImage();
			var parameters = new ExportParameters
			{
				ExportFilePath = resultFilePath,
				FilePathOriginalMiddle = referenceFilePath,
				FileFormat = FileFormats.Tiff
			};
			return image != null && _imageWriter.WriteImage(image, parameters);
		}

		/// <summary>
		/// Writes the result beside its reference image (or in the results' folder) and adds it to
		/// the catalogue; false when nothing was written or added.
		/// </summary>
		protected bool IsExtensionReturnResult(ExtensionResult<IExtensionItem> result)
		{
			var folder = _extensionResultPath ?? Path.GetDirectoryName(result.ReferenceFilePath);
			var path = GetResultFileName(folder, Path.GetFileNameWithoutExtension(result.ReferenceFileName));
			if (path == null || !SaveResultFile(result.ExportImageInfo, path, result.ReferenceFilePath))
			{
				return false;
			}

			var image = AddResultToCatalog(path);
			if (image == null)
			{
				return false;
			}

			SendAnalytics(image, result);
			return true;
		}

		protected virtual void SendAnalytics(IDAMImageModel resultImage, ExtensionResult<IExtensionItem> result) { }

		/// <summary>
		/// Imports the written result into its folder of the open catalogue (the folder is added
		/// when the catalogue has none) and keeps it for SelectAddedImage.
		/// </summary>
		protected IDAMImageModel AddResultToCatalog(string resultFilePath)
		{
			if (_mainContainer.Current?.NodeManager is not NodeManager nodeManager || !File.Exists(resultFilePath))
			{
				return null;
			}

			var file = new FileInfo(resultFilePath);
			var folder = nodeManager.FindFolder(file.DirectoryName) ?? nodeManager.AddFolder(file.DirectoryName, nodeManager.RootFolder);
			_mainContainer.Current.ImportManager.AddImagesToFolderAsync(folder, file).GetAwaiter().GetResult();
			_addedImage = folder.Images.FirstOrDefault(image => string.Equals(image.GetImagePath(), file.FullName, StringComparison.OrdinalIgnoreCase));
			return _addedImage;
		}
	}
}
