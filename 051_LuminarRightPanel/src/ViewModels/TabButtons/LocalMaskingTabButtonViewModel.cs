/*
 * Button for the local masking tab. It inherits its highlight and selection behaviour from the
 * filters base class, and on click it only sends a LocalMasking analytics event.
 */
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.RightPanel.ViewModels.Tabs;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public class LocalMaskingTabButtonViewModel : FiltersTabButtonViewModel
    {
        public LocalMaskingTabButtonViewModel(LocalMaskingTabViewModel tabViewModel) : base(tabViewModel)
        {
            tabViewModel.HighlightChanged += SetHighlight;
        }

        public override void Click()
        {
            Analytics.Send(AnalyticsEventsEnum.LocalMasking);
        }
    }
}
