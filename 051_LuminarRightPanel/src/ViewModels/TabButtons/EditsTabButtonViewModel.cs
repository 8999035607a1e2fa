/*
 * Drives the Edits tab button. It copies the tab view model's highlight and has-edits state into
 * bindable properties and maps the button's checked state onto the tab's IsSelected. On click, it
 * collapses the last expanded instrument and then sends an analytics event. State flows one way,
 * from the tab's events into this button.
 */
using Luminar.Filters.Tabs.Buttons;
using Common.Core.Interfaces.Instruments;
using Common.Web.Helpers;
using Common.Infrastructure.Logics.Special;
using Luminar.RightPanel.ViewModels.Tabs;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public class EditsTabButtonViewModel : TabButtonViewModel<EditsTabViewModel>
    {
        private bool _isHighlighted;
        private bool _hasEdits;
        private readonly IInstrumentCollapser _instrumentCollapser;

        public bool IsHighlighted
        {
            get => _isHighlighted;
            protected set => SetProperty(ref _isHighlighted, value);
        }

        public bool HasEdits
        {
            get => _hasEdits;
            private set => SetProperty(ref _hasEdits, value);
        }

        public EditsTabButtonViewModel(
            EditsTabViewModel tabViewModel,
            IInstrumentCollapser instrumentCollapser)
            : base(tabViewModel)
        {
            // These are subscriptions only: the tab's current highlight and edits state are not
            // copied until the tab raises these events.
            tabViewModel.HighlightChanged += SetHighlight;
            tabViewModel.EditsChanged += OnEditsChanged;
            _instrumentCollapser = instrumentCollapser;
        }

        private void OnEditsChanged(bool hasEdits)
        {
            HasEdits = hasEdits;
        }

        /// <summary>
        /// Checking the button selects the tab, and unchecking it deselects the tab.
        /// </summary>
        protected override void SetTabIsChecked(bool value) => TabViewModel.IsSelected = value;

        public override void SetHighlight()
        {
            IsHighlighted = TabViewModel.IsHighlighted;
        }

        public override void Click()
        {
            // The collapse runs before the analytics event is sent.
            _instrumentCollapser.FastCollapseLastExpanded();
            SendTabButtonSelectedAnalytics();
        }

        private void SendTabButtonSelectedAnalytics()
        {
            Analytics.Send(AnalyticsEventsEnum.RightPanelButtonEditsSelected, null);
        }
    }
}
