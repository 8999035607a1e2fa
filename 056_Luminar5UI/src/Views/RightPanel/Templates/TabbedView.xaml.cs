using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Templates;

/// <summary>
/// Interaction logic for TabbedView.xaml
/// </summary>
public partial class TabbedView
{
    /// <summary>
    /// Only loads the XAML; the view has no code-behind logic.
    /// </summary>
    public TabbedView()
    {
        InitializeComponent();
    }
}
