/*
 * Backs the detail page for one template collection: each child of the collection model becomes a
 * template view model through the factory, and the collection's big and small images load in the
 * background. OnNavigateTo hooks the notifier and image-creator events and starts preview
 * generation for the children, and OnNavigateFrom removes the same handlers, so the two calls are
 * meant to alternate. When purchased categories load while the shown collection is a promo
 * version, the matching purchased model replaces it and the template list is rebuilt. Commands
 * pass hover, favorite, shop and membership-navigation requests on to the render manager, model,
 * event aggregator and tab navigator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Images;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.MVVM;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Prism.Commands;
using Prism.Events;
using Unity;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
    public class TemplateCollectionDetailsViewModel : BaseTemplatesTab
    {
        private readonly ITemplateViewModelFactory _templateFactory;
        private readonly ITemplateImageCreator _templateImageCreator;
        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ITemplateNotifier _templateNotifier;
        private DelegateCommand _mouseLeaveCommand;
        private DelegateCommand _mouseEnterCommand;
        private DelegateCommand<object> _favoriteCommand;
        private DelegateCommand _getPresetsCommand;
        private IImageControl _bigImage;
        private IImageControl _smallImage;

        /// <summary>
        /// Image results are posted through this dispatcher so the BigImage and SmallImage change
        /// notifications are raised in the dispatcher's context, not on whatever thread the awaits
        /// resume on.
        /// </summary>
        protected readonly IDispatcher _dispatcher;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplatesViewModelsFactory _templatesFactory;
        private bool _isXMembership;
        private DelegateCommand<object> _navigateToXMembership;

        /// <summary>
        /// The setter is private, but UpdatePromoModel replaces the model. It raises the change
        /// notification itself because this property does not go through SetProperty.
        /// </summary>
        public INewTemplateCollectionModel TemplateCollectionModel { get; private set; }

        /// <summary>
        /// Each InitTemplates call assigns a new list rather than changing the old one, so bindings
        /// see the new templates only after Templates raises a property change.
        /// </summary>
        public List<TemplateViewModel> Templates { get; protected set; }

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always get the same instance.
        /// </summary>
        public ICommand MouseEnterCommand => _mouseEnterCommand ?? (_mouseEnterCommand = new DelegateCommand(OnMouseEnter));
        public ICommand MouseLeaveCommand => _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand(OnMouseLeave));
        public ICommand FavoriteCommand => _favoriteCommand ?? (_favoriteCommand = new DelegateCommand<object>(OnSetFavorite));
        public ICommand GetPresetsCommand => _getPresetsCommand ?? (_getPresetsCommand = new DelegateCommand(GetPresetsCommandExecute));
        public ICommand NavigateToXMembership => _navigateToXMembership ?? (_navigateToXMembership = new DelegateCommand<object>(OnNavigateToXMembership));

        public IImageControl BigImage
        {
            get => _bigImage;
            private set => SetProperty(ref _bigImage, value);
        }

        public IImageControl SmallImage
        {
            get => _smallImage;
            private set => SetProperty(ref _smallImage, value);
        }

        public bool IsXMembership
        {
            get => _isXMembership;
            set => SetProperty(ref _isXMembership, value);
        }

        public TemplateCollectionDetailsViewModel(INewTemplateCollectionModel templateCollectionModel, IDispatcher dispatcher,
            ITemplateViewModelFactory templateFactory, ITemplateImageCreator templateImageCreator, IRenderManager renderManager,
            IEventAggregator eventAggregator, ITemplateNotifier templateNotifier, ITemplatesTabNavigator tabNavigator) :
            base(TemplatesButtonType.Presets)
        {
            _dispatcher = dispatcher;
            _templateFactory = templateFactory;
            TemplateCollectionModel = templateCollectionModel;
            _templateImageCreator = templateImageCreator;
            _renderManager = renderManager;
            _eventAggregator = eventAggregator;
            _templateNotifier = templateNotifier;
            _tabNavigator = tabNavigator;

            // Unlike the other dependencies, this factory comes from the global container at
            // construction time rather than from a constructor parameter.
            _templatesFactory = IOContainer.Instance.Resolve<ITemplatesViewModelsFactory>();

            // Only the first child's type is checked. A null or empty Children makes the left side
            // null, so IsXMembership becomes false.
            IsXMembership = templateCollectionModel.Children?.FirstOrDefault()?.TemplateType ==
                            TemplateType.XMembership;

            InitTemplates();
        }

        public override BaseTemplateViewModel GetSelectedTemplate()
        {
            // Returns null when Templates is null or no template is selected. If several are
            // selected, the first one wins.
            return Templates?.FirstOrDefault(i => i.IsSelected);
        }

        private void GetPresetsCommandExecute()
        {
            // The marketplace request carries this collection's Guid, so replacing the model in
            // UpdatePromoModel changes which Guid later requests send.
            _eventAggregator.GetEvent<ShowMarketplaceShop>().Publish(new Common.Infrastructure.Events.EventArgs.MarketplaceShopEventArgs(TemplateCollectionModel.Guid, null));
        }

        private void OnMouseEnter()
        {
            // Hovering shows the render preview only while the Preset module is current. In any
            // other module both hover commands do nothing.
            if (NavigationManager.Instance.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.Preset))
                _renderManager.ShowPreview();
        }

        private void OnMouseLeave()
        {
            if (NavigationManager.Instance.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.Preset))
                _renderManager.HidePreview();
        }

        private void InitTemplates()
        {
            // Select is lazy; the List constructor enumerates it once, so the factory runs exactly
            // once per child for each InitTemplates call.
            var templates = TemplateCollectionModel.Children.Select(x => _templateFactory.CreateTemplateViewModel(x));
            Templates = new List<TemplateViewModel>(templates);

            // Image loading is started without being awaited, so the constructor and
            // UpdatePromoModel return before BigImage and SmallImage are set.
            InitAsync().DontAwait();
        }

        private async Task InitAsync()
        {
            // The two images are awaited one after the other, not at the same time. Both
            // properties are then assigned together in one dispatcher call.
            var bigImage = await TemplateCollectionModel.BigLazyImage.GetAsync().KeepContext();
            var smallImage = await TemplateCollectionModel.SmallLazyImage.GetAsync().FreeContext();

            _dispatcher.BeginInvoke(() =>
            {
                BigImage = bigImage;
                SmallImage = smallImage;
            });
        }

        public override void OnNavigateFrom()
        {
            // Handlers are removed here because the notifier and image creator keep references to
            // this instance's handlers until they are detached.
            _templateNotifier.PurchasedCategoryLoaded -= OnPurchasedCategoryLoaded;

            TemplateCollectionModel.OnNavigateFrom();
            // Pending preview work is cancelled before the PreviewGenerated handler is detached.
            _templateImageCreator.CancelPreviewGenerationIfNeed();
            _templateImageCreator.CachedCleared -= OnCacheCleared;
            _templateImageCreator.PreviewGenerated -= OnPreviewGenerated;
        }

        public override void OnNavigateTo()
        {
            // C# events add a handler once per subscription, so calling this twice without
            // OnNavigateFrom in between would run every handler twice.
            _templateNotifier.PurchasedCategoryLoaded += OnPurchasedCategoryLoaded;

            TemplateCollectionModel.OnNavigateTo();
            _templateImageCreator.CachedCleared += OnCacheCleared;
            _templateImageCreator.PreviewGenerated += OnPreviewGenerated;
            // Preview generation uses the model's Children directly, not the Templates view
            // models. OnCacheCleared reruns the same call after the image cache is cleared.
            _templateImageCreator.GenerateTemplatesPreview(TemplateCollectionModel.Children);
        }

        private void OnCacheCleared()
        {
            _templateImageCreator.GenerateTemplatesPreview(TemplateCollectionModel.Children);
        }

        private void OnPreviewGenerated()
        {
            // The all-generated check runs on every PreviewGenerated event, so once all previews
            // exist, later events write the log line again.
            if (LogSettings.IsProfilePerformance && IsAllPreveiwGenerated())
                WriteLog("PreviewPresetsGenerated");
        }

        private void OnSetFavorite(object param)
        {
            // Parameters that are not bool are ignored.
            if (param is bool)
            {
                var isFavorite = (bool)param;
                TemplateCollectionModel.SetFavorite(isFavorite);
            }
        }

        private void OnPurchasedCategoryLoaded(IReadOnlyCollection<INewTemplateCollectionModel> templateCollectionModel)
        {
            // Only promo collections are swapped, and the match is by Guid. If no loaded
            // collection has this Guid, FirstOrDefault yields null and UpdatePromoModel does
            // nothing.
            if (TemplateCollectionModel.IsPromoVersion && templateCollectionModel.Any())
                UpdatePromoModel(templateCollectionModel.FirstOrDefault(x => x.Guid == TemplateCollectionModel.Guid));
        }

        private void UpdatePromoModel(INewTemplateCollectionModel newModel)
        {
            if (newModel != null)
            {
                // The old model is detached before the swap and the new one attached after it, and
                // previews are cancelled and then regenerated for the new children. The handlers
                // on this view model stay subscribed because the view model itself is unchanged.
                _templateImageCreator.CancelPreviewGenerationIfNeed();
                TemplateCollectionModel.OnNavigateFrom();
                TemplateCollectionModel = newModel;
                RaisePropertyChanged(nameof(TemplateCollectionModel));
                // This also restarts image loading, so BigImage and SmallImage switch to the new
                // model's images once they arrive.
                InitTemplates();
                RaisePropertyChanged(nameof(Templates));
                TemplateCollectionModel.OnNavigateTo();
                _templateImageCreator.GenerateTemplatesPreview(TemplateCollectionModel.Children);
            }
        }

        private bool IsAllPreveiwGenerated()
        {
            if (Templates != null)
            {
                // Counts templates still missing a preview. An empty list gives zero and so
                // returns true, while a null list returns false.
                var generatedCount = Templates.Where(template => !template.IsPreviewExist).Count();
                return generatedCount == 0;
            }

            return false;
        }

        private void OnNavigateToXMembership(object parameter)
        {
            var userCollections = _templatesFactory.GetUserCollections();
            // Any null step in the chain, or no XMembershipCollectionViewModel in the list, leaves
            // userCollection null, and then no navigation happens.
            var userCollection = userCollections?.UserCollections?.FirstOrDefault(x => x is XMembershipCollectionViewModel);

            if (userCollection != null)
                _tabNavigator.Navigate(userCollection);
        }
    }
}
