using Luminar5.UI.Views;
using Luminar5.UI.Views.Tools.Crop;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaProjectionView.xaml
/// </summary>
public partial class PanoramaProjectionView
{
    /// <summary>
    /// Layout is defined in the XAML.
    /// </summary>
    public PanoramaProjectionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The panorama is rendered at the size the image area has.
    /// </summary>
    private void OnImageAreaSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        if (DataContext is ViewModels.RightPanel.Library.Panorama.PanoramaProjectionViewModel viewModel)
        {
            viewModel.AvailableWidth = e.NewSize.Width;
            viewModel.AvailableHeight = e.NewSize.Height;
        }
    }
}
