using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.UserCollection;

/// <summary>
/// Логика взаимодействия для UserCollectionPage.xaml
/// </summary>
public partial class UserCollectionPage
{
    /// <summary>
    /// Only loads the XAML; the page has no code-behind logic.
    /// </summary>
    public UserCollectionPage()
    {
        InitializeComponent();
    }
}
