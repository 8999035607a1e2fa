using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Imaging.MipImaging;
using Common.Imaging.MipImaging.Model;
using Common.Infrastructure.ApplicationEnvironment;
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
