using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library;

/// <summary>
/// Interaction logic for ExifInfo.xaml
/// </summary>
public partial class ExifInfo
{
    /// <summary>
    /// Builds the file and camera detail fields from XAML.
    /// </summary>
    public ExifInfo()
    {
        InitializeComponent();
    }
}
