/*
 * Drives the mask-actions screen. On entry it starts the model's brush session and then loads this
 * mode's control settings into the image view. On exit it finishes the brush session and then
 * resets those settings. The model comes from the global container, and the image view comes from
 * the caller.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Brush;
using Common.ImageView.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.MaskActions.Models;
using Common.MVVM;
using Unity;

namespace Common.MaskActions.ViewModels
{
    public class MaskActionsViewModel : ObservableItem, INavigateAwareExtended
    {
        private readonly MaskActionsModel _maskActionsModel;
        private readonly IImageViewModel _imageViewModel;

        private IImageView _imageView;
        public IImageView ImageView
        {
            get { return _imageView; }
            set { SetProperty(ref _imageView, value); }
        }

        public MaskActionsViewModel(IImageView imageView)
        {
            // The model is resolved from the container rather than taken as a constructor
            // argument.
            _maskActionsModel = IOContainer.Instance.Resolve<MaskActionsModel>();
            // A null image view throws here, before its ViewModel is read on the next line.
            ImageView = imageView.OrThrowIfNull(nameof(imageView));
            _imageViewModel = imageView.ViewModel;
        }

        public void OnNavigateTo()
        {
            _maskActionsModel.OnNavigateTo();
            _imageViewModel.LoadControlSettings(CreateControlSettings());
        }

        private IControlSettings CreateControlSettings()
        {
            // This mode allows quick compare and zoom-on-click but turns split compare off. Null
            // is passed to the ControlSettings constructor.
            return new ControlSettings(null)
            {
                ControlType = NavigationToViewEnum.MaskActions,
                IsCanQuickCompare = true,
                IsCanSplitCompare = false,
                IsCanZoomOnClick = true
            };
        }

        public void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            _maskActionsModel.OnNavigateFrom(destinationMode);
            // The model is finished first and the settings are reset second, in the same order as
            // entry.
            _imageViewModel.ResetControlSettings();
        }
    }
}
