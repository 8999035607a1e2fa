/*
 * Builds the place-centre mode's view model from the given image view, a render manager resolved
 * from the Unity container and the shared PlaceCenterModeChanged event, then makes it the view's
 * DataContext.
 */
using System.Windows.Controls;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Filters.Events.FiltersEvents;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.PlaceCenter.ViewModels;
using Unity;

namespace Common.PlaceCenter.Views
{
    /// <summary>
    /// The mode that places a filter's centre (the vignette's subject) on the image view.
    /// </summary>
    public partial class PlaceCenterView : UserControl
    {
        public PlaceCenterView(IImageView imageView)
        {
            InitializeComponent();
            var events = EventContainer.EventInstance.EventAggregator;
            DataContext = new PlaceCenterModeViewModel(imageView, IOContainer.Instance.Resolve<IRenderManager>(),
                NavigationToViewEnum.PlaceCenter, events.GetEvent<PlaceCenterModeChanged>(), null);
        }
    }
}
