/*
 * Connects a user look's rename to two sources, the context menu's rename entry and the model's
 * RenameRequested event. Both end in OnRenameRequested, which starts the base RenameAsync on the
 * model. The constructor subscribes to that event, and Dispose unsubscribes before disposing the
 * base, so the two must stay matched. The menu also gets a delete command that passes true and a
 * show-in-explorer command.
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
using Common.Infrastructure.Common.Extensions;
using Luminar5.Core.Templates.Factories;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems
{
    /// <summary>
    /// One of the user's own looks: renamed in place (also when the model asks for it), deleted and shown in the file explorer.
    /// </summary>
    public class UserTemplateViewModel : BaseCollectionTemplateViewModel
    {
        public UserTemplateViewModel(INewTemplateModel model, IDispatcher dispatcher,
            IUserTemplateContextMenuFactory contextMenuFactory, ITemplateDialog templateDialog, ITemplatesCreator templatesCreator,
            ITemplateAnalyticsHelper templateAnalyticsHelper, IImageComposerStorage composerStorage, IPresetsHandler presetHandler,
            ILicenseChecker licenseChecker, IFreemiumFeatureHelper freemiumFeatureHelper, IPreviewImageFactory previewImageFactory,
            IPreviewManager previewManager, ITemplateReporter templateReporter)
            : base(model, dispatcher, contextMenuFactory, templateDialog, templatesCreator, templateAnalyticsHelper, composerStorage,
                presetHandler, licenseChecker, freemiumFeatureHelper, previewImageFactory, previewManager)
        {
            // The model's event holds a reference to this view model until Dispose removes the
            // handler, so a view model that is never disposed stays reachable from its model.
            model.RenameRequested += OnRenameRequested;
        }

        /// <summary>
        /// The factory gets no save-as command, then rename, delete and show-in-explorer. A new
        /// list and new commands are made on each call.
        /// </summary>
        public override List<ICommonMenuItem> GetContextMenu()
        {
            // The menu builds its own edit entry, so no save-as command is handed in.
            return ContextMenuFactory.GetUserCollectionTemplateMenu(Model, null,
                new DelegateCommand(OnRenameRequested),
                new DelegateCommand(() => Model.DeleteWithDialog(true)),
                new DelegateCommand(Model.ShowInExplorer)).ToList();
        }

        private void OnRenameRequested()
        {
            // The task from RenameAsync is handed to DontAwait instead of being awaited, so this
            // void handler does not wait for the rename.
            RenameAsync(Model).DontAwait();
        }

        public override void Dispose()
        {
            // Removing the handler before base.Dispose means a rename request raised afterwards no
            // longer reaches this view model.
            Model.RenameRequested -= OnRenameRequested;
            base.Dispose();
        }

        protected override void SendApplyAnalytics()
        {
            SendAnalytics(AnalyticsEventsEnum.ManualAdjustmentsTemplatesTemplateApplied, Model.AnalyticsName);
        }

        protected override void SendFavoriteAnalytics(bool isFavorite)
        {
            SendAnalytics(isFavorite ? AnalyticsEventsEnum.RightPanelsTemplatesAddToMyFavorites : AnalyticsEventsEnum.RightPanelsTemplatesRemoveFromMyFavorites, Model.AnalyticsName);
        }
    }
}
