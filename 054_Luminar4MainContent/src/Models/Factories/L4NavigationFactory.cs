/*
 * Picks the WPF element to show for a navigation target. GetImageModeView switches on the
 * requested mode. Trial, login, single image, picker, preview, onboarding and preview-look views
 * come from helpers on BaseNavigationFactory. Most tool modes build a fresh view around the
 * current image view and store it in a field. Crop, transform and gallery create one instance on
 * first request and hand it back on later calls. A mode without a case yields null.
 */
using System.Windows;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.UI.Navigation;
using Prism.Events;
using Common.PresetsList.Models.Interfaces;
using Common.Core.Interfaces;
using Common.Core.Images.Base;
using Luminar.UI.Events;
using Common.LinearGradient.Views;
using Common.RadialGradient.Views;
using Luminar.DAM.Gallery.Views;
using Luminar.UI.Views.Preview;
using Common.Crop.Views;
using Common.Transform.Views;
using Common.DodgeBurn.Views;
using Common.SunRays.Views;
using Common.SetOrientation.Views;
using Common.PlaceCenter.Views;
using Common.Brush.Views;
using Luminar4.MainContent.Views;

namespace Luminar4.MainContent.Models.Factories
{
    /// <summary>
    /// Adds the tool, mask and gallery views on top of the base factory's navigation views.
    /// </summary>
    public class L4NavigationFactory
        : BaseNavigationFactory
    {
        /// <summary>
        /// Stays null until GetGalleryView first runs, then holds the single gallery instance.
        /// </summary>
        private FrameworkElement _galleryView;
        /// <summary>
        /// These fields down to _previewLook hold the last view built for each mode. Most are
        /// replaced on every navigation to their mode. _cropModule and _transform are assigned only
        /// once.
        /// </summary>
        private FrameworkElement _brushModule;
        private FrameworkElement _gradientMask;
        private FrameworkElement _radialMask;
        private FrameworkElement _cropModule;
        private FrameworkElement _dodgeBurn;
        private FrameworkElement _erase;
        private FrameworkElement _cloneAndStamp;
        private FrameworkElement _sunRays;
        private FrameworkElement _setOrientation;
        private FrameworkElement _placeCenter;
        private FrameworkElement _transform;
        private FrameworkElement _moveTexture;
        private PreviewLookImageView _previewLook;

        /// <summary>
        /// Hands all seven dependencies to the base constructor, reordered to its parameter list.
        /// The _eventAggregator used below is inherited from there.
        /// </summary>
        public L4NavigationFactory(DAMContainer container,
                                   IContextMenuItemsFactory contextMenuItemsFactory,
                                   IViewModelsLocator viewModelsLocator,
                                   IEventAggregator eventAggregator,
                                   ISinglePreviewNotifier previewNotifier,
                                   ILayersManager layersManager,
                                   ISingleImageViewFactory singleImageViewFactory)
            : base(viewModelsLocator, container, eventAggregator, previewNotifier, layersManager,
                contextMenuItemsFactory, singleImageViewFactory)
        {
        }
        
        /// <summary>
        /// Returns the view for mode, or null when no case matches. For example, asking for
        /// CropModule twice returns the same CropImageView both times. Asking for BrushModule twice
        /// returns two different BrushView objects, each built around what GetImageView returned at
        /// that call.
        /// </summary>
        public FrameworkElement GetImageModeView(NavigationToViewEnum mode)
        {
            // Starts as null so unmatched modes fall through to a null result.
            FrameworkElement view = null;

            switch (mode)
            {
                case NavigationToViewEnum.TrialView:
                    view = GetTrialView();
                    break;
                case NavigationToViewEnum.LoginView:
                    view = GetLoginView();
                    break;
                case NavigationToViewEnum.ImageContainer:
                    view = GetSingleImageViewModule();
                    break;
                case NavigationToViewEnum.SizeModule:
                    view = GetPickerModule();
                    break;
                case NavigationToViewEnum.BrushModule:
                    // GetImageView is called on each construction, so a new tool view is tied to
                    // the image view current at navigation time, not an earlier one.
                    _brushModule = new BrushView(GetImageView());
                    view = _brushModule;
                    break;
                case NavigationToViewEnum.GradientMask:
                    _gradientMask = new LinearGradientView(GetImageView());
                    view = _gradientMask;
                    break;
                case NavigationToViewEnum.RadialMask:
                    // Unlike the other mask views, the radial one also receives the inherited
                    // event aggregator.
                    _radialMask = new RadialGradientView(GetImageView(), _eventAggregator);
                    view = _radialMask;
                    break;
                case NavigationToViewEnum.CropModule:
                    // The null-coalescing assignment builds the crop view on the first request
                    // only. Later requests get the same object.
                    view = _cropModule ?? (_cropModule = new CropImageView());
                    break;
                case NavigationToViewEnum.DodgeBurnModule:
                    _dodgeBurn = new DodgeBurnView(null);
                    view = _dodgeBurn;
                    break;
                case NavigationToViewEnum.EraseModule:
                    _erase = null;
                    view = _erase;
                    break;
                case NavigationToViewEnum.CloneAndStampModule:
                    _cloneAndStamp = null;
                    view = _cloneAndStamp;
                    break;
                case NavigationToViewEnum.SunRaysModule:
                    _sunRays = new SunRaysView(GetImageView());
                    view = _sunRays;
                    break;
                case NavigationToViewEnum.SetOrientationModule:
                    _setOrientation = new SetOrientationView(GetImageView());
                    view = _setOrientation;
                    break;
                case NavigationToViewEnum.PlaceCenterModule:
                    _placeCenter = new PlaceCenterView(GetImageView());
                    view = _placeCenter;
                    break;
                case NavigationToViewEnum.TransformModule:
                    // Created once like the crop view, so repeated navigation reuses one
                    // TransformView.
                    view = _transform ?? (_transform = new TransformView());
                    break;
                case NavigationToViewEnum.MoveTextureModule:
                    _moveTexture = new MoveTextureView(GetImageView());
                    view = _moveTexture;
                    break;
                case NavigationToViewEnum.PreviewMasksAndPresetsView:
                    // Kept in a PreviewLookImageView-typed field rather than FrameworkElement,
                    // since the base helper returns that concrete type.
                    _previewLook = GetPreviewLookImageView();
                    view = _previewLook;
                    break;
                case NavigationToViewEnum.GalleryView:
                    view = GetGalleryView();
                    break;
                case NavigationToViewEnum.ImagePreviewView:
                    view = GetPreviewImageView();
                    break;
                case NavigationToViewEnum.OnboardingView:
                    view = GetOnboardingView();
                    break;
                
                // Leaves view null, so callers must expect a null element for these modes.
                default:
                    // don't initialize
                    break;
            }

            return view;
        }

        private FrameworkElement GetGalleryView()
        {
            // Lazily creates the gallery on first use and returns the cached instance afterwards.
            return _galleryView ?? (_galleryView = new GalleryView());
        }
    }
}
