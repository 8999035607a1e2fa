/*
 * Mirrors three flags held by TopToolbarEnabledModel. The model's change callbacks push each new
 * value into a bound property. The two commands only call back into the model, so the view model
 * never sets the flags itself; they change only when the model raises its callbacks.
 */
using Common.MVVM;
using Luminar.TopBar.Models;
using Luminar.UI.Models;
using Prism.Commands;

namespace Luminar.UI.ViewModels.TopToolBar
{
    /// <summary>
    /// The top toolbar's panels menu: it shows and hides the film strip and the right panel, and
    /// follows their visibility and whether the screen offers the menu at all.
    /// </summary>
    public class PanelsVisibilityMenuViewModel : ObservableItem
    {
        private readonly TopToolbarEnabledModel _topToolbarEnabledModel;
        /// <summary>
        /// The flags start false and stay so until the model first raises the matching callback;
        /// nothing reads the model's current state at construction.
        /// </summary>
        private bool _isVisible;
        private bool _isLeftPanelVisible;
        private bool _isRightPanelVisible;
        private DelegateCommand _leftPanelVisibilityCommand;
        private DelegateCommand _rightPanelVisibilityCommand;

        public PanelsVisibilityMenuViewModel(TopToolbarEnabledModel topToolbarEnabledModel, SettingsToolbarEnableModel settingsToolbarEnableModel)
        {
            _topToolbarEnabledModel = topToolbarEnabledModel;
            // Each callback assigns through the property setter, so bound views get a change
            // notification.
            _topToolbarEnabledModel.PanelsViewButtonVisibilityChangedAction += isVisible => IsVisible = isVisible;
            _topToolbarEnabledModel.LeftPanelVisibilityChangedAction += isVisible => IsLeftPanelVisible = isVisible;
            _topToolbarEnabledModel.RightPanelVisibilityChangedAction += isVisible => IsRightPanelVisible = isVisible;
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsLeftPanelVisible
        {
            get => _isLeftPanelVisible;
            set => SetProperty(ref _isLeftPanelVisible, value);
        }

        public bool IsRightPanelVisible
        {
            get => _isRightPanelVisible;
            set => SetProperty(ref _isRightPanelVisible, value);
        }

        /// <summary>
        /// The left panel command drives the film strip through StripePanelIsVisibleChanged; both
        /// commands are built once, cached, and have no can-execute condition.
        /// </summary>
        public DelegateCommand LeftPanelVisibilityCommand => _leftPanelVisibilityCommand ??= new DelegateCommand(_topToolbarEnabledModel.StripePanelIsVisibleChanged);

        public DelegateCommand RightPanelVisibilityCommand => _rightPanelVisibilityCommand ??= new DelegateCommand(_topToolbarEnabledModel.RightPanelIsVisibleChanged);
    }
}
