/*
 * Base for locators that supply view models to views through a Unity container and Prism's
 * ViewModelLocationProvider. Its constructor registers the GL image view model and the brush view
 * model in the container. InitViewModels resolves the image view model so it is created up front.
 * Subclasses implement the lookup for each page's view model and use the static RegisterView
 * helpers to tie a view type to a singleton view model.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.ViewModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.ViewModels;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Prism.Mvvm;
using Unity;

namespace Luminar.UI.Navigation
{
    public abstract class BaseViewModelsLocator : IViewModelsLocator
    {
        private readonly IUnityContainer _container;

        public abstract IInstrument GetInstrumentViewModel(FilterType instrumentType);
        public abstract INotifyPropertyChanged GetGalleryViewModel();
        public abstract INotifyPropertyChanged GetEraseViewModel();
        public abstract INotifyPropertyChanged GetCloneStampViewModel();
        public abstract INotifyPropertyChanged GetMembershipPageViewModel();
        public abstract INotifyPropertyChanged GetReferralPageViewModel();
        public abstract INotifyPropertyChanged GetExtensionsShopViewModel();
        public abstract INotifyPropertyChanged GetOrderPrintsViewModel();
        public abstract INotifyPropertyChanged GetVideoViewModel();
        public abstract INotifyPropertyChanged GetGenerativeEraseViewModel();
        public abstract INotifyPropertyChanged GetGenerativeSwapViewModel();
        public abstract INotifyPropertyChanged GetGenerativeExpandViewModel();
        public abstract INotifyPropertyChanged GetGuidedTutorialsViewModel();
        public abstract INotifyPropertyChanged GetEducationViewModel();

        public event Action<IDevelopViewModel> DevelopCreated;

        protected BaseViewModelsLocator(IUnityContainer container)
        {
            _container = container;
            // Registered in the constructor, so this exists before any subclass registration or
            // InitViewModels call.
            _container.RegisterSingleton<IImageViewModel, GLImageViewModel>();
            // Registers BrushViewModel as the implementation for both brush interfaces through the
            // RegisterSingletons extension.
            _container.RegisterSingletons<IBrushViewModel, IBrushStateReporter, BrushViewModel>();
        }

        public virtual void InitViewModels()
        {
            // Resolving forces the singleton to be constructed now rather than when a view first
            // asks for it.
            _container.Resolve<IImageViewModel>();
        }

        protected static void RegisterView<TView, TViewModel>(IUnityContainer container)
            where TView : UserControl
            where TViewModel : Common.MVVM.ObservableItem
        {
            // Because this is a singleton registration, every view of type TView gets the same
            // view model instance from the factory on the next line.
            container.RegisterSingleton<TViewModel>();
            ViewModelLocationProvider.Register<TView>(() => container.Resolve<TViewModel>());
        }

        protected static void RegisterView<TView, TFromViewModel, TViewModel>(IUnityContainer container)
            where TView : UserControl
            where TFromViewModel : INotifyPropertyChanged
            where TViewModel : TFromViewModel
        {
            // Registered under TFromViewModel, so the view receives the instance the container
            // maps to that base type or interface.
            container.RegisterSingleton<TFromViewModel, TViewModel>();
            ViewModelLocationProvider.Register<TView>(() => container.Resolve<TFromViewModel>());
        }

        /// <summary>
        /// An event can only be raised inside its declaring class, so subclasses call this after
        /// creating their develop view model. Nothing happens when no handler is attached.
        /// </summary>
        protected void RaiseDevelopCreated(IDevelopViewModel developViewModel)
        {
            DevelopCreated?.Invoke(developViewModel);
        }
    }
}
