/*
 * Develop-panel variant of the active template view model: after each base refresh it announces
 * IsUpdateMode and sets IsButtonEnabled to whether the selected template has unsaved changes, or
 * false when none is selected. It turns off the Edit command, and requesting a new name switches
 * the action button on straight away.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.ActiveTemplate;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate
{
    internal class DevelopActiveTemplateViewModel : ActiveTemplateViewModel
    {
        private bool _isActionButtonEnabled;

        /// <summary>
        /// True only when a template is selected and reports the Develop type; recomputed on every
        /// read and announced after each refresh.
        /// </summary>
        public bool IsUpdateMode => Model?.GetIs(TemplateType.Develop) ?? false;

        public virtual bool IsButtonEnabled
        {
            get => _isActionButtonEnabled;
            private set => SetProperty(ref _isActionButtonEnabled, value);
        }

        public DevelopActiveTemplateViewModel(
            IActiveTemplateModel activeTemplateModel, 
            ISelectedTemplateGetter selectedTemplateGetter,
            IDispatcher dispatcher, 
            ITemplatesNavigator templatesNavigator,
            IActiveTemplateContextMenuFactory contextMenuFactory, 
            ITemplateDialog templateDialog,
            ITemplateCommandValidator templateCommandValidator,
            ITemplateAnalyticsHelper templateAnalyticsHelper) 
            : base(activeTemplateModel, selectedTemplateGetter, dispatcher, contextMenuFactory, templatesNavigator, templateDialog, templateCommandValidator, templateAnalyticsHelper)
        {
        }

        private protected override async Task UpdateUIAsync()
        {
            // Continues after the base refresh even when that run returned early as stale, so the
            // button state is read from whatever Model is at this point.
            await base.UpdateUIAsync().KeepContext();
            RaisePropertyChanged(nameof(IsUpdateMode));
            bool isButtonEnabled = IsEnabled;
            if (isButtonEnabled)
            {
                isButtonEnabled = await Model.GetIsChangedAsync().KeepContext();
            }

            IsButtonEnabled = isButtonEnabled;
        }

        protected override Task<string> GetNewNameAsync()
        {
            // The button is turned on as soon as a new name is requested, before the next refresh
            // recomputes it from the changed state.
            IsButtonEnabled = true;
            return base.GetNewNameAsync();
        }

        /// <summary>
        /// Edit is disabled here, so EditCommand can never execute in this panel.
        /// </summary>
        protected override bool CanExecuteEdit() => false;
    }
}
