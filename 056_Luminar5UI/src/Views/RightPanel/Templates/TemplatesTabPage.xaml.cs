using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Templates;

/// <summary>
/// Interaction logic for TemplatesTabPage.xaml
/// </summary>
public partial class TemplatesTabPage
{
    /// <summary>
    /// Only loads the XAML; the page has no code-behind logic.
    /// </summary>
    public TemplatesTabPage()
    {
        InitializeComponent();
    }
}
