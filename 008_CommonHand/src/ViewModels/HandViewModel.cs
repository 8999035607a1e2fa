/*
 * Prepares the shared image view for hand mode. It loads control settings into the view's image
 * view model, hides the mask, and hands navigation to a HandModel, which turns on toolbar buttons.
 * There are two entry paths. OnNavigateTo serves in-editor navigation and also builds context menu
 * items. OnFullScreenNavigateTo serves the full-screen window and also shows the render manager's
 * current-zoom image. OnNavigateFrom resets the control settings and tells the model it is
 * leaving.
 */
using Common.Infrastructure.MenuItems;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.ImageView.Models;
using Common.MVVM;
using System.Windows;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Views;
using Common.Hand.Models;
using Common.Infrastructure.Enums;
using Prism.Events;


namespace Common.Hand.ViewModels
{
    public class HandViewModel: ObservableItem, INavigateAware
    {
      private readonly IContextMenuItemsFactory _imageMenuItemsFactory;        
      private readonly IControlSettings _controlSettings;
      private readonly HandModel _moveModel;
      private readonly IRenderManager _renderManager;
      private BitmapSource _image;
      private List<ICommonMenuItem> _imageMenuItems;
      private Common.GLImageView.Views.GLImageView _imageView;
      private readonly IImageViewModel _imageViewModel;

      public List<ICommonMenuItem> ImageMenuItems
      {
        get => _imageMenuItems;
        set
        {
          // Comparison is by reference: assigning the same list instance raises no change, and
          // edits inside the list are never announced.
          if (_imageMenuItems == value)
            return;
          _imageMenuItems = value;
          RaisePropertyChanged(() => this.ImageMenuItems);
        }
      }

      /// <summary>
      /// The image view and render manager are required, and the view's DataContext must be an
      /// IImageViewModel, or the cast throws InvalidCastException. Settings and the menu factory
      /// may be null: settings are then built on demand and the menu items stay null.
      /// </summary>
      public HandViewModel(IRenderManager renderManager, ILayersManager layersManager, Common.GLImageView.Views.GLImageView imageView,
          IControlSettings settings = null, IContextMenuItemsFactory imageMenuItemsFactory = null)
        {
            _imageMenuItemsFactory = imageMenuItemsFactory;            
            ImageView = imageView ?? throw new ArgumentNullException(nameof(imageView));
            _renderManager = renderManager ?? throw new ArgumentNullException(nameof(renderManager));
            _controlSettings = settings;
            _imageViewModel = (IImageViewModel)imageView.DataContext;
            _moveModel = new HandModel(layersManager);
        }

      /// <summary>
      /// The navigation factory's form, over the editor's one image view (a GLImageView): no
      /// layers manager sets a mode layout, and the toolbar events go through the given aggregator.
      /// </summary>
      public HandViewModel(IImageView imageView, IEventAggregator eventAggregator, IControlSettings settings)
        {
            // The cast throws InvalidCastException if the given view is not a GLImageView. The
            // view model here comes from the view's ViewModel property rather than its
            // DataContext.
            ImageView = (Common.GLImageView.Views.GLImageView)imageView;
            _controlSettings = settings;
            _imageViewModel = imageView.ViewModel;
            _moveModel = new HandModel(eventAggregator);
        }

      public BitmapSource Image
        {
            get => _image;
            set
            {
                if (_image == value)
                    return;

                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public Common.GLImageView.Views.GLImageView ImageView
        {
            get => _imageView;
            set
            {
                if (_imageView == value)
                    return;

                _imageView = value;
                RaisePropertyChanged(() => ImageView);
            }
        }

        private void Init(IControlSettings settings)
        {
            _imageViewModel.LoadControlSettings(settings??CreateControlSettings());
        }

        public void OnFullScreenNavigateTo(IImageDocument document)
        {
            // A null document leaves the view and its settings untouched.
            if(document == null)
                return;

            // Fresh defaults are always built here, even if settings were passed to the
            // constructor.
            _imageViewModel.LoadControlSettings(CreateControlSettings());
            
            // The original zoom only serves as a presence check; the image shown is taken from the
            // current zoom.
            if(_renderManager.GetImageOriginalZoom() != null)
                this.Image = _renderManager.GetImageCurrentZoom().Image;

            _imageViewModel.IsMaskVisible = false;
        }

        public void OnNavigateTo(IImageDocument document)
        {
          // This is null when no menu factory was given.
          ImageMenuItems = _imageMenuItemsFactory?.GetContextMenuItems();
            // Settings from the constructor take precedence; otherwise defaults are built.
            _imageViewModel.LoadControlSettings(_controlSettings??CreateControlSettings());
            _imageViewModel.IsMaskVisible = false;
            // The model runs last, so the toolbar buttons are enabled only after the image view is
            // configured.
            _moveModel.NavigateTo(document);
        }

        private IControlSettings CreateControlSettings()
        {
            // The defaults take the control type from the module NavigationManager reports at call
            // time, and both compare options are allowed.
            return new ControlSettings
            {
                ControlType = NavigationManager.Instance.GetCurrentModule(),
                IsCanQuickCompare = true,
                IsCanCompare = true
            };
        }

        public void OnNavigateFrom()
        {
            // This undoes the settings loaded by either navigate method before the model's leave
            // step.
            _imageViewModel.ResetControlSettings();            
            _moveModel.NavigateFrom();
        }
      
    }
}
