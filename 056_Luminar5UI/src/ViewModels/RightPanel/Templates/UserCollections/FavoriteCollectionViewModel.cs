/*
 * Shows favorite templates (the base class's Children) and favorite template collections
 * (Collections) in two tabs. OnNavigateTo takes the collections from the shared
 * FavoriteTemplateCollectionsViewModel, picks a tab, sorts both lists and subscribes to notifier
 * and collections-model events. OnNavigateFrom removes the same handlers, so the handlers only run
 * while the view is navigated to. Event handlers add, replace or remove items, and replacements go
 * through the dispatcher. Drag-and-drop reordering and every sort renumber the items' 1-based
 * favorite order so that the stored order matches the list.
 */
using System;
using System.Linq;
using System.Windows;
using Luminar.DAM.Library.DragAndDrop;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Common.Infrastructure.Extensions;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar.DAM.Library.Interfaces;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.Core.Templates.Models.UserTemplates;
using Prism.Commands;
using Common.Infrastructure.Common.Collections;
using Luminar5.UI.MenuItems;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Common.Infrastructure.Enums;
using Luminar5.Core.Templates.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Common.Core.Interfaces;
using Common.Settings;
using Common.Localizer.Helpers;
using Luminar5.UI.Helpers;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    /// <summary>
    /// Also acts as a drop target: dropped templates are reordered vertically and dropped
    /// collections horizontally.
    /// </summary>
    internal class FavoriteCollectionViewModel : BaseUserCollectionViewModel, IDroppingContainerElement
    {
        private readonly FavoriteTemplateCollectionsViewModel _collectionsModel;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly ITemplateNotifier _templateNotifier;
        private readonly IDispatcher _dispatcher;
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        /// <summary>
        /// Set up again before each sort from the selected sort and order menu items, so one
        /// instance serves every SortChildren call.
        /// </summary>
        protected readonly PresetsComparer _presetsComparer;
        private bool _isPresetsTabSelected;
        private bool _isCollectionsTabSelected;
        private DelegateCommand<DropData> _itemsDroppedCommand;

        public override PresetCollectionType CollectionType => PresetCollectionType.FavoriteTemplateCollection;

        /// <summary>
        /// A selected tab stays enabled even after its list empties, so the selection never points
        /// at a disabled tab.
        /// </summary>
        public bool IsPresetsTabEnable => IsPresetsTabSelected || !Children.IsNullOrEmpty();
        public bool IsCollectionsTabEnable => IsCollectionsTabSelected || !Collections.IsNullOrEmpty();

        public bool IsPresetsTabSelected
        {
            get => _isPresetsTabSelected;
            set => SetProperty(ref _isPresetsTabSelected, value);
        }

        public bool IsCollectionsTabSelected
        {
            get => _isCollectionsTabSelected;
            set => SetProperty(ref _isCollectionsTabSelected, value);
        }

        /// <summary>
        /// Routes drop events from the view to ItemDroppedExecute.
        /// </summary>
        public DelegateCommand<DropData> ItemDroppedCommand =>
            _itemsDroppedCommand ?? new DelegateCommand<DropData>(ItemDroppedExecute);

        /// <summary>
        /// Replaced whole by OnNavigateTo and by each sort, so bindings pick up the new instance
        /// only through the PropertyChanged raised for it.
        /// </summary>
        public RangeObservableCollection<ITemplateCollectionViewModel> Collections { get; set; } = new RangeObservableCollection<ITemplateCollectionViewModel>();

        public FavoriteCollectionViewModel(UserTemplateCollectionModel model,
            FavoriteTemplateCollectionsViewModel collectionsModel, ITemplatesProvider templatesProvider,
            ITemplateNotifier templateNotifier, IDispatcher dispatcher,
            IUserCollectionTemplateFactory userCollectionTemplateFactory,
            ITemplatesTabNavigator tabNavigator,
            ITemplateImageCreator templateImageCreator,
            IRenderManager renderManager, ICommonSettings settings)
            : base(templateNotifier, dispatcher, tabNavigator, model, templateImageCreator, renderManager, settings)
        {
            _collectionsModel = collectionsModel;
            _templatesProvider = templatesProvider;
            _templateNotifier = templateNotifier;
            _dispatcher = dispatcher;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;
            _presetsComparer = new PresetsComparer();
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            // Assigned before UpdateTabStates because the tab choice depends on whether this list
            // has items.
            Collections = _collectionsModel.Children;
            UpdateTabStates();
            SortChildren();
            SortCollections();
            // Subscribed after the initial sort, and each subscription has a matching removal in
            // OnNavigateFrom.
            _templateNotifier.IsFavoriteChanged += IsFavoriteChanged;
            _templateNotifier.FavoriteTempalatesItemChanged += OnFavoriteTempalateChanged;
            _collectionsModel.FavoriteCollectionsComponentChanged += OnFavoriteCollectionsUpdatedChanged;
            _collectionsModel.FavoriteCollectionsChanged += OnFavoriteCollectionsChanged;
            _templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;
        }

        public override void OnNavigateFrom()
        {
            // Without these removals the notifier and collections model would keep calling into
            // this instance after navigation away.
            _templateNotifier.IsFavoriteChanged -= IsFavoriteChanged;
            _templateNotifier.FavoriteTempalatesItemChanged -= OnFavoriteTempalateChanged;
            _collectionsModel.FavoriteCollectionsComponentChanged -= OnFavoriteCollectionsUpdatedChanged;
            _collectionsModel.FavoriteCollectionsChanged -= OnFavoriteCollectionsChanged;
            _templateNotifier.TemplateCollectionDeleted -= OnTemplateCollectionDeleted;
            base.OnNavigateFrom();
        }

        private void OnFavoriteTempalateChanged(INewTemplateModel templateModel)
        {
            // Runs the update through the dispatcher so the bound Children list is changed on the
            // dispatcher's thread.
            _dispatcher.Invoke(() =>
            {
                UpdateTemplate(templateModel);
            });
        }

        private void OnFavoriteCollectionsUpdatedChanged(ITemplateCollectionViewModel templateCollection)
        {
            _dispatcher.Invoke(() =>
            {
                UpdateCollection(templateCollection);
            });
        }

        private void UpdateTemplate(INewTemplateModel templateModel)
        {
            // Matched by Guid, so a template that is not in the favorites list is ignored.
            var template = Children.FirstOrDefault(x => x.Model.Guid == templateModel.Guid);
            if (template == null)
            {
                return;
            }
            // The order is written to the existing child first, and then the child is replaced
            // with a new one built from the model, which CreateChild also subscribes for
            // unfavoriting.
            template.UpdateFavoriteOrder(templateModel.FavoritesOrder);
            int index = Children.IndexOf(template);
            if (index >= 0 && index < Children.Count)
            {
                var newChild = CreateChild(templateModel);
                Children[index] = newChild;
                // Sorting after the replacement moves the item to the position its new favorite
                // order or data gives it.
                SortChildren();
            }
        }

        private void UpdateCollection(ITemplateCollectionViewModel templateCollection)
        {
            // The incoming instance replaces the one with the same Guid, and unknown collections
            // are ignored.
            var collection = Collections.FirstOrDefault(x => x.TemplateCollectionModel.Guid == templateCollection.TemplateCollectionModel.Guid);
            if (collection == null)
            {
                return;
            }
            int index = Collections.IndexOf(collection);
            if (index >= 0 && index < Collections.Count)
            {
                Collections[index] = templateCollection;
                SortCollections();
            }
        }

        private void UpdateTabStates()
        {
            // Selection is settled first because both enable properties read the selection flags.
            UpdateTabSelection();
            RaisePropertyChanged(nameof(IsPresetsTabEnable));
            RaisePropertyChanged(nameof(IsCollectionsTabEnable));
        }

        private void ItemDroppedExecute(DropData dropData)
        {
            // The position and DataContext below both need a FrameworkElement; any other sender is
            // ignored.
            if (!(dropData.Sender is FrameworkElement sender))
            {
                return;
            }

            // Measured relative to the drop target, so the half-size checks in the reorder methods
            // compare against the target's own bounds.
            Point mousePosition = dropData.Args.GetPosition(sender);

            // The target's DataContext decides the case: a template target reorders Children and a
            // collection target reorders Collections.
            if (sender.DataContext is BaseTemplateViewModel targetTemplate)
            {
                HandleTemplateReorder(sender, dropData.Args, mousePosition, targetTemplate);
            }
            else if (sender.DataContext is TemplateCollectionViewModel targetCollection)
            {
                HandleCollectionReorder(sender, dropData.Args, mousePosition, targetCollection);
            }
        }

        private BaseTemplateViewModel GetBaseTemplateFromData(IDataObject dataObject)
        {
            // Each template view model type is tried in turn and the first non-null payload wins;
            // a payload of another type yields null.
            return (dataObject.GetData(typeof(FavoriteTemplateViewModel))
                ?? dataObject.GetData(typeof(UserTemplateViewModel))
                ?? dataObject.GetData(typeof(XMembershipTemplateViewModel))
                ?? dataObject.GetData(typeof(PurchasedTemplateViewModel))
                ?? dataObject.GetData(typeof(LegacyTemplateViewModel))) as BaseTemplateViewModel;
        }

        private void HandleTemplateReorder(FrameworkElement sender, DragEventArgs dragArgs, Point mousePosition, BaseTemplateViewModel targetTemplate)
        {
            var draggedElement = GetBaseTemplateFromData(dragArgs.Data);
            // Dropping an item onto itself (same Guid) does nothing.
            if (dragArgs == null || draggedElement == null || targetTemplate.Model.Guid == draggedElement?.Model?.Guid)
            {
                return;
            }
            // Templates are stacked vertically: with ActualHeight 80, a drop at Y 30 inserts
            // before the target and at Y 50 inserts after it.
            bool shouldInsertBefore = mousePosition.Y < sender.ActualHeight / 2;
            Children.Reorder(draggedElement, targetTemplate, shouldInsertBefore);
            UpdatePresetsOrder(isFavorite: true);
            // Switching the sort to custom order keeps the manual arrangement as the shown sort.
            SelectCustomOrderSortPreset();
        }

        private void HandleCollectionReorder(FrameworkElement sender, DragEventArgs dragArgs, Point mousePosition, TemplateCollectionViewModel targetCollection)
        {
            // Returns when the payload is not a collection or when the target has the dragged
            // collection's Guid.
            if (!dragArgs.Data.TryGetData(out TemplateCollectionViewModel draggedElement) || targetCollection.TemplateCollectionModel.Guid == draggedElement?.TemplateCollectionModel?.Guid)
            {
                return;
            }

            // Collections are laid out horizontally, so the X position is compared with half the
            // width: with ActualWidth 120, X 40 inserts before.
            bool shouldInsertBefore = mousePosition.X < sender.ActualWidth / 2;
            Collections.Reorder(draggedElement, targetCollection, shouldInsertBefore);
            UpdatePresetsCollectionsOrder();

            // The menu item with sort type None is the "Custom Order" entry built in
            // InitSortMenuItemsList, and selecting it matches the manual reorder.
            var customSortMenuItem = SortCollectionsMenuItemsList.FirstOrDefault(x => x.PresetSortType == PresetSortTypeEnum.None);
            if (customSortMenuItem != null)
            {
                SortCollectionMenuItemSelected = customSortMenuItem;
            }
        }

        private void UpdatePresetsCollectionsOrder()
        {
            // Orders are 1-based by position. If a reorder leaves orders 2, 1, 3, the first two
            // items are rewritten to 1 and 2 and the third is left alone.
            for (int i = 0; i < Collections.Count; i++)
            {
                if (Collections[i].TemplateCollectionModel.FavoritesOrder != i + 1)
                {
                    Collections[i].TemplateCollectionModel.UpdateFavoriteOrder(i + 1);
                }
            }
        }

        private void UpdateTabSelection()
        {
            bool hasCollections = !Collections.IsNullOrEmpty();
            bool hasChildren = !Children.IsNullOrEmpty();

            // When both lists have items, the current selection is kept, and the presets tab is
            // chosen when neither tab is selected. When only one list has items, its tab is
            // chosen. When both lists are empty, the selection is unchanged.
            bool shouldSelectCollectionsTab = hasCollections && !IsPresetsTabSelected;
            bool shouldSelectPresetsTab = hasChildren && !IsCollectionsTabSelected;

            if (!shouldSelectPresetsTab && hasCollections)
            {
                SetTabSelection(isCollectionsTabSelected: true);
            }
            else if (!shouldSelectCollectionsTab && hasChildren)
            {
                SetTabSelection(isPresetsTabSelected: true);
            }
            else if (shouldSelectPresetsTab && shouldSelectCollectionsTab)
            {
                // Default to Presets tab if both have items
                SetTabSelection(isPresetsTabSelected: true);
            }
        }

        /// <summary>
        /// Any flag not passed is false, so at most one tab ends up selected.
        /// </summary>
        private void SetTabSelection(bool isCollectionsTabSelected = false, bool isPresetsTabSelected = false)
        {
            IsCollectionsTabSelected = isCollectionsTabSelected;
            IsPresetsTabSelected = isPresetsTabSelected;
        }

        protected override void InitSortSettings()
        {
            // Sort settings are read under the FavoriteTemplateMemoryCollection key, not under the
            // CollectionType value; SavePresetSortSettings uses the same key.
            SetSortSettings(PresetCollectionType.FavoriteTemplateMemoryCollection);
        }

        protected override void SavePresetSortSettings()
        {
            SaveSortSettings(PresetCollectionType.FavoriteTemplateMemoryCollection);
        }

        protected override void InitSortMenuItemsList()
        {
            // The None entry is the custom order that reordering selects, and the Separator entry
            // has no name.
            var list = new List<SortPresetMenuItem>
            {
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Custom Order"), PresetSortType = PresetSortTypeEnum.None },
                new SortPresetMenuItem() { PresetSortType = PresetSortTypeEnum.Separator },
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Recently Added"), PresetSortType = PresetSortTypeEnum.RecentlyAdded },
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Collection Name"), PresetSortType = PresetSortTypeEnum.CollectionName }
            };
            SortCollectionsMenuItemsList = new ObservableCollection<SortPresetMenuItem>(list);
        }

        public override BaseTemplateViewModel GetSelectedTemplate()
        {
            return Children?.FirstOrDefault(i => i.IsSelected);
        }

        protected override bool GetIsTemplatesTabVisible()
        {
            // Visibility comes from the provider's favorite templates, not from the current
            // Children list.
            return _templatesProvider.GetIsAnyFavoriteTemplates();
        }

        protected override BaseCollectionTemplateViewModel CreateChild(INewTemplateModel templateModel)
        {
            var child = _userCollectionTemplateFactory.CreateViewModel(templateModel);
            // Lets a child that is unfavorited from its own view remove itself through
            // OnIsFavoriteChanged.
            child.IsFavoriteChanged += OnIsFavoriteChanged;
            return child;
        }

        protected override IEnumerable<INewTemplateModel> GetTemplates()
        {
            return _templatesProvider.GetFavoriteTemplates();
        }

        private void OnIsFavoriteChanged(BaseTemplateViewModel viewModel)
        {
            // This only removes children; newly favorited templates arrive through the notifier's
            // IsFavoriteChanged handler.
            if (!viewModel.IsFavorite)
            {
                RemoveChild(viewModel);
                UpdateTabStates();
            }
        }

        private void OnFavoriteCollectionsChanged(INewTemplateCollectionModel model)
        {
            if (!model.IsFavorite)
            {
                // Matched by reference, so only the same model instance is found here, unlike the
                // Guid matches used elsewhere.
                var viewModel = Collections.FirstOrDefault(x => x.TemplateCollectionModel == model);
                if (viewModel != null)
                {
                    RemoveCollection(viewModel);
                }
                // Tab states are refreshed even when no matching view model was found.
                UpdateTabStates();
            }
        }

        private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
        {
            // Deleting a collection removes its templates from the favorites list by Guid, and
            // then removes the collection itself.
            RemoveChildren(model);
            var viewModel = Collections.FirstOrDefault(x => x.TemplateCollectionModel.Guid == model.Guid);
            if (viewModel != null)
            {
                Collections.Remove(viewModel);
            }
        }

        private void RemoveChildren(INewTemplateCollectionModel model)
        {
            foreach (var template in model.Children)
            {
                var viewModel = Children.FirstOrDefault(x => x.Model.Guid == template.Guid);
                if (viewModel != null)
                {
                    Children.Remove(viewModel);
                }
            }
        }

        private void IsFavoriteChanged(INewTemplateModel templateModel)
        {
            // A new favorite is appended at the end; SortChildren is not called here.
            if (templateModel.IsFavorite)
            {
                var newChild = CreateChild(templateModel);
                Children.Add(newChild);
                UpdateTabStates();
            }
        }

        protected override void OnTemplateDeleted(INewTemplateModel templateModel)
        {
            // Deletions of templates that are not favorites are ignored by this view.
            if (templateModel.IsFavorite)
            {
                base.OnTemplateDeleted(templateModel);
            }
        }

        private void RemoveChild(BaseTemplateViewModel viewModel)
        {
            Children.Remove(viewModel);
            // Disposed after removal, since the child is no longer shown.
            viewModel.Dispose();
        }

        private void RemoveCollection(ITemplateCollectionViewModel viewModel)
        {
            Collections.Remove(viewModel);
            viewModel.Dispose();
        }

        protected override void SortCollections()
        {
            // The comparer is set up from the selected collection sort and order items before
            // ordering.
            _presetCollectionComparer.SetComparerSettings(SortCollectionMenuItemSelected.PresetSortType, OrderTypeCollectionItemSelected.PresetSortType, true);
            var ordered = Collections.OrderBy(x => x, _presetCollectionComparer);
            // A new collection instance is built from the sorted items, so PropertyChanged is
            // raised for Collections below.
            Collections = new RangeObservableCollection<ITemplateCollectionViewModel>(ordered);
            // Renumbering after the sort makes the stored favorite order follow the order now
            // shown.
            UpdatePresetsCollectionsOrder();
            RaisePropertyChanged(nameof(Collections));
        }

        protected override void SortChildren()
        {
            // Configured from the template sort and order menu selections before each sort.
            _presetsComparer.SetComparerSettings(SortMenuItemSelected.PresetSortType, OrderTypeItemSelected.PresetSortType, true);
            var ordered = Children.OrderBy(x => x, _presetsComparer);
            Children = new RangeObservableCollection<BaseTemplateViewModel>(ordered);
            // Stored favorite orders are rewritten to follow the sorted positions, matching what
            // UpdatePresetsCollectionsOrder does for collections.
            UpdatePresetsOrder(isFavorite: true);
            RaisePropertyChanged(nameof(Children));
        }
    }
}
