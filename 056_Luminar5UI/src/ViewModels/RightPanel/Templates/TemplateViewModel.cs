/*
 * Sets up a template item for the right-panel templates list and picks which analytics events it
 * reports. The constructor passes every service to the base class and takes the display name from
 * the model. The base class calls the two overrides when a template is applied or its favorite
 * state is toggled.
 */
using Common.Core.Images.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.ImageProcessing.Base;
using Common.Web;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
    public class TemplateViewModel : BaseTemplateViewModel
    {
        public TemplateViewModel(INewTemplateModel model,
            IDispatcher dispatcher,
            ITemplateDialog templateDialog,
            ITemplatesCreator templatesCreator,
            ITemplateAnalyticsHelper templateAnalyticsHelper,
            IImageComposerStorage composerStorage,
            IPresetsHandler presetHandler,
            ILicenseChecker licenseChecker,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IPreviewImageFactory previewImageFactory,
            IPreviewManager previewManager)
            : base(model, dispatcher, templateDialog, templatesCreator, templateAnalyticsHelper, composerStorage, presetHandler, licenseChecker, freemiumFeatureHelper, previewImageFactory, previewManager)
        {
            // Name is read from the model once, when the view model is built.
            Name = model.Name;
        }

        protected override void SendApplyAnalytics()
        {
            // Every template type other than Purchased reports this default event; only Purchased
            // switches to its own event.
            var analyticsEvent = AnalyticsEventsEnum.ManualAdjustmentsTemplatesTemplateApplied;

            if (Model.TemplateType == TemplateType.Purchased)
            {
                analyticsEvent = AnalyticsEventsEnum.ManualAdjustmentsTemplatesPurchasedTemplateApplied;
            }
            
            SendAnalytics(analyticsEvent, Model.AnalyticsName);
        }
        
        protected override void SendFavoriteAnalytics(bool isFavorite)
        {
            // True reports the add-to-favorites event and false the remove event. Unlike the apply
            // path, this goes straight to Analytics.Send rather than through SendAnalytics.
            Analytics.Send(isFavorite
                ? AnalyticsEventsEnum.RightPanelsTemplatesAddToMyFavorites
                : AnalyticsEventsEnum.RightPanelsTemplatesRemoveFromMyFavorites,
                Model.AnalyticsName);
        }
    }
}
