using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.UserCollection;

/// <summary>
/// Interaction logic for RecentUserCollectionPage.xaml
/// </summary>
public partial class RecentUserCollectionPage
{
	/// <summary>
	/// Only loads the XAML; the page has no code-behind logic.
	/// </summary>
	public RecentUserCollectionPage()
	{
		InitializeComponent();
	}
}
