using System.Windows.Input;

namespace Common.GLImageView.ViewModels
{
    /// <summary>
    /// The colour picker popup that follows the pointer over the image.
    /// </summary>
    public interface IPickerViewModel
    {
        void NavigateTo();

        void ShowPopup();

        void HidePopup();

        void StartUpdate();

        void StopUpdate();

        void UpdatePickerPosition(MouseEventArgs args);
    }
}
