using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.MVVM;

namespace Common.Animation.ViewModels
{
    /// <summary>
    /// The video or animation mode over the image view: while it is shown, the image view takes
    /// the mode's settings (no compare, no strokes).
    /// </summary>
    public class AnimationViewModel : ObservableItem, INavigateAwareExtended
    {
        private readonly IImageViewModel _imageViewModel;

        public AnimationViewModel(IImageView imageView, bool isVideo)
        {
            ImageView = imageView.OrThrowIfNull(nameof(imageView));
            _imageViewModel = imageView.ViewModel;
            IsVideo = isVideo;
        }

        public IImageView ImageView { get; }

        /// <summary>
        /// True for the video mode, false for the animation mode.
        /// </summary>
        public bool IsVideo { get; }

        public void OnNavigateTo()
        {
            _imageViewModel.LoadControlSettings(new ControlSettings
            {
                ControlType = IsVideo ? NavigationToViewEnum.Video : NavigationToViewEnum.Animation
            });
        }

        public void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            _imageViewModel.ResetControlSettings();
        }
    }
}
