/*
 * Builds and caches the WPF views the main window switches between: one per navigation mode for
 * the image area, and one per mode for the right panel. The gallery, library, info, develop,
 * preview, crop, transform and trial views are created once and reused. Most editing tool views
 * are rebuilt on every request. All GL-based tool views share one GLImageView, created lazily over
 * a view model that InitModules sets up in the constructor, so construction must finish before any
 * view is requested.
 */
using Common.Core.Interfaces;
using Common.FileSaveDialog.Views;
using Common.GLImageView.ViewModels;
using Common.GLImageView.Views;
using Common.Hand.ViewModels;
using Common.Hand.Views;
using Common.ImageView.Models;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Common.Login.Views;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Gallery.Views;
using Luminar.DAM.Info.ViewModels;
using Luminar.DAM.Library.ViewModels;
using Luminar.DAM.Library.Views;
using Luminar.PreviewImage.Models;
using Luminar.PreviewImage.ViewModels;
using Luminar.PreviewImage.Views;
using Luminar4.Instruments.ViewModels;
using Luminar4.Instruments.Views;
using Luminar4.MainContent.Helpers;
using Luminar4.MainContent.ViewModels.Locators;
using Luminar4.Onboarding.Views;
using Luminar4.PresetsList.Views;
using Luminar4.RightPanel.ViewModels;
using Luminar4.RightPanel.Views;
using Prism.Events;
using System.Windows;
using Unity;

namespace Luminar4.MainContent.Models.Factories
{
	public class NavigationFactory
	{
		/// <summary>
		/// Source of the render, preview, task, storage and dispatcher services that the views are
		/// built on.
		/// </summary>
		private readonly DAMContainer _container;

		private FrameworkElement _login;

		private FrameworkElement _libraryView;

		private FrameworkElement _developView;

		private FrameworkElement _infoView;

		private FrameworkElement _galleryView;

		/// <summary>
		/// Holds whichever hand view was built last, single-image or picker.
		/// </summary>
		private FrameworkElement _handModule;

		/// <summary>
		/// The brush, mask and other tool fields are reassigned on every request; only _cropModule
		/// and _transform keep their first instance.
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

		private FrameworkElement _previewImage;

		/// <summary>
		/// The hand view models are built once and reused, but a new HandView is wrapped around
		/// them on every request.
		/// </summary>
		private HandViewModel _handViewModel;

		/// <summary>
		/// Same HandViewModel type as above, but built with picker settings.
		/// </summary>
		private HandViewModel _pickerViewModel;

		private readonly IContextMenuItemsFactory _imageMenuItemsFactory;

		private readonly ViewModelsLocator _viewModelsLocator;

		/// <summary>
		/// The single GL image view shared by the hand, picker and most tool views.
		/// </summary>
		private GLImageView _glImageView;

		private GLImageViewModel _glImageViewModel;

		private InfoViewModel _infoViewModel;

		private PreviewLookImageView _previewLook;

		private RightPanelViewModel _rightPanelViewModel;

		private readonly LibraryViewModel _libraryViewModel;

		private readonly GalleryViewModel _galleryViewModel;

		/// <summary>
		/// The library view model is fetched from the locator once. InitModules runs last because
		/// it reads the container and locator assigned above.
		/// </summary>
		public NavigationFactory(DAMContainer container, GalleryManager galleryManager, IContextMenuItemsFactory contextMenuItemsFactory, ViewModelsLocator viewModelsLocator, GalleryViewModel galleryViewModel, IEventAggregator eventAggregator)
		{
			// Only the container goes through OrThrowIfNull; the other arguments are stored as
			// given.
			_container = container.OrThrowIfNull("container");
			_imageMenuItemsFactory = contextMenuItemsFactory;
			_viewModelsLocator = viewModelsLocator;
			_galleryViewModel = galleryViewModel;
			_libraryViewModel = viewModelsLocator.GetLibraryViewModel();
			InitModules(galleryManager, eventAggregator);
		}

		/// <summary>
		/// Returns null for NoImageView and for any mode without a case. For example, Crop returns
		/// the same CropImageView on every call, while Brush returns a new BrushView over the
		/// shared GL image view each time.
		/// </summary>
		public FrameworkElement GetImageModeView(NavigationToViewEnum mode)
		{
			FrameworkElement result = null;
			switch (mode)
			{
			case NavigationToViewEnum.Trial:
				result = GetTrialView();
				break;
			case NavigationToViewEnum.SingleImageViewer:
				result = GetSingleImageViewModule();
				break;
			case NavigationToViewEnum.Picker:
				result = GetPickerModule();
				break;
			case NavigationToViewEnum.Brush:
				_brushModule = new Common.Brush.Views.BrushView(GetGLImageView());
				result = _brushModule;
				break;
			case NavigationToViewEnum.Gradient:
				_gradientMask = new Common.LinearGradient.Views.LinearGradientView(GetGLImageView());
				result = _gradientMask;
				break;
			case NavigationToViewEnum.Radial:
				_radialMask = new Common.RadialGradient.Views.RadialGradientView(GetGLImageView());
				result = _radialMask;
				break;
			case NavigationToViewEnum.Crop:
				result = (_cropModule ?? (_cropModule = new Common.Crop.Views.CropImageView()));
				break;
			case NavigationToViewEnum.DodgeBurn:
				_dodgeBurn = new Common.DodgeBurn.Views.DodgeBurnView(GetGLImageView());
				result = _dodgeBurn;
				break;
			case NavigationToViewEnum.Erase:
				_erase = new Common.Erase.Views.EraseView(GetGLImageView());
				result = _erase;
				break;
			// ColorMask mode is served by the clone-and-stamp view.
			case NavigationToViewEnum.ColorMask:
				_cloneAndStamp = new Common.CloneAndStamp.Views.CloneAndStampView(GetGLImageView());
				result = _cloneAndStamp;
				break;
			case NavigationToViewEnum.SunRays:
				_sunRays = new Common.SunRays.Views.SunRaysView(GetGLImageView());
				result = _sunRays;
				break;
			case NavigationToViewEnum.SetOrientation:
				_setOrientation = new Common.SetOrientation.Views.SetOrientationView(GetGLImageView());
				result = _setOrientation;
				break;
			case NavigationToViewEnum.PlaceCenter:
				_placeCenter = new Common.PlaceCenter.Views.PlaceCenterView(GetGLImageView());
				result = _placeCenter;
				break;
			case NavigationToViewEnum.Transform:
				result = (_transform ?? (_transform = new Common.Transform.Views.TransformView()));
				break;
			case NavigationToViewEnum.MoveTexture:
				_moveTexture = new Common.Transform.Views.MoveTextureView(GetGLImageView());
				result = _moveTexture;
				break;
			case NavigationToViewEnum.PreviewLook:
				_previewLook = new PreviewLookImageView(GetGLImageView());
				result = _previewLook;
				break;
			case NavigationToViewEnum.Gallery:
				result = GetGalleryView();
				break;
			case NavigationToViewEnum.Preview:
				result = GetPreviewImageView();
				break;
			case NavigationToViewEnum.Onboarding:
				result = GetOnboardingView();
				break;
			case NavigationToViewEnum.NoImageView:
				break;
			}
			return result;
		}

		private FrameworkElement GetOnboardingView()
		{
			return new OnboardingMainView(_viewModelsLocator.GetOnboardingMainViewModel());
		}

		private FrameworkElement GetGalleryView()
		{
			return _galleryView ?? (_galleryView = new GalleryView(_galleryViewModel));
		}

		/// <summary>
		/// Built once; the model and view model take their services from the container.
		/// </summary>
		private FrameworkElement GetPreviewImageView()
		{
			if (_previewImage == null)
			{
				PreviewImageModel model = new PreviewImageModel(_container.PreviewManager, _container.RenderManager, _container.TaskManager, _container.PreviewPredictionService, _container.Storage);
				PreviewImageViewModel viewModel = new PreviewImageViewModel(_imageMenuItemsFactory, _container.RenderManager, _container.UIDispatcher, model);
				_previewImage = new PreviewImageView(viewModel);
			}
			return _previewImage;
		}

		/// <summary>
		/// Returns null for any panel mode other than Library, Develop or Info.
		/// </summary>
		public FrameworkElement GetRightPanelView(NavigationToViewRightPanelEnum mode)
		{
			FrameworkElement result = null;
			switch (mode)
			{
			case NavigationToViewRightPanelEnum.Library:
				result = GetLibraryView();
				break;
			case NavigationToViewRightPanelEnum.Develop:
				result = GetDevelopView();
				break;
			case NavigationToViewRightPanelEnum.Info:
				result = GetInfoView();
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns null in Gallery mode, where GetImageModeView already shows a GalleryView over
		/// this same view model. Every other mode gets that view model.
		/// </summary>
		public GalleryViewModel GetLeftPanelViewModel(NavigationToViewEnum mode)
		{
			if (mode == NavigationToViewEnum.Gallery)
			{
				return null;
			}
			return _galleryViewModel;
		}

		/// <summary>
		/// Creates the GL image and info view models that later views depend on, then fetches and
		/// initialises the right panel view model.
		/// </summary>
		private void InitModules(GalleryManager galleryManager, IEventAggregator eventAggregator)
		{
			_glImageViewModel = new GLImageViewModel(_container.RenderManager, _container.UIDispatcher, eventAggregator);
			_infoViewModel = new InfoViewModel(_container.RenderManager, galleryManager, eventAggregator);
			_rightPanelViewModel = _viewModelsLocator.GetRightPanelViewModel();
			InitDevelopViewModel();
		}

		private void InitDevelopViewModel()
		{
			// If the locator returned no right panel view model, Init is skipped and the develop
			// view later wraps null.
			_rightPanelViewModel?.Init();
		}

		/// <summary>
		/// Passed to the single-image control settings as a callback that navigates to the gallery
		/// module.
		/// </summary>
		private void NavigateToGallery()
		{
			NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
		}

		/// <summary>
		/// The view model is created on first use and then reused; the layers manager comes from
		/// the application IoC container. Each call wraps a new HandView around it and stores that
		/// view in _handModule.
		/// </summary>
		private FrameworkElement GetSingleImageViewModule()
		{
			if (_handViewModel == null)
			{
				ControlSettings controlSettings = ControlSettingsHelper.CreateSingleImageViewSettings(NavigateToGallery, true);
				ILayersManager layersManager = ApplicationEnvironment.IOContainer.Instance.Resolve<ILayersManager>();
				_handViewModel = new HandViewModel(_container.RenderManager, layersManager, GetGLImageView(), controlSettings, _imageMenuItemsFactory);
			}
			_handModule = new HandView(_handViewModel);
			return _handModule;
		}

		/// <summary>
		/// Same pattern as the single-image module, but with picker settings and a separate view
		/// model. Both methods write _handModule, so it holds whichever view was built last.
		/// </summary>
		private FrameworkElement GetPickerModule()
		{
			if (_pickerViewModel == null)
			{
				ControlSettings controlSettings = ControlSettingsHelper.CreatePickerSettings();
				ILayersManager layersManager = ApplicationEnvironment.IOContainer.Instance.Resolve<ILayersManager>();
				_pickerViewModel = new HandViewModel(_container.RenderManager, layersManager, GetGLImageView(), controlSettings, _imageMenuItemsFactory);
			}
			_handModule = new HandView(_pickerViewModel);
			return _handModule;
		}

		/// <summary>
		/// Created lazily; it depends on _glImageViewModel, which InitModules sets in the
		/// constructor.
		/// </summary>
		private GLImageView GetGLImageView()
		{
			return _glImageView ?? (_glImageView = new GLImageView(_container.RenderManager, _glImageViewModel));
		}

		private FrameworkElement GetLibraryView()
		{
			return _libraryView ?? (_libraryView = new LibraryView(_libraryViewModel));
		}

		private FrameworkElement GetInfoView()
		{
			return _infoView ?? (_infoView = new InfoView(_infoViewModel));
		}

		/// <summary>
		/// Trial mode shows a TrialView over the login view model, built once.
		/// </summary>
		private FrameworkElement GetTrialView()
		{
			return _login ?? (_login = new TrialView(_viewModelsLocator.GetLoginViewModel()));
		}

		private FrameworkElement GetDevelopView()
		{
			// Built once over the right panel view model prepared in InitModules.
			return _developView ?? (_developView = new RightPanelView(_rightPanelViewModel));
		}
	}
}
