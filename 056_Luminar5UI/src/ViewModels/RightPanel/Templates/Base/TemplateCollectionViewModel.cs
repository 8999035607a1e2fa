/*
 * Backs one template collection tile. At construction it reads the favorite flag and whether any
 * child is an XMembership or Purchased template, builds a one-item context menu for deletion, and
 * loads the big and small cover images in the background. The commands open the collection's
 * details tab, toggle favorite on the model, jump to the X-membership user collection tab, or
 * delete the collection after a confirmation dialog. A favorite change goes from the command to
 * the model and comes back to IsFavorite through the model's event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar.DAM.Library.Interfaces;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Prism.Commands;
using Unity;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Base
{
    public class TemplateCollectionViewModel : ObservableItem, ITemplateCollectionViewModel, IDisposable, IDraggedElement
    {
        private readonly IDispatcher _dispatcher;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplateCollectionTabFactory _factory;
        private readonly IDialogCreator _dialogCreator;
        private readonly ITemplatesViewModelsFactory _templatesFactory;
        private readonly ITemplateReporter _templateReporter;

        private IImageControl? _smallImage;
        private IImageControl? _bigImage;

        #region Commands

        private ICommand? _showDetailsCommand;
        private ICommand? _favoriteCommand;

        #endregion

        private bool _isFavorite;
        private ITemplatesTabViewModel? _details;
        private bool _isXMembership;
        private bool _isPurchased;

        public INewTemplateCollectionModel TemplateCollectionModel { get; }

        public ObservableCollection<ICommonMenuItem> CollectionContextMenuItems { get; }

        public bool IsFavorite
        {
            get => _isFavorite;
            private set => SetProperty(ref _isFavorite, value);
        }

        /// <summary>
        /// This value has no backing field, so the constructor raises its change notification once,
        /// after both flags are set.
        /// </summary>
        public bool IsContextMenuVisible => IsXMembership || IsPurchased;

        public bool IsXMembership
        {
            get => _isXMembership;
            private set => SetProperty(ref _isXMembership, value);
        }

        public bool IsPurchased
        {
            get => _isPurchased;
            private set => SetProperty(ref _isPurchased, value);
        }

        private DelegateCommand? _goToXMembershipCommand;

        public IImageControl? BigImage
        {
            get => _bigImage;
            protected set => SetProperty(ref _bigImage, value);
        }

        public IImageControl? SmallImage
        {
            get => _smallImage;
            private set => SetProperty(ref _smallImage, value);
        }

        public ICommand ShowDetailsCommand => _showDetailsCommand ?? (_showDetailsCommand = new DelegateCommand(ShowDetailsExecute));

        public ICommand FavoriteCommand => _favoriteCommand ??= new DelegateCommand<object>(OnSetFavorite);

        public ICommand GoToXMembershipCommand => _goToXMembershipCommand ?? (_goToXMembershipCommand = new DelegateCommand(OnGoToXMembershipCommand));

        public event System.Action<BaseTemplateViewModel>? IsFavoriteChanged;

        public TemplateCollectionViewModel(INewTemplateCollectionModel templateCollectionModel, IDispatcher dispatcher, ITemplatesTabNavigator tabNavigator, ITemplateCollectionTabFactory factory, IDialogCreator dialogCreator, ITemplateReporter templateReporter)
        {
            _dispatcher = dispatcher;
            _tabNavigator = tabNavigator;
            _factory = factory;
            _dialogCreator = dialogCreator;
            // Unlike the other dependencies, this factory is resolved from the global container
            // instead of being passed in.
            _templatesFactory = IOContainer.Instance.Resolve<ITemplatesViewModelsFactory>();
            _templateReporter = templateReporter;

            TemplateCollectionModel = templateCollectionModel;
            IsFavorite = TemplateCollectionModel.IsFavorite;
            // A collection with null Children counts as neither XMembership nor purchased.
            IsXMembership = TemplateCollectionModel.Children?.Any(x => x.TemplateType == TemplateType.XMembership) ?? false;
            IsPurchased = TemplateCollectionModel.Children?.Any(x => x.TemplateType == TemplateType.Purchased) ?? false;
            RaisePropertyChanged(nameof(IsContextMenuVisible));
            TemplateCollectionModel.IsFavoriteChanged += OnIsFavoriteChanged;
            CollectionContextMenuItems = GetContextMenuItems();

            InitAsync().DontAwait();
        }

        /// <summary>
        /// Both images are fetched first and then assigned in a single dispatcher call, so the big
        /// and small covers appear together.
        /// </summary>
        private async Task InitAsync()
        {
            var bigImage = await TemplateCollectionModel.BigLazyImage.GetAsync().KeepContext();
            var smallImage = await TemplateCollectionModel.SmallLazyImage.GetAsync().FreeContext();

            _dispatcher.BeginInvoke(() =>
            {
                BigImage = bigImage;
                SmallImage = smallImage;
            });
        }

        /// <summary>
        /// The details tab is built on the first show and reused afterward. Each show still sends
        /// the details analytics event.
        /// </summary>
        protected virtual void ShowDetailsExecute()
        {
            if (_details == null)
            {
                _details = _factory.GetTemplateCollectionDetails(TemplateCollectionModel);
            }

            _tabNavigator.Navigate(_details);

            Analytics.Send(AnalyticsEventsEnum.TemplateDetails, TemplateCollectionModel.AnalyticsName);
        }

        private ObservableCollection<ICommonMenuItem> GetContextMenuItems()
        {
            return new ObservableCollection<ICommonMenuItem>
            {
                new SelectableMenuItem(TranslatorExtension.Translate("Delete Collection"), RemoveCollectionCommand)
            };
        }

        /// <summary>
        /// The collection is deleted only when the user answers Yes. It is removed from disk before
        /// the reporter announces the deletion.
        /// </summary>
        private void RemoveCollectionCommand(ICommonMenuItem item)
        {
            var info = new MessageBoxInfo(TranslatorExtension.Translate(@"Are you sure you want to delete the selected Collection?"),
                TranslatorExtension.Translate(@"This Collection will be removed from <AppName>. You can't undo this action."), CustomMessageBoxButton.OK)
            {
                Buttons = CustomMessageBoxButton.YesNo
            };

            if (_dialogCreator.CustomMessageBox.ShowDialog(info) == DialogResult.Yes)
            {
                TemplateCollectionModel.RemoveFromDisk();
                _templateReporter.RaiseCollectionDeleted(TemplateCollectionModel);
            }
        }

        private void OnSetFavorite(object param)
        {
            if (param is bool bFavorite)
            {
                TemplateCollectionModel.SetFavorite(bFavorite);
            }
        }

        private void OnIsFavoriteChanged(bool isFavorite)
        {
            IsFavorite = isFavorite;
        }

        private void OnGoToXMembershipCommand()
        {
            // Looks for the first user collection tab of the X-membership type. If the factory
            // returns no collections or no such tab exists, nothing happens.
            BaseUserTemplatesTab? xMembershipCollectionTab = _templatesFactory.GetUserCollections()?.UserCollections?.FirstOrDefault(x => x is XMembershipCollectionViewModel);

            if (xMembershipCollectionTab != null)
            {
                _tabNavigator.Navigate(xMembershipCollectionTab);
            }
        }

        /// <summary>
        /// Clears both images, which notifies bindings, and drops the cached details tab so the
        /// next show would build a new one.
        /// </summary>
        public virtual void Dispose()
        {
            BigImage = null;
            SmallImage = null;
            _details = null;
        }
    }
}
