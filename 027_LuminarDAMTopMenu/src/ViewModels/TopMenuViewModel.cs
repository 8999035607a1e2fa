namespace Luminar.DAM.TopMenu.ViewModels
{
    /// <summary>
    /// The view model of the top menu (TopMenuView), which the top toolbar shows.
    /// </summary>
    public class TopMenuViewModel : MenuViewModelBase
    {
    }
}
