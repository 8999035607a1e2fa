/*
 * Shows an applied preset as an instrument entry in the right panel. It passes the PresetModel to
 * InstrumentViewModel with the PresetHistoryStep navigation target and a true flag. Removing the
 * edit asks the edits manager to drop the current edit, then records an analytics event keyed by
 * the untranslated name. Expanding first points the active image composer at this entry's edit
 * model, and only then runs the base expansion.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Luminar.Business.Models.Filters;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.ViewModels.Base;
using Luminar5.UI.Models.RightPanel;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using System.IO.Abstractions;
using Common.Web.Helpers;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Luminar.Settings;
using Common.Web.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
	public class PresetViewModel : InstrumentViewModel
	{
		private readonly IEditsManager _editsManager;
		private readonly IEditModel _editModel;
		private readonly ITemplateResourceImagesProvider _imagesProvider;
		private readonly IFileSystem _fileSystemApi;
		private readonly IDAMPathsProvider _pathsProvider;
		private readonly IImageComposerStorage _composerStorage;
		private readonly IDispatcher _dispatcher;

		public override string NameOriginal { get; }

		/// <summary>
		/// Translates NameOriginal on every read, so the displayed name follows the current UI
		/// language.
		/// </summary>
		public override string Name => NameOriginal.Translate();

		public PresetViewModel(PresetModel model,
			IInstrumentCollapser collapser,
			IEditsManager editsManager,
			IEditModel editModel,
			ITemplateResourceImagesProvider imagesProvider,
			IFileSystem fileSystemApi,
			IDAMPathsProvider pathsProvider,
			IImageComposerStorage composerStorage,
			IDispatcher dispatcher, 
			ICommonSettings commonSettings,
			IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
			IFreemiumFeatureHelper freemiumFeatureHelper,
			IApplicationInfo applicationInfo)
			: base(NavigationToViewEnum.PresetHistoryStep, collapser, model, editsManager, commonSettings,
				featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo, true)
		{
			_editsManager = editsManager;
			_editModel = editModel;
			_imagesProvider = imagesProvider;
			_fileSystemApi = fileSystemApi;
			_pathsProvider = pathsProvider;
			_composerStorage = composerStorage;
			_dispatcher = dispatcher;
		}

		protected override void DeleteCommandExecute()
		{
		}

		protected override void RemoveEditCommandExecute()
		{
			_editsManager.RemoveCurrentEdit();
			// Uses NameOriginal rather than Name, so the event carries the same key whatever
			// language the UI is in.
			Analytics.Send(AnalyticsEventsEnum.TemplateRemove, NameOriginal);
		}

		protected override void StartExpand()
		{
			// Must run before base.StartExpand so the composer already targets this edit when
			// expansion proceeds. If no composer is loaded, the null-conditional skips the call
			// and expansion still continues.
			_composerStorage.CurrentImageComposer?.SetCurrentEdit(_editModel);
			base.StartExpand();
		}

		protected override void QuickCompareCommandExecute(bool? isQuickCompare)
		{
		}
	}
}
