namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PluginPanoramaHDRBracketsView.xaml
/// </summary>
public partial class PluginPanoramaHDRBracketsView
{
    public PluginPanoramaHDRBracketsView()
    {
        InitializeComponent();
    }
}
