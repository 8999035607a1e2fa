/*
 * Gives each user collection page its sort and order menus, and chooses their entries from the
 * sort settings saved under the page's CollectionType. The constructor fills the sort menu through
 * the overridable InitSortMenuItemsList, then fills the fixed Ascending and Descending menu. Only
 * then does it read the saved settings, which it looks up in both menus. OnNavigateTo subscribes
 * to the notifier's deletions, recomputes IsVisible from the subclass's test and sorts the
 * children. OnNavigateFrom drops the subscription, so OnTemplateDeleted runs only between the two.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using Common.Settings;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.MenuItems;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base
{
    /// <summary>
    /// A user collection page of the presets panel (membership, favourites, own, purchased, legacy,
    /// recent): shown when it has templates, sorted by the collection sort saved for its type, and
    /// told of deleted templates while it is navigated to.
    /// </summary>
    public abstract class BaseUserTemplatesTab : BaseTemplatesTab
    {
        private readonly ITemplateNotifier _templateNotifier;
        private readonly ICommonSettings _settings;

        /// <summary>
        /// Protected so that subclasses can sort with it.
        /// </summary>
        protected readonly PresetCollectionComparer _presetCollectionComparer = new PresetCollectionComparer();

        private bool _isVisible;
        private ObservableCollection<SortPresetMenuItem> _sortCollectionsMenuItemsList;
        private ObservableCollection<SortPresetMenuItem> _orderTypeCollectionItemsList;
        private SortPresetMenuItem _sortCollectionMenuItemSelected;
        private SortPresetMenuItem _orderTypeCollectionItemSelected;

        protected BaseUserTemplatesTab(UserTemplateCollectionModel model, IDispatcher dispatcher, ITemplatesTabNavigator tabNavigator,
            ITemplateNotifier templateNotifier, ICommonSettings settings)
            : base(TemplatesButtonType.UserCollection, model.LocalizedName)
        {
            _templateNotifier = templateNotifier;
            _settings = settings;
            // This runs inside the base constructor, so an override runs before the subclass's
            // constructor body and sees none of the fields set there. The same holds for an
            // override of CollectionType, which is read below.
            InitSortMenuItemsList();
            OrderTypeCollectionItemsList = new ObservableCollection<SortPresetMenuItem>
            {
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Ascending"), PresetSortType = PresetSortTypeEnum.Ascending },
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Descending"), PresetSortType = PresetSortTypeEnum.Descending }
            };
            // Must follow both menu fills, since it searches both lists for the saved choices.
            InitCollectionSortSettings();
        }

        /// <summary>
        /// The key of the sort settings saved for this page.
        /// </summary>
        public virtual PresetCollectionType CollectionType => PresetCollectionType.Collection;

        /// <summary>
        /// Adds templates to the page; only pages that can import have it.
        /// </summary>
        public virtual ICommand AddCommand => null;

        /// <summary>
        /// Set only by UpdateVisibility, from the subclass's GetIsTemplatesTabVisible.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        public ObservableCollection<SortPresetMenuItem> SortCollectionsMenuItemsList
        {
            get => _sortCollectionsMenuItemsList;
            set => SetProperty(ref _sortCollectionsMenuItemsList, value);
        }

        public ObservableCollection<SortPresetMenuItem> OrderTypeCollectionItemsList
        {
            get => _orderTypeCollectionItemsList;
            set => SetProperty(ref _orderTypeCollectionItemsList, value);
        }

        /// <summary>
        /// Set from the saved settings in the constructor; the public setter lets the menu's
        /// binding change it afterwards.
        /// </summary>
        public SortPresetMenuItem SortCollectionMenuItemSelected
        {
            get => _sortCollectionMenuItemSelected;
            set => SetProperty(ref _sortCollectionMenuItemSelected, value);
        }

        public SortPresetMenuItem OrderTypeCollectionItemSelected
        {
            get => _orderTypeCollectionItemSelected;
            set => SetProperty(ref _orderTypeCollectionItemSelected, value);
        }

        /// <summary>
        /// Public so the flag can be refreshed outside navigation as well as in OnNavigateTo.
        /// </summary>
        public void UpdateVisibility()
        {
            IsVisible = GetIsTemplatesTabVisible();
        }

        public override void OnNavigateTo()
        {
            _templateNotifier.TemplateDeleted += OnTemplateDeleted;
            UpdateVisibility();
            SortChildren();
        }

        public override void OnNavigateFrom()
        {
            _templateNotifier.TemplateDeleted -= OnTemplateDeleted;
        }

        /// <summary>
        /// Each page decides from its own contents whether IsVisible holds.
        /// </summary>
        protected abstract bool GetIsTemplatesTabVisible();

        /// <summary>
        /// The subclass updates its own children here; the base keeps none.
        /// </summary>
        protected abstract void OnTemplateDeleted(INewTemplateModel templateModel);

        /// <summary>
        /// Pages of collections sort their collections; pages of templates override this.
        /// </summary>
        protected virtual void SortChildren()
        {
            // If neither method is overridden, navigating to the page sorts nothing, since the
            // base SortCollections is empty.
            SortCollections();
        }

        protected virtual void SortCollections()
        {
        }

        /// <summary>
        /// Also runs from the constructor. An override replaces the whole sort menu but must keep a
        /// RecentlyAdded entry, which InitCollectionSortSettings falls back on.
        /// </summary>
        protected virtual void InitSortMenuItemsList()
        {
            SortCollectionsMenuItemsList = new ObservableCollection<SortPresetMenuItem>
            {
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Recently Added"), PresetSortType = PresetSortTypeEnum.RecentlyAdded },
                new SortPresetMenuItem() { Name = TranslatorExtension.Translate("Collection Name"), PresetSortType = PresetSortTypeEnum.CollectionName }
            };
        }

        private void InitCollectionSortSettings()
        {
            // With nothing saved for this page the newest collections come first.
            var sortSettings = _settings.GetPresetsSortSettings().FirstOrDefault(x => x.Item1 == CollectionType).Item2
                               ?? new PresetsSortSettings { SortType = PresetSortTypeEnum.RecentlyAdded, OrderType = PresetSortTypeEnum.Descending };
            // A saved sort type that is missing from this menu falls back to RecentlyAdded; First
            // throws InvalidOperationException when the menu has no such entry.
            SortCollectionMenuItemSelected = SortCollectionsMenuItemsList.FirstOrDefault(x => x.PresetSortType == sortSettings.SortType)
                                             ?? SortCollectionsMenuItemsList.First(x => x.PresetSortType == PresetSortTypeEnum.RecentlyAdded);
            // There is no fallback here: a saved order other than Ascending or Descending leaves
            // the selection null.
            OrderTypeCollectionItemSelected = OrderTypeCollectionItemsList.FirstOrDefault(x => x.PresetSortType == sortSettings.OrderType);
        }
    }
}
