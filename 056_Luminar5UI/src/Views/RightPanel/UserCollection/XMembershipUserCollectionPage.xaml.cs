using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.UserCollection;

/// <summary>
/// Interaction logic for XMembershipUserCollectionPage.xaml
/// </summary>
public partial class XMembershipUserCollectionPage
{
	/// <summary>
	/// Only loads the XAML; this page has no code-behind logic.
	/// </summary>
	public XMembershipUserCollectionPage()
	{
		InitializeComponent();
	}
}
