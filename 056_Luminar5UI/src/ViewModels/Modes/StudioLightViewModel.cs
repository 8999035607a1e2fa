using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Managers;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.EventArgs;
using Common.MVVM;
using Luminar.Filters.ViewModels;
using Prism.Events;

namespace Luminar5.UI.ViewModels.Modes
{
    /// <summary>
    /// The studio light mode: the image view, with a spot over it for each light that is on. The
    /// lights come from the tool's StudioLightEvents.Initializing; when a light is switched on or
    /// off (LightSpotChanged) the spots are drawn again from the same lights, and the light that was
    /// switched on is chosen. A new spot starts at the middle of the spots area.
    /// </summary>
    public class StudioLightViewModel : ObservableItem
    {
        private IEnumerable<object> _lights = Enumerable.Empty<object>();
        private StudioLightSpotViewModel _selectedLightSpot;
        private Size _areaSize;

        public StudioLightViewModel(IImageView imageView, IRenderManager renderManager, IEventAggregator eventAggregator, SteplessHistoryManager steplessHistoryManager)
        {
            ImageView = imageView;
            eventAggregator.GetEvent<StudioLightEvents.Initializing>().Subscribe(OnInitializing);
            eventAggregator.GetEvent<StudioLightEvents.LightSpotChanged>().Subscribe(OnLightSpotChanged);
        }

        public IImageView ImageView { get; }

        public ObservableCollection<StudioLightSpotViewModel> LightSpots { get; } = new ObservableCollection<StudioLightSpotViewModel>();

        public StudioLightSpotViewModel SelectedLightSpot
        {
            get => _selectedLightSpot;
            set => SetProperty(ref _selectedLightSpot, value);
        }

        /// <summary>
        /// The spots area's size: the spots keep their place relative to it when it changes.
        /// </summary>
        public void SetAreaSize(Size size)
        {
            foreach (var spot in LightSpots)
            {
                spot.Position = _areaSize.Width > 0 && _areaSize.Height > 0
                    ? new Point(spot.Position.X * size.Width / _areaSize.Width, spot.Position.Y * size.Height / _areaSize.Height)
                    : GetMiddle(size);
            }

            _areaSize = size;
        }

        private void OnInitializing(StudioLightInitializingEventArgs args)
        {
            _lights = args?.LightSpots ?? Enumerable.Empty<object>();
            UpdateLightSpots();
            SelectedLightSpot = LightSpots.FirstOrDefault(x => x.IsSelected) ?? LightSpots.FirstOrDefault();
        }

        private void OnLightSpotChanged(LightSpotChangedEventArgs args)
        {
            UpdateLightSpots();

            if (args.IsVisible)
            {
                SelectedLightSpot = LightSpots.FirstOrDefault(x => x.Index == args.Index);
            }
            else if (!LightSpots.Contains(SelectedLightSpot))
            {
                SelectedLightSpot = LightSpots.FirstOrDefault();
            }
        }

        /// <summary>
        /// A spot for each light: the spots of lights still there keep their place.
        /// </summary>
        private void UpdateLightSpots()
        {
            var spots = _lights.Select((light, i) =>
                LightSpots.FirstOrDefault(x => ReferenceEquals(x.Light, light)) ?? CreateSpot(light, i)).ToList();

            LightSpots.Clear();
            foreach (var spot in spots)
            {
                spot.IsSelected = (spot.Light as LightViewModel)?.IsSelected ?? false;
                LightSpots.Add(spot);
            }
        }

        private StudioLightSpotViewModel CreateSpot(object light, int position)
        {
            var index = (light as LightViewModel)?.Index ?? position;
            return new StudioLightSpotViewModel(light, index) { Position = GetMiddle(_areaSize) };
        }

        private static Point GetMiddle(Size size) => new Point(size.Width / 2, size.Height / 2);
    }
}
