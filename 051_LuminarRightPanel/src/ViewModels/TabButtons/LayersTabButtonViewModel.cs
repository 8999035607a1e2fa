/*
 * Passes the checked state given to SetTabIsChecked straight into the layers tab view model's
 * IsSelected flag.
 */
using Common.Infrastructure.Enums;
using Luminar.RightPanel.Tabs.Buttons;
using Luminar.RightPanel.ViewModels.Tabs;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public class LayersTabButtonViewModel : TabButtonViewModel<LayersTabViewModel>
    {
        public LayersTabButtonViewModel(LayersTabViewModel tabViewModel)
            : base(tabViewModel)
        { }

        protected override void SetTabIsChecked(bool value)
        {
            TabViewModel.IsSelected = value;
        }
    }
}
