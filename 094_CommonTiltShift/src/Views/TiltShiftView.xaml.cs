using System.Windows.Controls;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.Logics;
using Common.TiltShift.ViewModels;

namespace Common.TiltShift.Views
{
    /// <summary>
    /// The blur filter's tilt-shift mode over the image view.
    /// </summary>
    public partial class TiltShiftView : UserControl
    {
        public TiltShiftView(IImageView imageView)
        {
            InitializeComponent();
            DataContext = new TiltShiftViewModel(imageView, EventContainer.EventInstance.EventAggregator);
        }
    }
}
