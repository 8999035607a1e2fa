namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaTrimView.xaml
/// </summary>
public partial class PanoramaTrimView
{
    public PanoramaTrimView()
    {
        InitializeComponent();
    }
}
