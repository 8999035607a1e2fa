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
}
