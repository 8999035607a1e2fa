/*
 * Adds only analytics to the base collection item. The apply and favourite overrides each send one
 * event through the base SendAnalytics with Model.AnalyticsName, and the constructor passes its
 * twelve dependencies on unchanged. This class reads no licence state itself; the licenceChecker
 * and freemiumFeatureHelper it receives go only to the base.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.MenuItems;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems
{
    /// <summary>
    /// A membership look shown in its user collection; locked until the licence reports a membership.
    /// </summary>
    public class XMembershipTemplateViewModel : BaseCollectionTemplateViewModel
    {
        public XMembershipTemplateViewModel(INewTemplateModel model, IDispatcher dispatcher,
            IUserTemplateContextMenuFactory contextMenuFactory, ITemplateDialog templateDialog, ITemplatesCreator templatesCreator,
            ITemplateAnalyticsHelper templateAnalyticsHelper, IImageComposerStorage composerStorage, IPresetsHandler presetHandler,
            ILicenseChecker licenseChecker, IFreemiumFeatureHelper freemiumFeatureHelper, IPreviewImageFactory previewImageFactory,
            IPreviewManager previewManager)
            : base(model, dispatcher, contextMenuFactory, templateDialog, templatesCreator, templateAnalyticsHelper, composerStorage,
                presetHandler, licenseChecker, freemiumFeatureHelper, previewImageFactory, previewManager)
        {
        }

        protected override void SendApplyAnalytics()
        {
            // Reports the apply with the manual-adjustments event, as the other collection items
            // here do; membership looks are not given an event of their own.
            SendAnalytics(AnalyticsEventsEnum.ManualAdjustmentsTemplatesTemplateApplied, Model.AnalyticsName);
        }

        protected override void SendFavoriteAnalytics(bool isFavorite)
        {
            // True, when the look is being added to favourites, sends AddToMyFavorites; false
            // sends RemoveFromMyFavorites.
            SendAnalytics(isFavorite ? AnalyticsEventsEnum.RightPanelsTemplatesAddToMyFavorites : AnalyticsEventsEnum.RightPanelsTemplatesRemoveFromMyFavorites, Model.AnalyticsName);
        }
    }
}
