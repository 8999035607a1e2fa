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
    /// The mode that places the blur filter's centre on the image view; a move of the centre
    /// made elsewhere comes with BlurCenterPointChanged.
    /// </summary>
    public partial class PlaceBlurCenterView : UserControl
    {
        public PlaceBlurCenterView(IImageView imageView)
        {
            InitializeComponent();
            var events = EventContainer.EventInstance.EventAggregator;
            DataContext = new PlaceCenterModeViewModel(imageView, IOContainer.Instance.Resolve<IRenderManager>(),
                NavigationToViewEnum.PlaceBlurCenter, events.GetEvent<PlaceBlurCenterModeChanged>(), events.GetEvent<BlurCenterPointChanged>());
        }
    }
}
