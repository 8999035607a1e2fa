using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Templates;

/// <summary>
/// Interaction logic for TemplateGroupListPage.xaml
/// </summary>
public partial class TemplateGroupListPage
{
	/// <summary>
	/// Only loads the XAML; the page has no code-behind logic.
	/// </summary>
	public TemplateGroupListPage()
	{
		InitializeComponent();
	}
}
