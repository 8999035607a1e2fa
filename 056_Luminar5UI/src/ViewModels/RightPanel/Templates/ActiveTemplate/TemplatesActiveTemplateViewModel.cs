/*
 * Templates-panel variant of the active template view model; it keeps the base behaviour
 * unchanged, including the default Save rule (enabled on unsaved changes) and Edit rule (always
 * enabled).
 */
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.ActiveTemplate;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate
{
    internal class TemplatesActiveTemplateViewModel : ActiveTemplateViewModel
    {
        /// <summary>
        /// Passes every dependency through to the base constructor without using any of them
        /// itself.
        /// </summary>
        public TemplatesActiveTemplateViewModel(
            IActiveTemplateModel activeTemplateModel,
            ISelectedTemplateGetter selectedTemplateGetter,
            IDispatcher dispatcher, 
            IActiveTemplateContextMenuFactory contextMenuFactory,
            ITemplatesNavigator templatesNavigator, 
            ITemplateDialog templateDialog,
            ITemplateCommandValidator templateCommandValidator,
            ITemplateAnalyticsHelper templateAnalyticsHelper)
            : base(activeTemplateModel, selectedTemplateGetter, dispatcher, contextMenuFactory, templatesNavigator, templateDialog, templateCommandValidator, templateAnalyticsHelper)
        {
        }
    }
}
