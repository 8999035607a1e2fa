/*
 * Drives the Tools tab button like its Edits counterpart but without edit tracking. Highlight is
 * copied from the tab when it raises HighlightChanged, and checking the button sets the tab's
 * IsSelected. A click collapses the last expanded instrument and sends the Tools analytics event.
 */
using Luminar.Filters.Tabs.Buttons;
using Luminar.RightPanel.ViewModels.Tabs;
using Common.Core.Interfaces.Instruments;
using Common.Web.Helpers;
using Common.Infrastructure.Logics.Special;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public class ToolsTabButtonViewModel : TabButtonViewModel<ToolsTabViewModel>
    {
        private bool _isHighlighted;
        private readonly IInstrumentCollapser _instrumentCollapser;

        public bool IsHighlighted
        {
            get => _isHighlighted;
            protected set => SetProperty(ref _isHighlighted, value);
        }

        public ToolsTabButtonViewModel(
            ToolsTabViewModel tabViewModel,
            IInstrumentCollapser instrumentCollapser)
            : base(tabViewModel)
        {
            // IsHighlighted stays false until the tab first raises HighlightChanged.
            tabViewModel.HighlightChanged += SetHighlight;
            _instrumentCollapser = instrumentCollapser;
        }

        protected override void SetTabIsChecked(bool value) => TabViewModel.IsSelected = value;

        public override void SetHighlight()
        {
            IsHighlighted = TabViewModel.IsHighlighted;
        }

        public override void Click()
        {
            // Collapses the last expanded instrument before recording analytics.
            _instrumentCollapser.FastCollapseLastExpanded();
            SendTabButtonSelectedAnalytics();
        }

        private static void SendTabButtonSelectedAnalytics()
        {
            Analytics.Send(AnalyticsEventsEnum.RightPanelButtonToolsSelected, null);
        }
    }
}
