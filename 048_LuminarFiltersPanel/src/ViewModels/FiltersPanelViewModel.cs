/*
 * Backs the filters panel. At construction it builds one shared pool of AdjustmentLayer objects
 * from IFiltersInfo and groups them into Favorites, Recent and every non-hidden category, so a
 * flag or name set on a layer shows in each category holding it. Commands from the view select a
 * category, preview a layer, add a filter to the image through FiltersPanelModel and edit
 * favorites; Recent and Favorites are persisted through CommonSettings. Search text toggles
 * IsVisible on layers and categories. Model events for the current layer and its filter group
 * rename layers for raw images, close the add panel when no filter can be added, and show or hide
 * the Develop entry.
 */
using Common.Core.DataModels;
using Common.Core.DataModels.Filters;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Services;
using Common.Filters.DataModels;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings;
using Luminar.Core.Containers;
using Luminar.FiltersPanel.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Unity;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.FiltersPanel.ViewModels
{
    public class FiltersPanelViewModel : ObservableItem
    {
        /// <summary>
        /// InitCategories places Favorites and Recent at indexes 0 and 1 of _categories but keeps
        /// them out of AllCategories.
        /// </summary>
        private Category RecentCategory { get; } = new Category { Name = "Recent".Translate() };
        private Category FavoriteCategory { get; } = new Category { Name = "Favorites".Translate() };

        /// <summary>
        /// Untranslated key; every comparison with a category name translates it first, matching
        /// the entry that GetCategoryNames puts at the head of CategoryNames.
        /// </summary>
        private const string _allCategoryName = "All";

        private IFiltersInfo _filtersInfo;
        private FiltersPanelModel _model;
        private ObservableCollection<Category> _categories;
        private ObservableCollection<Category> _selectedCategories;
        private ObservableCollection<AdjustmentLayer> _adjustmentLayers;
        private string _description;
        private BitmapSource _imageBefore;
        private BitmapSource _imageAfter;
        private bool _nameVisible;
        private DelegateCommand<string> _categoryselectedCommand;
        private DelegateCommand<AdjustmentLayer> _layerCommand;
        private DelegateCommand<AdjustmentLayer> _addFilterCommand;
        private DelegateCommand<AdjustmentLayer> _addFavoriteFilterCommand;
        private DelegateCommand<AdjustmentLayer> _deleteFavoriteFilterCommand;
        /// <summary>
        /// Single pool of layers shared by every category. All lookups by identifier or name go
        /// through it, so it must be filled before favorites, recent and categories are built.
        /// </summary>
        private readonly List<AdjustmentLayer> _allAdjustmentLayers = new List<AdjustmentLayer>();
        private DelegateCommand _closeAddPanelCommand;
        private DelegateCommand _clearSearchTextCommand;
        private string _searchText;
        /// <summary>
        /// Last layer reported by the model, kept so OnFiltersGroupChanged can reapply Develop
        /// visibility; it is null until the first event.
        /// </summary>
        private ILayer _currentLayer;

        public FiltersPanelViewModel(LuminarContainer container)
        {
            Init(container);
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    // A non-empty search switches the view to All first (a reference comparison
                    // with AllCategories), so matches in every category can be shown, not only
                    // those in the current one.
                    if (!string.IsNullOrEmpty(_searchText) && SelectedCategories != AllCategories)
                    {
                        CategorySelectedCommandExecute("All".Translate());
                    }
                    HideNotSearchedFilters(value);
                    RaisePropertyChanged(() => SearchText);
                }
            }
        }

        public ObservableCollection<Category> SelectedCategories
        {
            get { return _selectedCategories; }
            set
            {
                if (_selectedCategories != value)
                {
                    _selectedCategories = value;
                    RaisePropertyChanged(() => SelectedCategories);
                }
            }
        }

        /// <summary>
        /// Holds only the regular categories, without Favorites and Recent; InitCategories assigns
        /// it and the All view shows it.
        /// </summary>
        public ObservableCollection<Category> AllCategories { get; set; }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// Holds "All" followed by the names of every entry in _categories, Favorites and Recent
        /// included.
        /// </summary>
        public ObservableCollection<string> CategoryNames { get; set; }

        /// <summary>
        /// True only while the All view is shown; CategorySelectedCommandExecute sets it.
        /// </summary>
        public bool NameVisible
        {
            get { return _nameVisible; }
            set
            {
                if (_nameVisible != value)
                {
                    _nameVisible = value;
                    RaisePropertyChanged(() => NameVisible);
                }
            }
        }

        public BitmapSource ImageBefore
        {
            get { return _imageBefore; }
            set
            {
                _imageBefore = value;
                RaisePropertyChanged(() => ImageBefore);
            }
        }

        public BitmapSource ImageAfter
        {
            get { return _imageAfter; }
            set
            {
                _imageAfter = value;
                RaisePropertyChanged(() => ImageAfter);
            }
        }

        public ObservableCollection<AdjustmentLayer> AdjustmentLayers
        {
            get { return _adjustmentLayers; }
            set
            {
                _adjustmentLayers = value;
                RaisePropertyChanged(() => AdjustmentLayers);
            }
        }

        public DelegateCommand<string> CategorySelectedCommand
        {
            get
            {
                return _categoryselectedCommand ?? (_categoryselectedCommand = new DelegateCommand<string>(CategorySelectedCommandExecute));
            }
        }

        public DelegateCommand<AdjustmentLayer> LayerSelectedCommand
        {
            get
            {
                return _layerCommand ?? (_layerCommand = new DelegateCommand<AdjustmentLayer>(LayerSelectedCommandExecute));
            }
        }

        public DelegateCommand<AdjustmentLayer> AddFilterCommand
        {
            get
            {
                return _addFilterCommand ?? (_addFilterCommand = new DelegateCommand<AdjustmentLayer>(AddFilterCommandExecute));
            }
        }

        public DelegateCommand<AdjustmentLayer> AddFavoriteFilterCommand
        {
            get
            {
                return _addFavoriteFilterCommand ?? (_addFavoriteFilterCommand = new DelegateCommand<AdjustmentLayer>(AddFavoriteFilterCommandExecute));
            }
        }

        public DelegateCommand<AdjustmentLayer> DeleteFavoriteFilterCommand
        {
            get
            {
                return _deleteFavoriteFilterCommand ?? (_deleteFavoriteFilterCommand = new DelegateCommand<AdjustmentLayer>(DeleteFavoriteFilterCommandExecute));
            }
        }

        public DelegateCommand CloseAddPanelCommand
        {
            get
            {
                // Wraps the model's CloseAddPanel; _model is set in Init during construction.
                return _closeAddPanelCommand ?? (_closeAddPanelCommand = new DelegateCommand(_model.CloseAddPanel));
            }
        }

        public DelegateCommand ClearSearchTextCommand
        {
            get
            {
                return _clearSearchTextCommand ?? (_clearSearchTextCommand = new DelegateCommand(ClearSearchText));
            }
        }

        /// <summary>
        /// Order matters here. Categories must exist before CategoryNames and the All selection are
        /// built, and SetDefaults reads index 2 of the built list, which is the first regular
        /// category.
        /// </summary>
        private void Init(LuminarContainer container)
        {
            // Resolved from the application-wide container, not from the LuminarContainer
            // argument.
            _filtersInfo = ApplicationEnvironment.IOContainer.Instance.Resolve<IFiltersInfo>();
            _model = new FiltersPanelModel(container);
            _model.CurrentLayerChanged += OnCurrentLayerChanged;
            _model.FiltersGroupChanged += OnFiltersGroupChanged;

            _categories = InitCategories();
            CategoryNames = new ObservableCollection<string>(GetCategoryNames(_categories));

            CategorySelectedCommandExecute("All".Translate());

            SetDefaults(_categories);
        }

        private void HideNotSearchedFilters(string searchString)
        {
            // A layer stays visible when its name or description contains the search text,
            // ignoring case under the current culture. An empty string matches because IndexOf
            // returns 0 for it. Example: "vig" keeps a layer named "Vignette".
            foreach (AdjustmentLayer layer in _allAdjustmentLayers)
            {
                if (layer.Name.CaseInsensitiveContains(searchString)
                    || layer.InfoDescription.CaseInsensitiveContains(searchString)
                    || string.IsNullOrEmpty(searchString))
                {
                    layer.IsVisible = true;
                }
                else
                {
                    layer.IsVisible = false;
                }
            }

            // A category is hidden when none of its layers is visible, so an empty category is
            // hidden as well. This also covers Favorites and Recent, which are part of
            // _categories.
            foreach (Category category in _categories)
            {
                category.IsVisible = category.AdjustmentLayers.Any(x => x.IsVisible);
            }
        }

        /// <summary>
        /// Null or empty names are ignored. The translated "All" shows AllCategories with layer
        /// names visible. Any other name shows a one-item collection holding the first category
        /// with exactly that name; for example "Favorites" shows only FavoriteCategory.
        /// </summary>
        private void CategorySelectedCommandExecute(string categoryName)
        {
            if (string.IsNullOrEmpty(categoryName))
            {
                return;
            }
            if (categoryName == _allCategoryName.Translate())
            {
                SelectedCategories = AllCategories;
                NameVisible = true;
                return;
            }
            SelectedCategories = new ObservableCollection<Category>(new List<Category> { _categories.FirstOrDefault(x => string.Equals(x.Name, categoryName)) });
            NameVisible = false;
        }

        private void LayerSelectedCommandExecute(AdjustmentLayer layer)
        {
            // A null layer clears the description and both preview images.
            Description = layer?.InfoDescription;
            ImageBefore = layer?.ImageBefore;
            ImageAfter = layer?.ImageAfter;
        }

        private void SetDefaults(ObservableCollection<Category> categories)
        {
            // Favorites and Recent sit at 0 and 1, so index 2 is the first regular category, and
            // its first layer is previewed on start.
            if (categories.Count > 2)
            {
                AdjustmentLayer layer = categories[2].AdjustmentLayers[0];
                LayerSelectedCommandExecute(layer);
            }
        }

        private void AddFilterCommandExecute(AdjustmentLayer layer)
        {
            // Applies the filter to the image through the model, then records it in Recent.
            _model.AddFilter(layer.Identifier, layer.Name);
            AddFilterToRecent(layer);
        }

        private void AddFavoriteFilterCommandExecute(AdjustmentLayer layer)
        {
            AddFilterToFavorite(layer);
        }

        private void DeleteFavoriteFilterCommandExecute(AdjustmentLayer layer)
        {
            DeleteFilterFromFavorite(layer);
        }

        /// <summary>
        /// Moves the layer to the front under a size cap. With a cap of 5 and five entries that
        /// don't include it, the last entry is dropped and the layer goes to index 0. If it was
        /// already listed, it is removed first, leaving four, so nothing else is dropped.
        /// </summary>
        private void AddFilterToRecent(AdjustmentLayer layer)
        {
            if (RecentCategory.AdjustmentLayers.Contains(layer))
            {
                RecentCategory.AdjustmentLayers.Remove(layer);
            }

            if (RecentCategory.AdjustmentLayers.Count >= CommonSettings.Instance.RecentFiltersMaxCount)
            {
                RecentCategory.AdjustmentLayers.RemoveAt(RecentCategory.AdjustmentLayers.Count - 1);
            }
                        
            RecentCategory.AdjustmentLayers.Insert(0, layer);
            // The identifier is persisted on every addition, including when the layer was already
            // in Recent.
            CommonSettings.Instance.AddRecentFilterIdentifiers(layer.Identifier);
        }

        private void DeleteFilterFromFavorite(AdjustmentLayer layer)
        {
            // The list and settings change only when the layer is currently a favorite.
            if (!FavoriteCategory.AdjustmentLayers.Contains(layer))
            {
                return;
            }

            FavoriteCategory.AdjustmentLayers.Remove(layer);
            CommonSettings.Instance.DeleteFavoriteFilterIdentifiers(layer.Identifier);
        }

        private void AddFilterToFavorite(AdjustmentLayer layer)
        {
            // Duplicate adds are ignored, so settings are updated only for a new favorite.
            if (FavoriteCategory.AdjustmentLayers.Contains(layer))
            {
                return;
            }

            FavoriteCategory.AdjustmentLayers.Add(layer);
            CommonSettings.Instance.AddFavoriteFilterIdentifiers(layer.Identifier);
        }

        private void OnFiltersGroupChanged(FiltersGroupChangedParameters parameter)
        {
            // Any missing link from the model to the document yields null, which skips the
            // capacity check; Develop visibility is refreshed either way.
            FiltersService filtersService = _model?.Container?.CurrentImageDocument?.FiltersService;
            if (filtersService != null)
            {
                bool canAddFilter = filtersService.CanAddFilter(_model.Container.CurrentImageDocument);
                if (!canAddFilter)
                {
                    // When the current document accepts no more filters, the add panel is closed
                    // through the same command the view uses.
                    CloseAddPanelCommand.Execute();
                }

            }
            ShowOrHideDevelopFilter(_currentLayer);
        }

        private void OnCurrentLayerChanged(ILayer layer)
        {
            _currentLayer = layer;
            // A null layer leaves names and visibility unchanged. Otherwise every layer in every
            // category is renamed for the new layer's raw state, in parallel across categories
            // and, within each, across its layers.
            if (layer != null)
            {
                Parallel.For(0, _categories.Count, index =>
                {
                    SetAdjustmentLayerNameForCategory(index, layer);
                });
                ShowOrHideDevelopFilter(layer);
            }
        }

        private void SetAdjustmentLayerNameForCategory(int index, ILayer layer)
        {
            Parallel.For(0, _categories[index].AdjustmentLayers.Count, layerIndex =>
            {
                _categories[index].AdjustmentLayers[layerIndex].SetAdjustmentLayerName(layer.IsRaw);
            });
        }

        private void ShowOrHideDevelopFilter(ILayer layer)
        {
            if (layer != null)
            {
                // If the layer's filter group already holds a Develop filter, the panel entry with
                // that filter's name takes its visibility from the filter. Otherwise the "RAW
                // Develop" entry is shown for raw layers and the "Develop" entry for others.
                IFilterDTO filter = GetFilterByType(layer.FiltersGroup.Filters, Filters.Develop);
                if (filter != null)
                {
                    HideFilter(filter);
                }
                else
                {
                    ShowFilter(layer.IsRaw ? "RAW Develop".Translate() : "Develop".Translate());
                }
            }
        }

        private void ShowFilter(string name)
        {
            AdjustmentLayer adjustmentLayer = GetAdjustmentLayerByName(name);
            if (adjustmentLayer == null)
            {
                return;
            }
            adjustmentLayer.IsVisible = true;
        }

        private void HideFilter(IFilterDTO filter)
        {
            AdjustmentLayer adjustmentLayer = GetAdjustmentLayerByName(filter.Name);
            if (adjustmentLayer == null)
            {
                return;
            }
            adjustmentLayer.IsVisible = filter.IsHidden;
        }

        private static IFilterDTO GetFilterByType(IEnumerable<IFilterDTO> filters, Filters filterType)
        {
            // With several filters of the type, the last one in the sequence wins; null when none
            // match.
            return filters.LastOrDefault(f => f.FilterType == filterType);
        }

        private AdjustmentLayer GetAdjustmentLayerByName(string name)
        {
            // Matches Name ignoring case under the invariant culture and returns the first match,
            // or null.
            return _allAdjustmentLayers.FirstOrDefault(l => StringComparer.InvariantCultureIgnoreCase.Compare(l.Name, name) == 0);
        }

        private ObservableCollection<Category> InitCategories()
        {
            ObservableCollection<Category> allCategories = new ObservableCollection<Category>();

            foreach (AdjustmentLayerInfo layerInfo in _filtersInfo.AllLayerInfos)
            {
                // Every known layer gets an object carrying its "_after" sample image, which is
                // null when the resource can't be read.
                _allAdjustmentLayers.Add(new AdjustmentLayer(layerInfo, FilterSampleLoader.GetResourceImage(layerInfo.InfoImageName)));
            }

            // Favorites and Recent are resolved before the categories so they come first in the
            // list.
            InitFavoriteFilters();
            allCategories.Add(FavoriteCategory);

            InitRecentFilters();
            allCategories.Add(RecentCategory);

            List<Category> categories = new List<Category>();

            foreach (CategoryInfo categoryInfo in _filtersInfo.CategoryInfo)
            {
                // Hidden categories are left out, but their layers remain in the pool, so
                // favorites, recent and search still see them.
                if (!categoryInfo.IsHidden)
                {
                    Category category = new Category();
                    category.Name = categoryInfo.Name;

                    List<AdjustmentLayer> categoryLayers = new List<AdjustmentLayer>();

                    categories.Add(category);

                    foreach (AdjustmentLayerInfo layerInfo in categoryInfo.AdjustmentLayersInfo)
                    {
                        // Identifiers are matched by ordinal equality; infos with no layer in the
                        // pool are skipped.
                        AdjustmentLayer layer = _allAdjustmentLayers.FirstOrDefault(x => string.Equals(x.Identifier, layerInfo.Identifier));
                        if (layer != null)
                        {
                            categoryLayers.Add(layer);
                        }
                    }
                    // Sorting uses the names at this point, before any raw renaming by
                    // OnCurrentLayerChanged.
                    category.AdjustmentLayers = new ObservableCollection<AdjustmentLayer>(categoryLayers.OrderBy(x => x.Name));
                }
            }

            // A separate collection that holds the same Category objects as the regular part of
            // _categories.
            AllCategories = new ObservableCollection<Category>(categories);

            allCategories.AddRange(categories);
            return allCategories;
        }

        private List<string> GetCategoryNames(ObservableCollection<Category> categories)
        {
            // Example: with Favorites, Recent and Light in the list, the result is the translated
            // "All", then "Favorites", "Recent" and "Light".
            List<string> categoryNames = new List<string> { _allCategoryName.Translate() };
            categoryNames.AddRange(categories.Select(x => x.Name));
            return categoryNames;
        }

        private void InitRecentFilters()
        {
            // Stored identifiers keep their stored order; any that match no layer in the pool are
            // dropped.
            IEnumerable<string> filterIdentifiers = CommonSettings.Instance.GetRecentFilterIdentifiers().ToList();
            List<AdjustmentLayer> recentFilters = new List<AdjustmentLayer>();

            foreach (string filterIdentifier in filterIdentifiers)
            {
                AdjustmentLayer adjustmentLayer = _allAdjustmentLayers.FirstOrDefault(x => x.Identifier == filterIdentifier);
                if (adjustmentLayer != null)
                {
                    recentFilters.Add(adjustmentLayer);
                }
            }

            RecentCategory.AdjustmentLayers = new ObservableCollection<AdjustmentLayer>(recentFilters);
        }

        private void InitFavoriteFilters()
        {
            IEnumerable<string> filterIdentifiers = CommonSettings.Instance.GetFavoriteFilterIdentifiers().ToList();
            List<AdjustmentLayer> favoriteFilters = new List<AdjustmentLayer>();

            foreach (string filterIdentifier in filterIdentifiers)
            {
                AdjustmentLayer adjustmentLayer = _allAdjustmentLayers.FirstOrDefault(x => x.Identifier == filterIdentifier);
                if (adjustmentLayer != null)
                {
                    // Favorites loaded from settings are flagged here so the view can mark them.
                    adjustmentLayer.IsFavorite = true;
                    favoriteFilters.Add(adjustmentLayer);
                }
            }

            FavoriteCategory.AdjustmentLayers = new ObservableCollection<AdjustmentLayer>(favoriteFilters);
        }

        private void ClearSearchText()
        {
            // Goes through the SearchText setter, so when the text was non-empty every layer
            // becomes visible again and the change is raised.
            SearchText = string.Empty;
        }
    }
}
