/*
 * Maps each navigation target to the WPF element that shows it: the image editor's tool modes,
 * account screens, export pages and learning pages. GetImageModeView switches on
 * NavigationToViewEnum. Most tool modes get a fresh view over GetImageView() on every call, kept
 * in a field that the next call for that mode replaces. Crop, the three generative views, the
 * gallery and the two learning pages are built once and then returned from their field. View
 * models come from the view-models locator; the render manager reaches only the sun rays and
 * studio light views, and the stepless history manager reaches only studio light. Three more
 * methods return web views, each one new per call.
 */
using System.Windows;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Managers;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.UI.Navigation;
using Luminar.UI.Views.Video;
using Luminar5.UI.Views.Extensions.GenErase;
using Prism.Events;

namespace Luminar5.UI.Models.Factories
{
    public class L5NavigationFactory : BaseNavigationFactory
    {
        /// <summary>
        /// Kept here as well as passed to the base, because the erase, clone stamp, generative,
        /// print, tutorial, education, video and web views all take their view models from it.
        /// </summary>
        private readonly IViewModelsLocator _viewModelsLocator;
        /// <summary>
        /// Held only to hand to the views that need them: the render manager goes to SunRaysView
        /// and StudioLightView, and the stepless history manager goes to StudioLightView alone.
        /// </summary>
        private readonly IRenderManager _renderManager;
        private readonly SteplessHistoryManager _steplessHistoryManager;

        /// <summary>
        /// Each field holds the last element built for its mode. Those filled with ??= (gallery,
        /// crop, generative views, tutorials, education) act as caches, so one instance and its
        /// state survive every visit; the others are overwritten by a new view each time their mode
        /// is requested.
        /// </summary>
        private FrameworkElement _galleryView;
        private FrameworkElement _maskActionsModule;
        private FrameworkElement _brushModule;
        private FrameworkElement _gradientMask;
        private FrameworkElement _tiltShift;
        private FrameworkElement _radialMask;
        private FrameworkElement _luminosityMask;
        private FrameworkElement _smartObjectMaskingView;
        private FrameworkElement _animation;
        private FrameworkElement _cropModule;
        private FrameworkElement _erase;
        private FrameworkElement _cloneAndStamp;
        private FrameworkElement _sunRays;
        private FrameworkElement _studioLight;
        private FrameworkElement _placeCenter;
        private FrameworkElement _placeBlurCenter;
        private FrameworkElement _moveTexture;
        private FrameworkElement _genErase;
        /// <summary>
        /// Typed as GenerativeEraseView because swap and expand reuse the erase view type with a
        /// different view model.
        /// </summary>
        private GenerativeEraseView _genSwap;
        private GenerativeEraseView _genXpand;
        private Common.ColorSelection.Views.ColorSelectionView _colorSelectionMask;
        private FrameworkElement _guidedTutorials;
        private FrameworkElement _education;

        /// <summary>
        /// Everything except the render manager and the stepless history manager goes to the base;
        /// the locator is also kept locally.
        /// </summary>
        public L5NavigationFactory(
            IViewModelsLocator viewModelsLocator, 
            IEventAggregator eventAggregator,
            ISingleImageViewFactory singleImageViewFactory, 
            IRenderManager renderManager,
            SteplessHistoryManager steplessHistoryManager,
            IApplicationInfo applicationInfo) : base(
            viewModelsLocator, 
            eventAggregator, 
            singleImageViewFactory, 
            applicationInfo)
        {
            _viewModelsLocator = viewModelsLocator;
            _renderManager = renderManager;
            _steplessHistoryManager = steplessHistoryManager;
        }

        /// <summary>
        /// Returns null for any mode that has no case. Every other case either builds a new
        /// element, returns a cached one, or defers to a helper.
        /// </summary>
        public FrameworkElement GetImageModeView(NavigationToViewEnum mode)
        {
            FrameworkElement output = null;
            switch (mode)
            {
                // The account and licensing screens are built by helper methods outside this
                // class; this switch only routes to them.
                case NavigationToViewEnum.TrialInfo:
                    output = GetTrialView();
                    break;
                case NavigationToViewEnum.LoginRequest:
                    output = GetLoginView();
                    break;
                case NavigationToViewEnum.ChooseLicense:
                    output = GetChooseLicenseView();
                    break;
                case NavigationToViewEnum.SubscriptionOverdue:
                    output = GetSubscriptionOverdueView();
                    break;
                case NavigationToViewEnum.PasswordNotification:
                    output = GetPasswordNotificationView();
                    break;
                // The tools go back to the editor's image view as Develop.
                case NavigationToViewEnum.Develop:
                case NavigationToViewEnum.SingleImageEdit:
                    output = GetSingleImageViewModule();
                    break;
                // The masking panel's settings of a tool's mask: the mask actions over the image.
                case NavigationToViewEnum.MaskingSettings:
                case NavigationToViewEnum.MaskingActions:
                    // Both masking modes share one view type, and a new MaskActionsView is made on
                    // every visit, so each visit gets a new element over the current image view.
                    _maskActionsModule = new Common.MaskActions.Views.MaskActionsView(GetImageView());
                    output = _maskActionsModule;
                    break;
                case NavigationToViewEnum.Brush:
                    _brushModule = new Common.Brush.Views.BrushView(GetImageView());
                    output = _brushModule;
                    break;
                case NavigationToViewEnum.GradientMask:
                    _gradientMask = new Common.LinearGradient.Views.LinearGradientView(GetImageView());
                    output = _gradientMask;
                    break;
                case NavigationToViewEnum.TiltShift:
                    _tiltShift = new Common.TiltShift.Views.TiltShiftView(GetImageView());
                    output = _tiltShift;
                    break;
                case NavigationToViewEnum.RadialGradient:
                    _radialMask = new Common.RadialGradient.Views.RadialGradientView(GetImageView());
                    output = _radialMask;
                    break;
                case NavigationToViewEnum.Color:
                    // Color is the only mask view here that also takes the event aggregator, which
                    // this class inherits.
                    _colorSelectionMask = new Common.ColorSelection.Views.ColorSelectionView(GetImageView(), _eventAggregator);
                    output = _colorSelectionMask;
                    break;
                case NavigationToViewEnum.Luminosity:
                    _luminosityMask = new Common.Luminosity.Views.LuminosityView(GetImageView());
                    output = _luminosityMask;
                    break;
                case NavigationToViewEnum.SmartObject:
                    _smartObjectMaskingView = new Common.SmartObjectBrush.Views.SmartObjectMaskingView(GetImageView());
                    output = _smartObjectMaskingView;
                    break;
                case NavigationToViewEnum.Video:
                    // Video and Animation share one view type and one field. The flag passed to
                    // AnimationView is true for Video and false for Animation, and whichever mode
                    // was opened last owns _animation.
                    _animation = new Common.Animation.Views.AnimationView(GetImageView(), true);
                    output = _animation;
                    break;
                case NavigationToViewEnum.Animation:
                    _animation = new Common.Animation.Views.AnimationView(GetImageView(), false);
                    output = _animation;
                    break;
                case NavigationToViewEnum.Crop:
                    // Crop is the one tool view built without the image view and kept across
                    // visits: the first request creates it, and later requests return the same
                    // instance.
                    output = _cropModule ?? (_cropModule = new Common.Crop.Views.CropImageView());
                    break;
                case NavigationToViewEnum.Erase:
                    // Erase and clone stamp use view types from this assembly and take their view
                    // models from the locator instead of an image view; both are rebuilt on every
                    // visit.
                    _erase = new Views.Modes.L5EraseView(_viewModelsLocator.GetEraseViewModel());
                    output = _erase;
                    break;
                case NavigationToViewEnum.CloneStamp:
                    _cloneAndStamp = new Views.Modes.L5CloneStampView(_viewModelsLocator.GetCloneStampViewModel());
                    output = _cloneAndStamp;
                    break;
                case NavigationToViewEnum.Sunrays:
                    _sunRays = new Common.SunRays.Views.SunRaysView(GetImageView(), _renderManager);
                    output = _sunRays;
                    break;
                case NavigationToViewEnum.StudioLight:
                    _studioLight = new Views.Modes.StudioLightView(GetImageView(),
                        _renderManager, _eventAggregator, _steplessHistoryManager);
                    output = _studioLight;
                    break;
                case NavigationToViewEnum.HorizonControl:
                    // Horizon control is built fresh and not stored in any field.
                    output = new Common.HorizonControl.Views.HorizonView();
                    break; 
                case NavigationToViewEnum.PlaceCenter:
                    _placeCenter = new Common.PlaceCenter.Views.PlaceCenterView(GetImageView());
                    output = _placeCenter;
                    break;
                case NavigationToViewEnum.PlaceBlurCenter:
                    _placeBlurCenter = new Common.PlaceCenter.Views.PlaceBlurCenterView(GetImageView());
                    output = _placeBlurCenter;
                    break;
                case NavigationToViewEnum.MoveTexture:
                    _moveTexture = new LayerTransform.Views.MoveTextureView(GetImageView());
                    output = _moveTexture;
                    break;
                case NavigationToViewEnum.ImagePreview:
                    output = GetPickerModule();
                    break;
                case NavigationToViewEnum.ExportGallery:
                    output = GetGalleryView();
                    break;
                case NavigationToViewEnum.ExportOnlyVideo:
                    output = GetVideoView();
                    break;
                case NavigationToViewEnum.GenerativeEraseView:
                    // The three generative modes each cache their own GenerativeEraseView,
                    // differing only in the view model (erase, swap or expand). The view model is
                    // fetched from the locator only while the field is still null.
                    _genErase ??= new GenerativeEraseView(_viewModelsLocator.GetGenerativeEraseViewModel());
                    output = _genErase;
                    break;
                case NavigationToViewEnum.GenerativeSwapView:
                    _genSwap ??= new GenerativeEraseView(_viewModelsLocator.GetGenerativeSwapViewModel());
                    output = _genSwap;
                    break;
                case NavigationToViewEnum.OrderPrint:
                    // The print ordering view is created anew on each request and not cached.
                    output = new Sydalin.DAM.Gallery.Views.OrderPrintsView(_viewModelsLocator.GetOrderPrintsViewModel());
                    break;
                case NavigationToViewEnum.GenerativeExpandView:
                    _genXpand ??= new GenerativeEraseView(_viewModelsLocator.GetGenerativeExpandViewModel());
                    output = _genXpand;
                    break;
                // The modules that the catalogue's Tutorials and Learn Photography sections name
                // (MarketplaceSectionNodeModel): the guided tutorials' page and the learning page.
                case NavigationToViewEnum.VideoTutorials:
                    // ??= inside the assignment fills the cache on first use and yields the cached
                    // element on every later request.
                    output = _guidedTutorials ??= new Luminar.GuidedTutorial.Views.GuidedTutorialGalleryView(_viewModelsLocator.GetGuidedTutorialsViewModel());
                    break;
                case NavigationToViewEnum.SharePortfolio:
                    output = _education ??= new Sydalin.DAM.Gallery.Views.EducationView(_viewModelsLocator.GetEducationViewModel());
                    break;
            }
            return output;
        }

        /// <summary>
        /// Each of the three web-page getters builds a new WebView per call over the locator's view
        /// model for that page, so no page view is cached here.
        /// </summary>
        public IView GetMembershipPageView()
        {
            return new Views.WebView(_viewModelsLocator.GetMembershipPageViewModel());
        }

        public IView GetReferralPageView()
        {
            return new Views.WebView(_viewModelsLocator.GetReferralPageViewModel());
        }

        public IView GetExtensionsShopView()
        {
            return new Views.WebView(_viewModelsLocator.GetExtensionsShopViewModel());
        }

        /// <summary>
        /// Creates the gallery lazily on the first export-gallery request and returns the same
        /// instance after that.
        /// </summary>
        private FrameworkElement GetGalleryView()
        {
            return _galleryView ?? (_galleryView = new Luminar.DAM.Gallery.Views.GalleryView());
        }
        /// <summary>
        /// Unlike the gallery, the export video view is rebuilt each time with the locator's video
        /// view model.
        /// </summary>
        private FrameworkElement GetVideoView()
        {
            return new VideoView(_viewModelsLocator.GetVideoViewModel());
        }

    }
}
