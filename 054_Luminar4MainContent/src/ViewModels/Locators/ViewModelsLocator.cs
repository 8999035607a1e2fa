/*
 * Builds a child Unity container that holds singleton view models for login, gallery, library,
 * right panel, onboarding and crop, and exposes getters that resolve them. Because registrations
 * go to the child, each locator instance owns its own singletons. The crop instrument view model
 * is the one exception: it is registered on the parent container that is passed in. RegisterView
 * also tells Prism's ViewModelLocationProvider which view model to attach to a given view type.
 */
using Common.Core.Interfaces.ImageView;
using Common.Crop.ViewModels;
using Common.Crop.Views;
using Common.Login.ViewModels;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.DAM.Library.ViewModels;
using Luminar4.Instruments.ViewModels.Crop;
using Luminar4.Onboarding.ViewModels;
using Luminar4.RightPanel.ViewModels;
using System.Windows.Controls;
using MVVM = Common.MVVM;
using Prism = Prism.Mvvm;
using Unity;

namespace Luminar4.MainContent.ViewModels.Locators
{
    public class ViewModelsLocator: IRightPanelViewModelsLocator
    {
        private readonly IUnityContainer _container;

        public ViewModelsLocator(IUnityContainer container)
        {
            // Registrations in the child do not reach the parent, but resolves in the child still
            // fall back to the parent's registrations.
            _container = container.CreateChildContainer();

            _container.RegisterSingleton<LoginViewModel>();
            _container.RegisterSingleton<GalleryViewModel>();
            _container.RegisterSingleton<LibraryViewModel>();
            _container.RegisterSingleton<RightPanelViewModel>();
            _container.RegisterSingleton<OnboardingMainViewModel>();

            RegisterView<CropImageView, ICropImageViewModel, CropImageViewModel>(this._container);
            // This goes to the parent container, not the child, so GetCropViewModel reaches it
            // through the child's fallback and shares the instance with anything that resolves it
            // from the parent.
            container.RegisterSingleton<ICropInstrumentViewModel, CropInstrumentViewModel>();
        }

        public OnboardingMainViewModel GetOnboardingMainViewModel()
        {
            return _container.Resolve<OnboardingMainViewModel>();
        }

        public LibraryViewModel GetLibraryViewModel()
        {
            return _container.Resolve<LibraryViewModel>();
        }

        public RightPanelViewModel GetRightPanelViewModel()
        {
            return _container.Resolve<RightPanelViewModel>();
        } 

        public LoginViewModel GetLoginViewModel()
        {
            return _container.Resolve<LoginViewModel>();
        }

        private static void RegisterView<TView, TViewModel>(IUnityContainer container)
            where TView : UserControl
            where TViewModel : MVVM.ObservableItem
        {
            container.RegisterSingleton<TViewModel>();

            Prism.ViewModelLocationProvider.Register<TView>(
                () => container.Resolve<TViewModel>());
        }

        /// <summary>
        /// Registers the view model as a singleton under TFromViewModel and makes Prism return that
        /// same instance for every TView, so all views of that type share one view model.
        /// </summary>
        private static void RegisterView<TView, TFromViewModel, TViewModel>(IUnityContainer container)
             where TView : UserControl
             where TFromViewModel : System.ComponentModel.INotifyPropertyChanged
             where TViewModel : TFromViewModel
        {
            container.RegisterSingleton<TFromViewModel, TViewModel>();

            Prism.ViewModelLocationProvider.Register<TView>(
                () => container.Resolve<TFromViewModel>());
        }

        public ICropInstrumentViewModel GetCropViewModel()
        {
            return _container.Resolve<ICropInstrumentViewModel>();
        }
    }
}
