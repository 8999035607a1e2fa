using System.ComponentModel;

namespace Common.Crop.ViewModels
{
    /// <summary>
    /// The crop view's view model, as the view models locator registers it for CropImageView.
    /// </summary>
    public interface ICropImageViewModel : INotifyPropertyChanged
    {
    }
}
