/*
 * Base class for navigation factories that hand out the views shown as application pages.
 * Activation, subscription-overdue and password-change views are created once and reused, while
 * login and license views are new on every call, with the login type chosen by whether the
 * application is the Chinese version. The single-image and picker modules each keep one
 * HandViewModel, built on first request around an image view from the injected factory, but wrap
 * it in a new HandView each time. Gallery view-model lookup and view-model initialization pass
 * straight through to the injected locator.
 */
using System.ComponentModel;
using Common.Core.DataModels;
using Common.Core.Images.Base;
using Common.Core.Interfaces.ImageView;
using Common.Hand.ViewModels;
using Common.Hand.Views;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.UI.Helpers;
using Luminar.UI.Views.Trial;
using Prism.Events;
using System.Windows;
using Luminar.UI.Views;
using Common.ImageView.Models;
using Luminar4.MainContent.Helpers;

namespace Luminar.UI.Navigation
{
    public abstract class BaseNavigationFactory
    {
        private readonly IViewModelsLocator _viewModelsLocator;
        protected readonly IEventAggregator _eventAggregator;
        private ActivationWebView _activationView;
        private SubscriptionOverdueView _subscriptionOverdueView;
        private ChangePasswordView _passwordNotificationView;
        /// <summary>
        /// Built on the first GetSingleImageViewModule call and reused for every later HandView.
        /// </summary>
        private HandViewModel _handViewModel;
        private readonly ISingleImageViewFactory _singleImageViewFactory;
        private readonly IApplicationInfo _applicationInfo;
        /// <summary>
        /// Both module getters overwrite this field, so it refers only to the most recently created
        /// HandView.
        /// </summary>
        private HandView _handModule;
        private HandViewModel _pickerViewModel;

        protected BaseNavigationFactory(IViewModelsLocator viewModelsLocator,
                                        IEventAggregator eventAggregator,
                                        ISingleImageViewFactory singleImageViewFactory,
                                        IApplicationInfo applicationInfo)
        {
            _viewModelsLocator = viewModelsLocator;
            _eventAggregator = eventAggregator;
            _singleImageViewFactory = singleImageViewFactory;
            _applicationInfo = applicationInfo;
        }

        public void InitViewModels()
        {
            _viewModelsLocator.InitViewModels();
        }

        public INotifyPropertyChanged GetStripeViewModel()
        {
            return _viewModelsLocator.GetGalleryViewModel();
        }

        protected IImageView GetImageView()
        {          
            return _singleImageViewFactory.GetSingleImageView();
        }

        protected FrameworkElement GetTrialView()
        {
            // ??= creates the view on the first call and returns that same instance afterwards.
            return _activationView ??= new ActivationWebView();
        }

        protected FrameworkElement GetSubscriptionOverdueView()
        {
            return _subscriptionOverdueView ??= new SubscriptionOverdueView();
        }
        
        protected FrameworkElement GetLoginView()
        {
            if (_applicationInfo.IsChineseVersion)
            {
                return new LoginViewCN();
            }

            return new LoginView();
        }
        
        protected FrameworkElement GetChooseLicenseView()
        {
            return new LicensesView();
        }

        protected FrameworkElement GetPasswordNotificationView()
        {
            return _passwordNotificationView ??= new ChangePasswordView();
        }

        protected FrameworkElement GetSingleImageViewModule()
        {            
            if (_handViewModel == null)
            {
                // The settings receive the gallery navigation command's Execute delegate, taken
                // from the DAM command mediator, along with true. This lookup runs only once, when
                // the view model is first created.
                ControlSettings controlSettings = ControlSettingsHelper.CreateSingleImageViewSettings(
                    CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().GalleryCommands.NavigateToGalleryView.ToDelegateCommand().Execute, true);
                _handViewModel = new HandViewModel(GetImageView(), _eventAggregator, controlSettings);
            }

            // A fresh HandView wraps the cached view model on each call, so several views can
            // share one view model's state.
            _handModule = new HandView(_handViewModel);
            return _handModule;
        }

        protected FrameworkElement GetPickerModule()
        {
            if (_pickerViewModel == null)
            {                
                // The picker uses its own settings and its own view model, separate from the
                // single-image one.
                ControlSettings settings = ControlSettingsHelper.CreatePickerSettings();
                _pickerViewModel = new HandViewModel(GetImageView(), _eventAggregator, settings);
            }

			_handModule = new HandView(_pickerViewModel);
			return _handModule;
		}
    }
}
