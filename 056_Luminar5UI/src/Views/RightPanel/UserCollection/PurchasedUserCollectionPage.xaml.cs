using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.UserCollection;

/// <summary>
/// Interaction logic for PurchasedUserCollectionPage.xaml
/// </summary>
public partial class PurchasedUserCollectionPage
{
	/// <summary>
	/// Only loads the XAML; this page has no code-behind logic.
	/// </summary>
	public PurchasedUserCollectionPage()
	{
		InitializeComponent();
	}
}
