/*
 * Both entry points choose the reference image the same way, the explicit reference or else the
 * first item. Both share Upscale, which runs a disposable engine on that file's path and wraps the
 * output as a successful export image. MakeUpscale hands that image to the base's catalogue
 * handling with the reference's full path, while MakeUpscaleInPluginAsync hands it to the plug-in
 * handling with the reference's folder. Only the reference image is processed; the other items are
 * just passed along with the result.
 */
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
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Common.Settings;
using ImageProcessing;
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
	/// Enlarges one image by a factor through the engine, writes it as a TIFF beside the image and
	/// adds it to the catalogue; in plug-in mode opens it instead.
	/// </summary>
	public class UpscaleModel : BaseExtensionModel<IExtensionItem>
	{
		public UpscaleModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher,
		                    GalleryManager galleryManager, MainContainer mainContainer,
		                    IRightPanelStateReporter rightPanelStateReporter, IIgnorePathsProvider ignorePathsProvider,
		                    IDialogCreator dialogCreator, ICommonSettings commonSettings, OpenImagesModel openImagesModel,
		                    IEventAggregator eventAggregator, INavigationManager navigationManager)
			: base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, rightPanelStateReporter,
			       ignorePathsProvider, dialogCreator, commonSettings, openImagesModel, eventAggregator, navigationManager)
		{
			_resultFileNameEnding = "_Upscale.tif";
		}

		public int Factor { get; set; }

		public UpscaleType SelectedType { get; set; }

		/// <summary>
		/// False when the image can't be upscaled, or its result can't be written or added.
		/// </summary>
		public bool MakeUpscale(List<IExtensionItem> items, UpscaleSettingsWrapper settings, IExtensionItem referenceItem)
		{
			var reference = referenceItem ?? items?.FirstOrDefault();
			// With no reference there is no engine call and false is returned without a dialog; an
			// engine failure shows its dialog inside Upscale.
			var image = reference == null ? null : Upscale(reference.ImagePath, settings);
			return image != null && IsExtensionReturnResult(new ExtensionResult<IExtensionItem>(image, items, reference.ImagePath,
			                                                                                   Path.GetFileName(reference.ImagePath)));
		}

		/// <summary>
		/// Saves the upscaled image for the host program and opens it.
		/// </summary>
		public async Task<bool> MakeUpscaleInPluginAsync(List<IExtensionItemBase> items, UpscaleSettingsWrapper settings,
		                                                 IExtensionItemBase referenceItem)
		{
			var reference = referenceItem ?? items?.FirstOrDefault();
			var image = reference == null ? null : Upscale(reference.ImagePath, settings);
			// The plug-in result gets the folder from Path.GetDirectoryName, so C:\Photos\a.jpg
			// gives C:\Photos and a.jpg.
			return image != null && await IsPluginExtensionReturnResultAsync(new BaseExtensionResult<IExtensionItemBase>(
				image, items, Path.GetDirectoryName(reference.ImagePath), Path.GetFileName(reference.ImagePath)));
		}

		private IExportImageInfo Upscale(string path, UpscaleSettingsWrapper settings)
		{
			try
			{
				using var engine = new MiplUpscale();
				// The status is always Success with an empty error here, because failures leave
				// through the exception path below.
				return new ExportImageInfo(new CreatedImageInfo(engine.MakeUpscale(path, settings)), WrapRenderResultStatusEnum.Success, string.Empty);
			}
			catch (Exception ex)
			{
				// Any exception is logged, shown through the dispatcher and turned into null,
				// which both callers read as failure.
				Log.Error("Upscale failed", ex);
				_dispatcher.Invoke(() => ShowError(TranslatorExtension.Translate("The image could not be upscaled.")));
				return null;
			}
		}
	}
}
