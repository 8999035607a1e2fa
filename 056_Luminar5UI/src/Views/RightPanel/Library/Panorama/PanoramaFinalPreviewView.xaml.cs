using Luminar5.UI.Views;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaFinalPreviewView.xaml
/// </summary>
public partial class PanoramaFinalPreviewView
{
    /// <summary>
    /// Only loads the XAML markup.
    /// </summary>
    public PanoramaFinalPreviewView()
    {
        InitializeComponent();
    }
}
