/*
 * Base view model for one overlay category. It wraps the category model's overlays in view models
 * made by the factory, both as a flat sorted Children collection and as Packs grouped by pack.
 * Children is built on first read and sorted by a comparer that subclasses may replace. Later adds
 * and removes from the category model's events update Children, and every count change is passed
 * to the overridable ChildrenCollectionChanged. Selecting an enabled overlay adds it to the image;
 * otherwise the shop opens. Dispose unhooks the model events and disposes the children and the
 * packs' children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.MVVM;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Comparators;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Base
{
    public abstract class BaseOverlayCategoryViewModel : ObservableItem, IDisposable
    {
        private const string _marketplaceCategory = "overlays";
        
        private static readonly OverlayCreationTimeComparer _overlayCreationTimeComparer = new OverlayCreationTimeComparer();
        private readonly OverlayViewModelsFactory _overlayViewModelsFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;
        private ObservableCollection<IDisposable> _children;
        private ICommand _overlaySelectedCommand;
        private ICommand _getMoreObjectsCommand;
        private ObservableCollection<OverlayPackViewModel> _packs;

        public IOverlayCategoryModel CategoryModel { get; protected set; }
        public ObservableCollection<OverlayPackViewModel> Packs
        {
            get => _packs;
            set => SetProperty(ref _packs, value);
        }
        /// <summary>
        /// The first read after construction, or after Dispose has cleared the field, creates a
        /// view model for every child of the category model.
        /// </summary>
        public ObservableCollection<IDisposable> Children => _children ??= GetSortedChildren();
        public ICommand OverlaySelectedCommand => _overlaySelectedCommand ??= new DelegateCommand<BaseOverlayViewModel>(AddToImage);
        public ICommand GetMoreObjectsCommand => _getMoreObjectsCommand ??= new DelegateCommand(OnGetMoreObjectsCommand);

        private void AddToImage(BaseOverlayViewModel overlayModel)
        {
            // The property pattern rejects null as well as disabled overlays, so a null command
            // parameter also falls through to GoToShop.
            if (overlayModel is { IsEnable: true })
            {
                CategoryModel.AddOverlayToImage(overlayModel?.OverlayModel);
                return;
            }
            CategoryModel.GoToShop();
        }

        public BaseOverlayCategoryViewModel(IOverlayCategoryModel categoryModel,
            OverlayViewModelsFactory overlayViewModelsFactory,
            IEventAggregator eventAggregator,
            IImageComposerStorage composerStorage)
        {
            _overlayViewModelsFactory = overlayViewModelsFactory;
            _eventAggregator = eventAggregator;
            _composerStorage = composerStorage;
            CategoryModel = categoryModel;
            // Packs are built in the constructor, whereas Children is only built when first read.
            Packs = GetPacks();

            // These handlers update Children only; Packs is not touched by later adds or removes.
            CategoryModel.ChildRemoved += OnChildRemoved;
            CategoryModel.ChildAdded += OnChildAdded;
        }

        protected virtual void OnChildRemoved(IOverlayModel model)
        {
            // Matches the overlay model by reference and removes only the first match; if no view
            // model wraps the model, nothing is removed or disposed.
            var child = Children.OfType<BaseOverlayViewModel>().FirstOrDefault(x => x.OverlayModel == model);
            if (child != null)
            {
                Children.Remove(child);
                child.Dispose();
            }
        }

        protected virtual void OnChildAdded(IOverlayModel overlayModel)
        {
            // Adding fires the CollectionChanged handler hooked in GetSortedChildren, which passes
            // the new count to ChildrenCollectionChanged.
            Children.Add(CreateChild(overlayModel));
        }

        public virtual void Dispose()
        {
            CategoryModel.ChildRemoved -= OnChildRemoved;
            CategoryModel.ChildAdded -= OnChildAdded;
            // Reading Children here builds the collection if it was never read, so its children
            // are created and then disposed at once.
            Children.ForEachNullSafe(x => x.Dispose());
            _packs.ForEachNullSafe(pack => pack.Children.ForEachNullSafe(x => x.Dispose()));
            _children = null;
            _packs = null;
        }

        private ObservableCollection<IDisposable> GetSortedChildren()
        {
            // Wrapping the overridable overlay comparer lets an add-new entry sort ahead, while
            // overlays keep the order the subclass chooses.
            var sortedByCreatingData = new OverlayCategoryChildComparer(GetOverlayChildComparer());
            var children = new SortedObservableCollection<IDisposable>(CreateChildren(), sortedByCreatingData);
            // The starting count is reported directly, before the handler is hooked, so subclasses
            // also see the initial size.
            ChildrenCollectionChanged(children.Count);
            children.CollectionChanged += OnChildrenCollectionChanged;
            return children;
        }

        protected ObservableCollection<OverlayPackViewModel> GetPacks()
        {
            var packsViewModels = new ObservableCollection<OverlayPackViewModel>();
            foreach (var pack in CategoryModel.Packs)
            {
                var models = pack.Children.Select(CreateChild).ToList();
                packsViewModels.Add(new OverlayPackViewModel(pack.Title, models, CategoryModel));
            }
            // Orders packs newest first by the creation time of each pack's first view model. A
            // pack with no children or no file info gets a null key, which OrderByDescending
            // places after every dated pack.
            return packsViewModels.OrderByDescending(pack => pack.Children?.FirstOrDefault()?.OverlayModel?.FileInfo?.CreationTime).ToObservableCollection();
        }

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the changed collection itself, so the count already includes the
            // change.
            ChildrenCollectionChanged(((ICollection<IDisposable>)sender).Count);
        }

        protected virtual void ChildrenCollectionChanged(int count)
        {
        }

        protected virtual IComparer<BaseOverlayViewModel> GetOverlayChildComparer()
        {
            // Default order: newest creation time first, using one static instance shared by all
            // categories.
            return _overlayCreationTimeComparer;
        }

        protected virtual IEnumerable<IDisposable> CreateChildren()
        {
            return CategoryModel.Children
                .Select(CreateChild);
        }

        private BaseOverlayViewModel CreateChild(IOverlayModel overlayModel)
        {
            return _overlayViewModelsFactory.CreateOverlayViewModel(overlayModel, _composerStorage);
        }

        private void OnGetMoreObjectsCommand()
        {
            _eventAggregator.GetEvent<ShowMarketplaceShop>()
                .Publish(new MarketplaceShopEventArgs(null, _marketplaceCategory));
        }
    }
}
