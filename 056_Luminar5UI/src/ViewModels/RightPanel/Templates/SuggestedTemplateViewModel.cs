/*
 * Shows a suggested template tile, reusing all of TemplateViewModel's behaviour except its
 * analytics. Applying the template first tells the hint executor that a suggested template was
 * chosen, then sends the recommended-apply event. Toggling favorite sends an add or remove event
 * depending on the new state. Both use the model's AnalyticsName.
 */
using Common.Core.Interfaces.Tutorial.ToolTips;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Core.Interfaces.Tutorial;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Common.ImageProcessing.Base;
using Common.Infrastructure.Interfaces.Observables;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Settings.Freemium;
using Luminar.Filters.ViewModels.Base;
using Common.Core.Images.Base;
using Common.Infrastructure.Images;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.TemplatePackage.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
	public class SuggestedTemplateViewModel : TemplateViewModel
	{
		/// <summary>
		/// Used only when the template is applied, to report the choice of a suggested template.
		/// </summary>
		private readonly IHintExecutor _hintExecutor;

		public SuggestedTemplateViewModel(INewTemplateModel model, IDispatcher dispatcher,
			ITemplateDialog templateDialog, ITemplatesCreator templatesCreator,
			ITemplateAnalyticsHelper templateAnalyticsHelper, IHintExecutor hintExecutor,
			IImageComposerStorage composerStorage, IPresetsHandler presetHandler,
			ILicenseChecker licenseChecker, IFreemiumFeatureHelper freemiumFeatureHelper,
			IPreviewImageFactory previewImageFactory, IPreviewManager previewManager)
			: base(model, dispatcher, templateDialog, templatesCreator, templateAnalyticsHelper, 
				composerStorage, presetHandler, licenseChecker, freemiumFeatureHelper, previewImageFactory, previewManager)
		{
			_hintExecutor = hintExecutor;
		}

		protected override void SendApplyAnalytics()
		{
			// The hint executor is told before the analytics event is sent, and both use the same
			// AnalyticsName.
			_hintExecutor.UserSelectSuggestedTemplate(Model.AnalyticsName);
			SendAnalytics(AnalyticsEventsEnum.TemplateApplyRecomendedPro, Model.AnalyticsName);
		}

		protected override void SendFavoriteAnalytics(bool isFavorite)
		{
			// isFavorite is the new state: true sends TemplateAddFavorites and false sends
			// TemplateRemoveFavorites.
			Analytics.Send(isFavorite ? AnalyticsEventsEnum.TemplateAddFavorites : AnalyticsEventsEnum.TemplateRemoveFavorites, Model.AnalyticsName);
		}
	}
}
