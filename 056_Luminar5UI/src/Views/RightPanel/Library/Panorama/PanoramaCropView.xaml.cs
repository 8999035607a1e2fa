using Luminar5.UI.Views.Tools.Crop;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaCropView.xaml
/// </summary>
public partial class PanoramaCropView
{
    /// <summary>
    /// Logic is in the XAML.
    /// </summary>
    public PanoramaCropView()
    {
        InitializeComponent();
    }
}
