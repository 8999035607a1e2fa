using Common.MVVM;

namespace Common.HorizonControl.ViewModels
{
    /// <summary>
    /// The view model of the horizon mask's view over the image (the view models locator gives it
    /// to HorizonView; no caller uses a member yet).
    /// </summary>
    public class HorizonViewModel : ObservableItem
    {
    }
}
