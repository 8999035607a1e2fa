using Luminar5.UI.Views;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaHDRBracketsView.xaml
/// </summary>
public partial class PanoramaHDRBracketsView
{
    /// <summary>
    /// Only loads the XAML markup.
    /// </summary>
    public PanoramaHDRBracketsView()
    {
        InitializeComponent();
    }
}
