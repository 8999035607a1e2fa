using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library;

/// <summary>
/// Interaction logic for CloudView.xaml
/// </summary>
public partial class CloudView
{
    /// <summary>
    /// Builds the import button and its popup from XAML.
    /// </summary>
    public CloudView()
    {
        InitializeComponent();
    }
}
