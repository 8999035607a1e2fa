/*
 * Registers the editor's view models and views in a Unity container and hands them out on request.
 * The constructor does all registration before any lookup, so singleton registrations already
 * apply to the first Resolve. Each getter then resolves one fixed type: singletons return the
 * shared instance, and types registered without a lifetime, such as VideoViewModel, return a fresh
 * one. GetInstrumentViewModel maps four instrument filter types to their view models.
 * InitViewModels builds the gallery, develop and library view models up front and announces the
 * develop one.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.ViewModels;
using Luminar.DAM.Core.Extensions.Generative;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Gallery.ViewModels;
using Luminar.DAM.Gallery.Views;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.UI.Navigation;
using Luminar.UI.ViewModels.Account;
using Luminar.UI.ViewModels.Trial;
using Luminar.UI.ViewModels.Video;
using Luminar.UI.Views;
using Luminar.UI.Views.Trial;
using Luminar5.UI.ViewModels.Generative;
using Luminar5.UI.ViewModels.LeftPanel;
using Luminar5.UI.ViewModels.LeftPanel.Layers;
using Luminar5.UI.ViewModels.Modes;
using Luminar5.UI.ViewModels.RightPanel;
using Luminar5.UI.ViewModels.RightPanel.Instruments;
using Luminar5.UI.ViewModels.RightPanel.Instruments.CloneStamp;
using Luminar5.UI.ViewModels.RightPanel.Instruments.Erase;
using Luminar5.UI.ViewModels.RightPanel.Library;
using Luminar5.UI.ViewModels.RightPanel.Library.Generative;
using Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;
using Luminar5.UI.ViewModels.RightPanel.Masking;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Container;
using Luminar5.UI.ViewModels.RightPanel.Templates;
using Luminar5.UI.ViewModels.WebPromo;
using Luminar5.UI.Views.LeftPanel;
using Luminar5.UI.Views.RightPanel;
using Luminar5.UI.Views.RightPanel.Library;
using Luminar5.UI.Views.RightPanel.Library.HdrMerge;
using Luminar5.UI.Views.RightPanel.Library.Panorama;
using Luminar5.UI.Views.RightPanel.Masking;
using Luminar5.UI.Views.RightPanel.Templates;
using Unity;
using System.ComponentModel;
using Common.Crop.ViewModels;
using Common.HorizonControl.ViewModels;
using Common.Crop.Views;
using Common.HorizonControl.Views;
using Common.Core.Interfaces.ImageView;
using ReferralViewModel = Luminar.UI.ViewModels.ReferralProgramViewModel;

namespace Luminar5.UI.ViewModels.Locators
{
    public class L5ViewModelsLocator : BaseViewModelsLocator
    {
        /// <summary>
        /// Kept for all later Resolve calls; the same container is passed to the base and to every
        /// RegisterView call.
        /// </summary>
        private readonly IUnityContainer _container;

        public L5ViewModelsLocator(IUnityContainer container) : base(container)
        {
            // The base constructor has already received the argument by the time this line runs.
            _container = container.OrThrowIfNull(nameof(container));
            // Singleton, so GetGalleryViewModel and the eager resolve in InitViewModels yield the
            // same instance.
            _container.RegisterSingleton<GalleryViewModel>();

            RegisterRightPanelViewModels();
            RegisterSingletons();
            RegisterViews();

            _container.RegisterSingleton<MembershipViewModel>();
            _container.RegisterSingleton<ReferralViewModel>();
            // RegisterType without a lifetime manager is transient in Unity, so each
            // GetVideoViewModel call builds a new VideoViewModel.
            _container.RegisterType<VideoViewModel>();
            _container.RegisterSingleton<PanoramaImageViewModel>();
            _container.RegisterSingleton<Luminar.GuidedTutorial.ViewModels.GuidedTutorialGalleryViewModel>();
            _container.RegisterSingleton<Luminar.UI.ViewModels.EducationViewModel>();
            _container.RegisterSingletons<IGenerativeBrushStateReporter, IGenerativeBrushViewModel, GenerativeBrushViewModel>();
        }

        /// <inheritdoc />
        public override IInstrument GetInstrumentViewModel(FilterType instrumentType)
        {
            switch (instrumentType)
            {
                // The case labels are FilterTypeL5 values cast to FilterType, so callers pass the
                // L5 value converted the same way; for example, FilterTypeL5.FilterTypeCrop yields
                // the singleton L5CropInstrumentViewModel.
                case (FilterType)FilterTypeL5.FilterTypeLayerPanel:
                    return _container.Resolve<LayerInstrumentViewModel>();
                case (FilterType)FilterTypeL5.FilterTypeCrop:
                    return _container.Resolve<L5CropInstrumentViewModel>();
                case (FilterType)FilterTypeL5.FilterTypeRecomposition:
                    return _container.Resolve<EraseInstrumentViewModel>();
                case (FilterType)FilterTypeL5.FilterTypeCustomBrush:
                    return _container.Resolve<CloneStampInstrumentViewModel>();
            }

            // Any instrument type not matched above returns null, so callers must check for it.
            return null;
        }

        /// <inheritdoc />
        public override INotifyPropertyChanged GetGalleryViewModel()
        {
            return _container.Resolve<GalleryViewModel>();
        }

        public override void InitViewModels()
        {
            // Base initialisation runs first, before any of this class's view models are created.
            base.InitViewModels();
            // The result is discarded; the call only forces the gallery singleton to be
            // constructed now.
            this.GetGalleryViewModel();
            var developViewModel = _container.Resolve<L5DevelopViewModel>();
            // Init runs before RaiseDevelopCreated, so whatever handles that notification receives
            // an initialised view model.
            developViewModel.Init();
            RaiseDevelopCreated(developViewModel);
            // Resolved only for the side effect of construction; LibraryViewModel and
            // LibraryRightPanelViewModel are singletons, so the instances built here are the ones
            // later lookups return.
            _container.Resolve<CloudLibraryViewModel>();
            _container.Resolve<LibraryViewModel>();
            _container.Resolve<LibraryRightPanelViewModel>();
        }

        /// <inheritdoc />
        public override INotifyPropertyChanged GetEraseViewModel()
        {
            // Same singleton as registered in RegisterSingletons, so repeated calls share state.
            return _container.Resolve<L5EraseViewModel>();
        }

        /// <inheritdoc />
        public override INotifyPropertyChanged GetCloneStampViewModel()
        {
            return _container.Resolve<L5CloneStampViewModel>();
        }

        #region GenerativeErase

        /// <inheritdoc />
        public override INotifyPropertyChanged GetGenerativeEraseViewModel()
        {
            // The three generative view models and their GenerativeEraseModel, GenerativeSwapModel
            // and GenerativeExpandModel counterparts are all singletons, so each getter returns
            // one shared instance.
            return _container.Resolve<GenerativeEraseViewModel>();
        }

        public override INotifyPropertyChanged GetGenerativeSwapViewModel()
        {
            return _container.Resolve<GenerativeSwapViewModel>();
        }

        public override INotifyPropertyChanged GetGenerativeExpandViewModel()
        {
            return _container.Resolve<GenerativeExpandViewModel>();
        }
        #endregion GenerativeErase

        /// <inheritdoc />
        public override INotifyPropertyChanged GetMembershipPageViewModel()
        {
            // MembershipViewModel and ReferralViewModel are singletons registered in the
            // constructor, so these pages keep their state between openings.
            return _container.Resolve<MembershipViewModel>();
        }

        /// <inheritdoc />
        public override INotifyPropertyChanged GetReferralPageViewModel()
        {
            return _container.Resolve<ReferralViewModel>();
        }

        /// <summary>
        /// The extensions shop is the content store page (its web client is the shop's); it is
        /// not registered, so each opening gets a page that notes the extensions installed then.
        /// </summary>
        public override INotifyPropertyChanged GetExtensionsShopViewModel()
        {
            return _container.Resolve<Luminar.UI.ViewModels.CreativeLibraryViewModel>();
        }

        /// <inheritdoc />
        public override INotifyPropertyChanged GetOrderPrintsViewModel()
        {
            return _container.Resolve<Luminar.DAM.Gallery.VIewModels.OrderPrintsViewModel>();
        }

        public override INotifyPropertyChanged GetVideoViewModel()
        {
            return _container.Resolve<VideoViewModel>();
        }

        public override INotifyPropertyChanged GetGuidedTutorialsViewModel()
        {
            // GuidedTutorialGalleryViewModel and EducationViewModel are constructor singletons, so
            // these two getters return one instance each.
            return _container.Resolve<Luminar.GuidedTutorial.ViewModels.GuidedTutorialGalleryViewModel>();
        }

        public override INotifyPropertyChanged GetEducationViewModel()
        {
            return _container.Resolve<Luminar.UI.ViewModels.EducationViewModel>();
        }

        /// <summary>
        /// Called from the constructor before RegisterSingletons and RegisterViews; InitViewModels
        /// relies on these registrations so that the library instances it resolves eagerly are the
        /// ones later lookups return.
        /// </summary>
        private void RegisterRightPanelViewModels()
        {
            _container.RegisterSingleton<LibraryViewModel>();
            _container.RegisterSingleton<LibraryRightPanelViewModel>();
        }

        /// <summary>
        /// AddNewLayerViewModel is a singleton, so its constructor, and with it the OverlaysChanged
        /// subscription, runs at most once per container. HdrMergeModel and the three generative
        /// models likewise get one instance per container.
        /// </summary>
        private void RegisterSingletons()
        {
            _container.RegisterSingleton<HdrMergeModel>();

            _container.RegisterSingleton<LayersViewModel>();
            _container.RegisterSingleton<AddNewLayerViewModel>();

            _container.RegisterSingleton<L5EraseViewModel>();
            _container.RegisterSingleton<L5CloneStampViewModel>();

            _container.RegisterSingleton<CloneStampControlsViewModel>();
            _container.RegisterSingleton<L5CropInstrumentViewModel>();
            _container.RegisterSingleton<EraseInstrumentViewModel>();
            _container.RegisterSingleton<CloneStampInstrumentViewModel>();

            _container.RegisterSingleton<GenerativeEraseViewModel>();
            _container.RegisterSingleton<GenerativeSwapViewModel>();
            _container.RegisterSingleton<GenerativeExpandViewModel>();

            _container.RegisterSingleton<GenerativeEraseModel>();
            _container.RegisterSingleton<GenerativeSwapModel>();
            _container.RegisterSingleton<GenerativeExpandModel>();
        }

        /// <summary>
        /// Pairs each view type with a view-model type through the base class's RegisterView,
        /// grouped by workspace, right panel, account screens, panorama and HDR merge.
        /// </summary>
        private void RegisterViews()
        {
            //Main Workspace
            RegisterView<GalleryView, GalleryViewModel>(_container);

            // RightPanel
            RegisterView<DevelopView, L5DevelopViewModel>(_container);

            RegisterView<TemplatesView, PresetsTabViewModel>(_container);

            RegisterView<LibraryView, LibraryViewModel>(_container);
            RegisterView<LibraryRightPanelView, LibraryRightPanelViewModel>(_container);

            // The three-argument form also names ICropImageViewModel alongside the concrete
            // CropImageViewModel.
            RegisterView<CropImageView, ICropImageViewModel, CropImageViewModel>(_container);
            RegisterView<HorizonView, HorizonViewModel>(_container);

            RegisterView<LoginView, AccountLoginViewModel>(_container);
            RegisterView<LoginViewCN, AccountCNLoginViewModel>(_container);
            RegisterView<ActivationWebView, ActivationViewModel>(_container);
            RegisterView<SubscriptionOverdueView, SubscriptionOverdueViewModel>(_container);
            RegisterView<ChangePasswordView, ChangePasswordNotificationViewModel>(_container);
            RegisterView<LicensesView, ChooseLicenseViewModel>(_container);

            RegisterView<OverlaysView, OverlaysViewModel>(_container);
            RegisterView<MaskListControl, MaskingViewModel>(_container);

            RegisterView<LeftPanelView, LeftPanelViewModel>(_container);

            //Panorama
            RegisterView<PanoramaTrimView, PanoramaTrimViewModel>(_container);
            // Each panorama step has its own view and view-model pair;
            // PluginPanoramaHDRBracketsView gets a separate pair from PanoramaHDRBracketsView.
            RegisterView<PanoramaProjectionView, PanoramaProjectionViewModel>(_container);
            RegisterView<PanoramaFinalPreviewView, PanoramaFinalPreviewViewModel>(_container);
            RegisterView<PanoramaCropView, PanoramaCropViewModel>(_container);
            RegisterView<PanoramaHDRBracketsView, PanoramaHDRBracketsViewModel>(_container);
            RegisterView<PluginPanoramaHDRBracketsView, PluginPanoramaHDRBracketsViewModel>(_container);

            // HdrMergeBracketsViewModel and HdrMergeProcessingViewModel are registered here only
            // as view pairs, while HdrMergeModel is a singleton in RegisterSingletons.
            RegisterView<HdrMergeBracketsView, HdrMergeBracketsViewModel>(_container);
            RegisterView<HdrMergeProcessingView, HdrMergeProcessingViewModel>(_container);
        }
    }
}
