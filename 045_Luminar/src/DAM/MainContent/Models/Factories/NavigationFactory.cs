/*
 * A singleton that creates and hands out the WPF views for the central image area and the side
 * panels, selected by navigation enums. Initialize must run first. It stores the container, loader
 * and activation callback, then builds the view models that later views are bound to. Most views
 * are built once and cached in fields. The single image and picker hand views, and every tool view
 * that wraps the GLImageView, are constructed again on each request around cached view models and
 * one shared GLImageView. A mode with no matching case yields null.
 */
using System;
using System.Windows;
using Common.Brush.Views;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.CloneAndStamp.Views;
using Common.Crop.Views;
using Common.DodgeBurn.Views;
using Common.Erase.Views;
using Common.GLImageView.Views;
using Common.GLImageView.ViewModels;
using Common.Hand.ViewModels;
using Common.Hand.Views;
using Common.ImageView.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Common.LinearGradient.Views;
using Common.Login.Views;
using Common.PlaceCenter.Views;
using Common.RadialGradient.Views;
using Common.SunRays.Views;
using Common.Transform.Views;
using Luminar4.MainContent.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Gallery.Views;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Info.Views;
using Luminar.DAM.Info.ViewModels;
using Luminar.DAM.Library.ViewModels;
using Luminar.DAM.Library.Views;
using Luminar.PreviewImage.Views;
using Luminar.RightPanel.Views;
using Luminar.RightPanel.ViewModels;
using Common.SetOrientation.Views;
using Luminar.Core.Containers;
using Unity;

namespace Luminar.DAM.MainContent.Models.Factories
{
    public class NavigationFactory
    {
		#region Fields
		/// <summary>
		/// Lock object used for the double-checked creation in Instance.
		/// </summary>
		private static readonly object syncRoot = new object();
		private static NavigationFactory _instance;
		/// <summary>
		/// Set by Initialize; the views and view models below read their services from it.
		/// </summary>
		private DAMContainer _container;
		private DAMLoader _loader;

		private FrameworkElement _login;
		private FrameworkElement _libraryView;
		private FrameworkElement _developView;
		private FrameworkElement _infoView;
		private FrameworkElement _galleryView;
		/// <summary>
		/// Holds whichever HandView, single image or picker, was built last, because both methods
		/// overwrite it.
		/// </summary>
		private FrameworkElement _handModule;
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
		private FrameworkElement _previewImage;

		private GalleryViewModel _galleryViewModel;
		private LibraryViewModel _libraryViewModel;
		private HandViewModel _handViewModel;
		/// <summary>
		/// A separate HandViewModel built with picker settings; the single image view uses
		/// _handViewModel instead.
		/// </summary>
		private HandViewModel _pickerViewModel;
		private IContextMenuItemsFactory _imageMenuItemsFactory;
		/// <summary>
		/// One instance shared by every GL-based tool view and by both hand view models.
		/// </summary>
		private GLImageView _glImageView;
		private Action _checkActivationSuccess;
		private GLImageViewModel _glImageViewModel;
		private InfoViewModel _infoViewModel;
		private RightPanelViewModel _developViewModel;
		#endregion

		#region Constructors
		private NavigationFactory()
		{
		}
		#endregion

		#region Properties
		public static NavigationFactory Instance
		{
			get
			{
				// The outer test avoids taking the lock once the instance exists. The inner test
				// stops two threads that both saw null from each creating an instance.
				if (_instance == null)
					lock (syncRoot)
					{
						if (_instance == null)
							_instance = new NavigationFactory();
					}

				return _instance;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// If an argument is null, the method throws ArgumentNullException before InitModules runs,
		/// although fields assigned before that argument stay set.
		/// </summary>
		public void Initialize(DAMContainer container, DAMLoader loader, Action checkActivationSuccess)
		{
			_container = container ?? throw new ArgumentNullException(nameof(container));
			_loader = loader ?? throw new ArgumentNullException(nameof(loader));
			_checkActivationSuccess = checkActivationSuccess ?? throw new ArgumentNullException(nameof(checkActivationSuccess));
			_imageMenuItemsFactory = _container.ContextMenuItemsFactory;

			InitModules();
		}

		/// <summary>
		/// Returns the central view for a mode. For example, asking for Brush twice gives two
		/// different BrushView objects around the same GLImageView, while asking for Crop twice
		/// returns the same CropImageView.
		/// </summary>
		public FrameworkElement GetImageModeView(NavigationToViewEnum mode)
		{
			FrameworkElement result = null;

			switch (mode)
			{
				case NavigationToViewEnum.Trial:
					result = GetTrialView();
					break;
				case NavigationToViewEnum.SingleImageView:
					result = GetSingleImageViewModule();
					break;
				case NavigationToViewEnum.PickerView:
					result = GetPickerModule();
					break;
				case NavigationToViewEnum.Brush:
					_brushModule = new BrushView(GetGLImageView());
					result = _brushModule;
					break;
				case NavigationToViewEnum.LinearMask:
					_gradientMask = new LinearGradientView(GetGLImageView());
					result = _gradientMask;
					break;
				case NavigationToViewEnum.RadialMask:
					_radialMask = new RadialGradientView(GetGLImageView());
					result = _radialMask;
					break;
				case NavigationToViewEnum.Crop:
					// Crop and Transform are cached with ??= and do not take the GLImageView,
					// unlike the tool views around them.
					_cropModule??=new CropImageView();
					result = _cropModule;
					break;
				case NavigationToViewEnum.DodgeBurn:
					_dodgeBurn = new DodgeBurnView(GetGLImageView());
					result = _dodgeBurn;
					break;
				case NavigationToViewEnum.Erase:
					_erase = new EraseView(GetGLImageView());
					result = _erase;
					break;
				case NavigationToViewEnum.CloneAndStamp:
					_cloneAndStamp = new CloneAndStampView(GetGLImageView());
					result = _cloneAndStamp;
					break;
				case NavigationToViewEnum.SunRays:
					_sunRays = new SunRaysView(GetGLImageView());
					result = _sunRays;
					break;
				case NavigationToViewEnum.SetOrientation:
					_setOrientation = new SetOrientationView(GetGLImageView());
					result = _setOrientation;
					break;
				case NavigationToViewEnum.PlaceCenter:
					_placeCenter = new PlaceCenterView(GetGLImageView());
					result = _placeCenter;
					break;
				case NavigationToViewEnum.Transform:
					_transform??=new TransformView();
					result = _transform;
					break;
				case NavigationToViewEnum.Gallery:
					result = GetGalleryView();
					break;
				case NavigationToViewEnum.PreviewImage:
					result = GetPreviewImageView();
					break;
			}

			return result;
		}

		private FrameworkElement GetGalleryView()
		{
			// The view is built once. Its view model normally comes from InitModules but is
			// created here if it is still missing.
			if (_galleryView == null)
            {
				if (_galleryViewModel == null)
                {
					_galleryViewModel=new GalleryViewModel(_container, _loader, _imageMenuItemsFactory);
				}
				_galleryView = new GalleryView(_galleryViewModel);
			}
			return _galleryView;
		}

		private FrameworkElement GetPreviewImageView()
			=> _previewImage ??= new PreviewImageView(_container.PreviewManager,_container.PreviewPredictionService, _imageMenuItemsFactory,_container.RenderManager);

		/// <summary>
		/// Library, Develop and Info views are each created once and cached; any other value
		/// returns null.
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
		/// Gallery mode gets null. Any other mode gets the GalleryViewModel that GetGalleryView
		/// also binds to, created here if it is still missing.
		/// </summary>
		public object GetLeftPanelViewModel(NavigationToViewEnum mode)
		{
			if (mode == NavigationToViewEnum.Gallery)
			{
				return null;
			}

			if (_galleryViewModel == null)
			{
				_galleryViewModel = new GalleryViewModel(_container, _loader, _imageMenuItemsFactory);
			}

			return _galleryViewModel;
		}

		/// <summary>
		/// Creates the view models eagerly so the lazily built views bind to them. The
		/// GalleryViewModel made here overwrites any earlier instance.
		/// </summary>
		private void InitModules()
		{
			_galleryViewModel = new GalleryViewModel(_container, _loader, _imageMenuItemsFactory);
			_developViewModel = new RightPanelViewModel(_container);
			_libraryViewModel = new LibraryViewModel(_container.NodeManager, _container.UIDispatcher);
			_glImageViewModel = new GLImageViewModel(_container.RenderManager, _container.UIDispatcher);
			_infoViewModel = new InfoViewModel(_container.RenderManager, _container.GalleryManager);
		}

		/// <summary>
		/// Passed to the single image settings as their DoubleClickAction.
		/// </summary>
		private void NavigateToGallery() =>
			NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);

		private FrameworkElement GetSingleImageViewModule()
		{
			// The view model is built only once, with zoom on click enabled and an ILayersManager
			// resolved from IOContainer. A new HandView wraps it on every call.
			if (_handViewModel == null)
			{
				var imageViewControlSettings = ControlSettingsHelper.CreateSingleImageViewSettings(NavigateToGallery,true);
				var layerManger = IOContainer.Instance.Resolve<ILayersManager>();

				_handViewModel = new HandViewModel(_container.RenderManager, layerManger, GetGLImageView(),
					imageViewControlSettings, _imageMenuItemsFactory);
			}

			_handModule = new HandView(_handViewModel);
			return _handModule;
		}

		private FrameworkElement GetPickerModule()
		{
			if (_pickerViewModel == null)
			{
				// These settings turn off compare and quick compare and set no double-click
				// action.
				var pickerControlSettings = ControlSettingsHelper.CreatePickerSettings();
				var layerManger = IOContainer.Instance.Resolve<ILayersManager>();

				_pickerViewModel = new HandViewModel(_container.RenderManager, layerManger, GetGLImageView(),
					pickerControlSettings, _imageMenuItemsFactory);
			}

			_handModule = new HandView(_pickerViewModel);
			return _handModule;
		}

		private GLImageView GetGLImageView()
			=> _glImageView ??= new GLImageView(_container.RenderManager) { DataContext = _glImageViewModel };

		private FrameworkElement GetLibraryView()
			=> _libraryView ??= new LibraryView(_libraryViewModel);

		private FrameworkElement GetInfoView()
			=> _infoView ??= new InfoView(_infoViewModel);

		private FrameworkElement GetTrialView()
			=> _login ??= new TrialView(_checkActivationSuccess, false);

		private FrameworkElement GetDevelopView() => _developView ??= new RightPanelView(_developViewModel);
		#endregion
	}
}
