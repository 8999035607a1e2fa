/*
 * Creates a child Unity container and registers view–view-model pairs in it for the gallery, info,
 * library, crop, login, activation and change-password views. The base-class view-model lookups
 * are then answered from that child. InitViewModels resolves the gallery, info and library view
 * models right after the base setup. Erase is the only instrument type that gets an instance, and
 * the erase and clone-stamp view model getters always return null.
 */
using Common.Core.Interfaces.ImageView;
using Common.Crop.ViewModels;
using Common.Crop.Views;
using Common.Filters.Views.Instruments;
using Common.Infrastructure.Enums;
using Luminar.DAM.Dialogs.Dialogs;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Gallery.Views;
using Luminar.DAM.Info.ViewModels;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.DAM.Library.Enums;
using Luminar.DAM.Library.ViewModels;
using Luminar.DAM.Library.Views;
using Luminar.UI.Navigation;
using Luminar.UI.ViewModels.Account;
using Luminar.UI.Views;
using Luminar.UI.Views.Trial;
using Unity;
using Luminar4.RightPanel.Views;
using System.ComponentModel;

namespace Luminar4.MainContent.ViewModels.Locators
{
    public class L4ViewModelsLocator : BaseViewModelsLocator
    {
        private readonly IUnityContainer _container;

        public L4ViewModelsLocator(IUnityContainer container)
            : base(container)
        {
            // The base receives the parent container. Registrations below go only into this child,
            // and Unity does not make child registrations visible to the parent.
            _container = container.CreateChildContainer();
            // Service
            _container.RegisterSingleton<GalleryViewModel>();

            // View - ViewModel
            RegisterView<GalleryView, GalleryViewModel>(_container);
            RegisterView<InfoView, InfoViewModel>(_container);
            RegisterView<LibraryView, LibraryViewModelBase>(_container);
            RegisterView<CropImageView, ICropImageViewModel, CropImageViewModel>(_container);

            RegisterView<LoginView, AccountLoginViewModel>(_container);
            RegisterView<ActivationWebView, ActivationViewModel>(_container);
            RegisterView<ChangePasswordView, ChangePasswordNotificationViewModel>(_container);

        }

        public override INotifyPropertyChanged GetEraseViewModel()
        {
            return null;
        }

        public override INotifyPropertyChanged GetCloneStampViewModel()
        {
            return null;
        }

        /// <summary>
        /// Only Erase resolves an IInstrument from the child container, so the result depends on
        /// what that container or its parents register. Every other type gives null.
        /// </summary>
        public override IInstrument GetInstrumentViewModel(FilterType instrumentType)
        {
            switch (instrumentType)
            {
                case FilterType.Erase:
                    return _container.Resolve<IInstrument>();
                default:
                    return null;
            }
        }

        public override INotifyPropertyChanged GetGalleryViewModel()
        {
            return _container.Resolve<GalleryViewModel>();
        }

        /// <summary>
        /// The base initialization runs first. The instances resolved afterwards are not kept in
        /// this class.
        /// </summary>
        public override void InitViewModels()
        {
            base.InitViewModels();

            // Left panel viewModels
            GetGalleryViewModel();

            // Right panel viewModels
            _container.Resolve<InfoViewModel>();
            _container.Resolve<LibraryViewModelBase>();
        }
    }
}
