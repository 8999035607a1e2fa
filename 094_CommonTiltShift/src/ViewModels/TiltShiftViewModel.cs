using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Filters.Events;
using Common.Filters.Events.FiltersEvents;
using Common.Filters.Interfaces;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Prism.Events;

namespace Common.TiltShift.ViewModels
{
    /// <summary>
    /// The tilt-shift mode: the image view with the mode's settings while it is shown. The blur
    /// filter whose band is placed comes with TiltShiftModeChanged, which the filter's button
    /// publishes once the mode is shown, and again with TiltShiftChanged when the filter's values
    /// are read again (a slider, undo).
    /// </summary>
    public class TiltShiftViewModel : ObservableItem, INavigateAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _modeChangedToken;
        private readonly SubscriptionToken _changedToken;
        private IFilterModel _filterModel;

        public TiltShiftViewModel(IImageView imageView, IEventAggregator eventAggregator)
        {
            ImageView = imageView;
            _eventAggregator = eventAggregator;
            _modeChangedToken = eventAggregator.GetEvent<TiltShiftModeChanged>().Subscribe(OnFilterChanged, ThreadOption.UIThread);
            _changedToken = eventAggregator.GetEvent<TiltShiftChanged>().Subscribe(OnFilterChanged, ThreadOption.UIThread);
        }

        public IImageView ImageView { get; }

        /// <summary>
        /// The blur filter of the band; null until the mode's button names it.
        /// </summary>
        public IFilterModel FilterModel
        {
            get => _filterModel;
            private set => SetProperty(ref _filterModel, value);
        }

        public void OnNavigateTo(IImageDocument document)
        {
            ImageView.ViewModel?.LoadControlSettings(new ControlSettings
            {
                ControlType = NavigationToViewEnum.TiltShift,
                IsCanQuickCompare = false,
                IsCanCompare = false,
                StartZoomMode = ZoomModeEnum.FitToScreen
            });
        }

        public void OnNavigateFrom()
        {
            _eventAggregator.GetEvent<TiltShiftModeChanged>().Unsubscribe(_modeChangedToken);
            _eventAggregator.GetEvent<TiltShiftChanged>().Unsubscribe(_changedToken);
            ImageView.ViewModel?.ResetControlSettings();
            FilterModel = null;
        }

        private void OnFilterChanged(FilterChangedParameters parameters)
        {
            FilterModel = parameters?.FilterModel;
        }
    }
}
