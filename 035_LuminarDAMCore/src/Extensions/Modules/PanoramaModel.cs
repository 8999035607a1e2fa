using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.Settings;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Prism.Events;

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// Keeps the photos of one panorama and its reference photo; writes the panorama that the
	/// panorama composer stitched as a TIFF beside the reference photo and adds it to the catalogue.
	/// In plug-in mode the panorama goes to the plug-in's extension instead (PanoramaResult).
	/// </summary>
	public class PanoramaModel : BaseExtensionModel<IBracketExtensionItem>
	{
		private readonly IPluginHelper _pluginHelper;
		private List<IBracketExtensionItem> _items = new List<IBracketExtensionItem>();
		private IBracketExtensionItem _selectedItem;

		/// <summary>
		/// Raised in plug-in mode with the stitched panorama, which the plug-in's extension saves.
		/// </summary>
		public event Action<IExportImageInfo> PanoramaResult;

		public PanoramaModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher,
		                     GalleryManager galleryManager, MainContainer mainContainer,
		                     IRightPanelStateReporter rightPanelStateReporter, IIgnorePathsProvider ignorePathsProvider,
		                     IDialogCreator dialogCreator, ICommonSettings commonSettings, OpenImagesModel openImagesModel,
		                     IEventAggregator eventAggregator, INavigationManager navigationManager, IPluginHelper pluginHelper)
			: base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, rightPanelStateReporter,
			       ignorePathsProvider, dialogCreator, commonSettings, openImagesModel, eventAggregator, navigationManager)
		{
			_pluginHelper = pluginHelper;
			_resultFileNameEnding = "_Panorama.tif";
		}

		/// <summary>
		/// Whether a panorama was written since Init.
		/// </summary>
		public bool IsResultExists { get; private set; }

		public void Init()
		{
			IsResultExists = false;
		}

		public void SetItems(List<IBracketExtensionItem> items)
		{
			_items = items ?? new List<IBracketExtensionItem>();
		}

		/// <summary>
		/// The photo whose name and folder the panorama takes; the first photo when none is set.
		/// </summary>
		public void SetSelectedItem(IBracketExtensionItem item)
		{
			_selectedItem = item;
		}

		/// <summary>
		/// The general checks; one photo alone makes no panorama (one video does).
		/// </summary>
		public override string GetPathesError(List<IDAMImageModel> images, int? maxCount)
		{
			var error = base.GetPathesError(images, maxCount);
			return string.IsNullOrEmpty(error) && images.Count < 2 && !images[0].IsVideo ? TooFewImagesError : error;
		}

		/// <summary>
		/// The checks of the host's paths; one photo alone makes no panorama (one video does).
		/// </summary>
		public override string GetPathsErrorInPlugin(List<string> paths, int? maxCount)
		{
			var error = base.GetPathsErrorInPlugin(paths, maxCount);
			return string.IsNullOrEmpty(error) && paths.Count < 2 && !Common.Files.Helpers.VideoFileTypes.CheckFileName(paths[0])
				? TooFewImagesError : error;
		}

		private static string TooFewImagesError => TranslatorExtension.Translate("Select at least 2 images to create a panorama.");

		public void ShowFileNotFoundError(string path)
		{
			ShowError(string.Format(TranslatorExtension.Translate("The file {0} is missing or was moved."), Path.GetFileName(path)));
		}

		/// <summary>
		/// Writes the stitched panorama beside the reference photo and adds it to the catalogue; in
		/// plug-in mode hands it on through PanoramaResult.
		/// </summary>
		public void Make(IExportImageInfo image)
		{
			if (_pluginHelper.IsPluginMode)
			{
				PanoramaResult?.Invoke(image);
				return;
			}

			var reference = _selectedItem ?? _items.FirstOrDefault();
			if (reference == null)
			{
				return;
			}

			try
			{
				IsResultExists = IsExtensionReturnResult(new ExtensionResult<IExtensionItem>(image, _items, reference.ImagePath,
				                                                                          Path.GetFileName(reference.ImagePath)));
			}
			catch (Exception ex)
			{
				Log.Error("Panorama saving failed", ex);
			}

			if (!IsResultExists)
			{
				_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate("The panorama could not be saved.")));
			}
		}

		/// <summary>
		/// Saves the panorama for the host program, named after the reference photo, and opens it.
		/// </summary>
		public async Task<bool> MakeInPluginAsync(IExportImageInfo image, List<IPanoramaExtensionItem> items,
		                                          string referenceFileName, string referenceFolder)
		{
			IsResultExists = await IsPluginExtensionReturnResultAsync(
				new BaseExtensionResult<IExtensionItemBase>(image, items, referenceFolder, referenceFileName));
			return IsResultExists;
		}
	}
}
