using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.UserCollection;

/// <summary>
/// Interaction logic for FavoriteUserCollectionPage.xaml
/// </summary>
public partial class FavoriteUserCollectionPage
{
	/// <summary>
	/// Only loads the XAML; the page has no code-behind logic.
	/// </summary>
	public FavoriteUserCollectionPage()
	{
		InitializeComponent();
	}
}
