/*
 * A right-panel instrument for AI adjustments that cannot expand and shows no quick compare,
 * background or context-menu entries. Its only real work goes through the edits manager: starting
 * expansion makes it set the current edit, and removing the edit removes it and then records an
 * EffectRemoved analytics event.
 */
using Common.Core.Helpers;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.Instruments;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models.Instruments;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Infrastructure.MenuItems;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.Filters.Edits;
using Luminar.Filters.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments
{
    public class AIAdjustmentsViewModel : InstrumentViewModel
    {
        private readonly IEditsManager _editsManager;

        /// <summary>
        /// Backing field for hover state, exposed through IsMouseOver.
        /// </summary>
        private bool _isMouseOver;

        public override string Name => TranslatorExtension.Translate("Luminar AI Adjustments");
        public override bool IsQuickCompareVisible => false;
        public override bool DisplayBackground => false;
        public override bool IsCanExpand => false;

        public bool IsMouseOver
        {
            get => _isMouseOver;
            // SetProperty stores the new hover value and raises the change notification that
            // bindings listen to.
            set => SetProperty(ref _isMouseOver, value);
        }
        public AIAdjustmentsViewModel(IInstrumentModel model,
            IInstrumentCollapser collapser,
            IEditsManager editsManager,
            ICommonSettings commonSettings,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo)
            : base(NavigationToViewEnum.AiAdjustmentsView, collapser,
            model,
            editsManager,
            commonSettings,
            featuresDiscoverabilityHelper,
            freemiumFeatureHelper,
            applicationInfo,
            true)
        {
            _editsManager = editsManager;
        }

        /// <summary>
        /// Replaces the base expand start entirely; its only step is to have the edits manager set
        /// the current edit.
        /// </summary>
        protected override void StartExpand()
        {
            _editsManager.SetCurrentEdit();
        }

        protected override void ExpandFinished()
        {
        }

        /// <summary>
        /// Collapsing needs no extra work, so an already completed task is returned.
        /// </summary>
        protected override Task FinishCollapseAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Delete does nothing for this instrument; removal goes through RemoveEditCommandExecute.
        /// </summary>
        protected override void DeleteCommandExecute()
        {
        }

        protected override void RemoveEditCommandExecute()
        {
            // The edit is removed first, and the analytics event tagged with NameOriginal is sent
            // afterwards.
            _editsManager.RemoveCurrentEdit();
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.EffectRemoved, NameOriginal);
        }

        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
        }

        /// <summary>
        /// A fresh empty collection is returned on each call, so this instrument offers no
        /// context-menu items.
        /// </summary>
        public override ObservableCollection<ICommonMenuItem> GetContextMenu() => new();
    }
}
