/*
 * Base class for the tab buttons of filter tabs. It copies the tab's highlight state into
 * IsHighlighted, re-reading it whenever the tab raises HighlightChanged. It also pushes the
 * button's checked state onto the tab's IsSelected.
 */
using Luminar.Filters.Tabs.Buttons;
using Luminar.RightPanel.ViewModels.Tabs;

namespace Luminar.RightPanel.ViewModels.TabButtons
{
    public abstract class FiltersTabButtonViewModel : TabButtonViewModel<BaseEditTabViewModel>
    {
        private bool _isHighlighted;

        public bool IsHighlighted
        {
            get => _isHighlighted;
            protected set => SetProperty(ref _isHighlighted, value);
        }

        protected FiltersTabButtonViewModel(BaseEditTabViewModel tabViewModel) : base(tabViewModel)
        {
            tabViewModel.HighlightChanged += SetHighlight;
        }

        protected override void SetTabIsChecked(bool value)
        {
            TabViewModel.IsSelected = value;
        }

        public override void SetHighlight()
        {
            IsHighlighted = TabViewModel.IsHighlighted;
        }
    }
}
