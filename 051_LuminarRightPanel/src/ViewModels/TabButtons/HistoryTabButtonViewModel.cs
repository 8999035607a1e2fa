/*
 * Button for the history tab. Each change of its checked state sets the tab's IsSelected and sends
 * a History analytics event, whether the value is true or false.
 */
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Filters.Tabs.Buttons;
using Luminar.RightPanel.ViewModels.Tabs;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public class HistoryTabButtonViewModel : TabButtonViewModel<HistoryStepsTabViewModel>
    {
        public HistoryTabButtonViewModel(HistoryStepsTabViewModel tabViewModel) : base(tabViewModel)  {}

        protected override void SetTabIsChecked(bool value)
        {
            TabViewModel.IsSelected = value;
            Analytics.Send(AnalyticsEventsEnum.History);
        }
    }
}
