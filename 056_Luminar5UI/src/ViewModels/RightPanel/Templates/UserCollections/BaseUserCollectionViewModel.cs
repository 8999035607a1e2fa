/*
 * Abstract view model for a right-panel tab that lists user preset templates and sorts them.
 * Subclasses supply the template models and the child view models. On navigation in, the tab
 * subscribes to notifier and image-creator events, fills and sorts Children, then starts preview
 * generation. Navigating away cancels generation and removes those handlers. The sort type and
 * ascending/descending choice are loaded from and saved to common settings per CollectionType.
 * Each sort rebuilds Children and renumbers the custom preset order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Common.Settings;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Luminar5.UI.Helpers;
using Luminar5.UI.MenuItems;
using Luminar5R.ApplicationModules;
using Prism.Commands;
using Luminar5.Core.Templates.Entities.Previews.Presets;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    public abstract class BaseUserCollectionViewModel : BaseUserTemplatesTab<BaseTemplateViewModel>
    {
        private readonly ITemplateNotifier _templateNotifier;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplateImageCreator _templateImageCreator;
        private readonly IRenderManager _renderManager;
        
        /// <summary>
        /// Reused for every sort; SortChildren reconfigures it before each OrderBy, so it carries
        /// no state between sorts that matters.
        /// </summary>
        private readonly PresetsComparer _presetsComparer;
        
        /// <summary>
        /// Stores the sort choices per collection type, read by SetSortSettings and written by
        /// SaveSortSettings.
        /// </summary>
        protected readonly ICommonSettings _settings;

        private ObservableCollection<SortPresetMenuItem> _orderTypeItemsList;
        private ObservableCollection<SortPresetMenuItem> _sortMenuItemsList;
        private DelegateCommand _mouseLeaveCommand;
        private DelegateCommand _mouseEnterCommand;

        /// <summary>
        /// Points at an entry of SortMenuItemsList, chosen by matching PresetSortType in
        /// SetSortSettings or SelectCustomOrderSortPreset; null when nothing matches.
        /// </summary>
        private SortPresetMenuItem _sortMenuItemSelected;
        private SortPresetMenuItem _orderTypeItemSelected;

        /// <summary>
        /// The two menu lists must be built before InitSortSettings runs, because SetSortSettings
        /// picks the selected items by searching them.
        /// </summary>
        protected BaseUserCollectionViewModel(
            ITemplateNotifier templateNotifier,
            IDispatcher dispatcher,
            ITemplatesTabNavigator tabNavigator,
            UserTemplateCollectionModel model,
            ITemplateImageCreator templateImageCreator,
            IRenderManager renderManager, 
            ICommonSettings settings)
            : base(model, dispatcher, tabNavigator, templateNotifier, settings)
        {
            _templateNotifier = templateNotifier;
            _dispatcher = dispatcher;
            _templateImageCreator = templateImageCreator;
            _renderManager = renderManager;
            _settings = settings;
            _presetsComparer = new PresetsComparer();
            InitOrderTypeItemsList();
            InitSortMenuItemsList();
            InitSortSettings();
        }
        
        /// <summary>
        /// SortChildren replaces this collection with a new instance instead of reordering it in
        /// place, so bindings rely on the PropertyChanged raised there.
        /// </summary>
        public override RangeObservableCollection<BaseTemplateViewModel> Children { get; protected set; } 
            = new RangeObservableCollection<BaseTemplateViewModel>();
        public SortPresetMenuItem SortMenuItemSelected
        {
            get => _sortMenuItemSelected;
            set => SetProperty(ref _sortMenuItemSelected, value);
        }

        public SortPresetMenuItem OrderTypeItemSelected
        {
            get => _orderTypeItemSelected;
            set => SetProperty(ref _orderTypeItemSelected, value);
        }

        public ObservableCollection<SortPresetMenuItem> SortMenuItemsList
        {
            get => _sortMenuItemsList;
            set => SetProperty(ref _sortMenuItemsList, value);
        }

        public ObservableCollection<SortPresetMenuItem> OrderTypeItemsList
        {
            get => _orderTypeItemsList;
            set => SetProperty(ref _orderTypeItemsList, value);
        }

        private DelegateCommand _sortCommand;

        /// <summary>
        /// Created on first access; each execution saves the current sort choices and then
        /// re-sorts.
        /// </summary>
        public DelegateCommand SortCommand
        {
            get
            {
                return _sortCommand ?? (_sortCommand = new DelegateCommand(SortCommandExecute));
            }
        }

        private DelegateCommand _orderViewTypeCommand;

        /// <summary>
        /// Shares its behaviour with SortCommand: the ascending/descending choice is persisted and
        /// Children is re-sorted.
        /// </summary>
        public DelegateCommand OrderTypeChangedCommand
        {
            get
            {
                return _orderViewTypeCommand ?? (_orderViewTypeCommand = new DelegateCommand(OrderTypeChangedCommandExecute));
            }
        }

        public ICommand MouseEnterCommand
        {
            get
            {
                return _mouseEnterCommand ?? (_mouseEnterCommand = new DelegateCommand(OnMouseEnter));
            }
        }

        public ICommand MouseLeaveCommand
        {
            get
            {
                return _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand(OnMouseLeave));
            }
        }

        /// <summary>
        /// Order matters here. Children are added and sorted first (sorting also saves the current
        /// settings). Only after that are the preview handlers attached and generation started, so
        /// previews are requested for the loaded models.
        /// </summary>
        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            _templateNotifier.NameChanged += OnNameChanged;
            _templateNotifier.PresetAdded += OnPresetAdded;
            var templates = GetTemplates().Select(CreateChild);
            Children.AddRange(templates);
            SortCommandExecute();
            _templateImageCreator.CachedCleared += OnCacheCleared;
            _templateImageCreator.PreviewGenerated += OnPreviewGenerated;
            StartGeneratePreviews();
        }
        
        /// <summary>
        /// Pending preview generation is cancelled before its events are unhooked, and every
        /// handler attached in OnNavigateTo is removed here.
        /// </summary>
        public override void OnNavigateFrom()
        {
            base.OnNavigateFrom();
            _templateImageCreator.CancelPreviewGenerationIfNeed();
            _templateNotifier.NameChanged -= OnNameChanged;
            _templateNotifier.PresetAdded -= OnPresetAdded;
            _templateImageCreator.CachedCleared -= OnCacheCleared;
            _templateImageCreator.PreviewGenerated -= OnPreviewGenerated;
        }

        protected abstract BaseCollectionTemplateViewModel CreateChild(INewTemplateModel templateModel);
        protected abstract IEnumerable<INewTemplateModel> GetTemplates();

        /// <summary>
        /// Positions are 1-based and follow the current order of Children. With three children
        /// holding PresetOrder 3, 1, 2, they receive 1, 2, 3. The update method is called only
        /// where the stored value differs, so unchanged children are not touched. isFavorite
        /// selects which order field is compared and written.
        /// </summary>
        protected void UpdatePresetsOrder(bool isFavorite)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                var index = i + 1;
                if (isFavorite == true)
                {
                    if (Children[i].FavoritesOrder != index)
                    {
                        Children[i].UpdateFavoriteOrder(index);
                    }
                }
                else
                {
                    if (Children[i].PresetOrder != index)
                    {
                        Children[i].UpdateUserPresetOrder(index);
                    }
                }
            }
        }

        /// <summary>
        /// The child is located by model equality. Its removal is posted through the dispatcher, so
        /// it happens later on the dispatcher rather than before this method returns.
        /// </summary>
        protected override void OnTemplateDeleted(INewTemplateModel templateModel)
        {
            var templateToDelete = Children.FirstOrDefault(x => x.Model.Equals(templateModel));
            if (templateToDelete != null)
            {
                _dispatcher.BeginInvoke(() =>
                {
                    Children.Remove(templateToDelete);
                });
            }
        }

        /// <summary>
        /// Preview show and hide are tied to hover only while the Preset module is the current
        /// navigation target; elsewhere hovering has no effect.
        /// </summary>
        private void OnMouseEnter()
        {
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Preset))
            {
                _renderManager.ShowPreview();
            }
        }

        private void OnMouseLeave()
        {
            if (NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Preset))
            {
                _renderManager.HidePreview();
            }
        }

        /// <summary>
        /// Clearing the image cache triggers regeneration for every model currently in Children.
        /// </summary>
        private void OnCacheCleared()
        {
            StartGeneratePreviews();
        }

        private void StartGeneratePreviews()
        {
            // The models are copied into a list first, so the image creator receives a fixed
            // snapshot even if Children is replaced by a later sort.
            var templates = Children.Select(x => x.Model).ToList();
            _templateImageCreator.GenerateTemplatesPreview(templates);
        }

        /// <summary>
        /// Checks for completion only when performance profiling is enabled. The log entry is
        /// written each time a preview arrives while all previews exist.
        /// </summary>
        private void OnPreviewGenerated()
        {
            if (LogSettings.IsProfilePerformance)
            {
                if (IsAllPreviewGenerated())
                {
                    WriteLog("PreviewPresetsGenerated");
                }
            }
        }

        private bool IsAllPreviewGenerated()
        {
            if (Children != null)
            {
                // True when no child lacks a preview, which includes an empty Children collection;
                // false only when Children is null.
                return Children.Where(template => template.IsPreviewExist == false).Count() == 0;
            }

            return false;
        }
        
        /// <summary>
        /// Only changes the selection when a Custom Order entry exists; it neither sorts nor saves
        /// settings by itself.
        /// </summary>
        protected void SelectCustomOrderSortPreset()
        {
           var presetMenuItem = SortMenuItemsList.FirstOrDefault(x => x.PresetSortType == PresetSortTypeEnum.CustomOrder);
           if (presetMenuItem != null)
           {
               SortMenuItemSelected = presetMenuItem;
           }
        }

        /// <summary>
        /// The order of entries is the menu order; the Separator entry has no Name and only divides
        /// Custom Order from the other sort types.
        /// </summary>
        private void InitSortMenuItemsList()
        {
            var items = new List<SortPresetMenuItem>
            {
                new SortPresetMenuItem()
                {
                    Name = TranslatorExtension.Translate("Custom Order"),
                    PresetSortType = PresetSortTypeEnum.CustomOrder
                },
                new SortPresetMenuItem()
                {
                    PresetSortType = PresetSortTypeEnum.Separator
                },
                new SortPresetMenuItem()
                {
                    Name = TranslatorExtension.Translate("Recently Added"),
                    PresetSortType = PresetSortTypeEnum.RecentlyAdded
                },
                new SortPresetMenuItem()
                {
                    Name = TranslatorExtension.Translate("Preset Name"),
                    PresetSortType = PresetSortTypeEnum.PresetName
                }
            };

            SortMenuItemsList = new ObservableCollection<SortPresetMenuItem>(items);
        }

        private void InitOrderTypeItemsList()
        {
            var items = new List<SortPresetMenuItem>
            {
                new SortPresetMenuItem()
                {
                    Name = TranslatorExtension.Translate("Ascending"),
                    PresetSortType = PresetSortTypeEnum.Ascending
                },
                new SortPresetMenuItem()
                {
                    Name = TranslatorExtension.Translate("Descending"),
                    PresetSortType = PresetSortTypeEnum.Descending
                }
            };

            OrderTypeItemsList = new ObservableCollection<SortPresetMenuItem>(items);
        }

        /// <summary>
        /// Virtual so subclasses can read settings for a collection type other than CollectionType;
        /// it runs from the base constructor.
        /// </summary>
        protected virtual void InitSortSettings()
        {
            SetSortSettings(CollectionType);
        }

        protected virtual void SavePresetSortSettings()
        {
            SaveSortSettings(CollectionType);
        }

        /// <summary>
        /// When the stored settings come back null, the tab falls back to Recently Added,
        /// Descending. The selected items are then found by matching PresetSortType in the two menu
        /// lists.
        /// </summary>
        protected void SetSortSettings(PresetCollectionType collectionType)
        {
            var sortSettings = _settings.GetPresetsSortSettings().FirstOrDefault(x => x.Item1 == collectionType).Item2;
            if (sortSettings == null)
            {
                sortSettings = new PresetsSortSettings()
                {
                    SortType = PresetSortTypeEnum.RecentlyAdded, //by default
                    OrderType = PresetSortTypeEnum.Descending
                };
            }
            
            SortMenuItemSelected = SortMenuItemsList.FirstOrDefault(x => x.PresetSortType == sortSettings.SortType);
            OrderTypeItemSelected = OrderTypeItemsList.FirstOrDefault(x => x.PresetSortType == sortSettings.OrderType);
        }
        /// <summary>
        /// Persists whatever is currently selected, so both selections must be set before this is
        /// called.
        /// </summary>
        protected void SaveSortSettings(PresetCollectionType collectionType)
        {
            _settings.SavePresetsSortSettings(collectionType, new PresetsSortSettings()
            {
                SortType = SortMenuItemSelected.PresetSortType,
                OrderType = OrderTypeItemSelected.PresetSortType
            });
        }

        /// <summary>
        /// SortCommand and OrderTypeChangedCommand run the same steps: persist first, then sort.
        /// </summary>
        private void SortCommandExecute()
        {
            SavePresetSortSettings();
            SortChildren();
        }

        private void OrderTypeChangedCommandExecute()
        {
            SavePresetSortSettings();
            SortChildren();
        }

        /// <summary>
        /// Other sort types do not depend on the name, so the list keeps its order when one of them
        /// is active.
        /// </summary>
        private void OnNameChanged(INewTemplateModel model)
        {
            // don't resort by adding time (because only modify)
            if (SortMenuItemSelected.PresetSortType == PresetSortTypeEnum.PresetName)
            {
                SortChildren();
            }
        }

        /// <summary>
        /// Every added preset triggers a full re-sort with the current settings.
        /// </summary>
        private void OnPresetAdded()
        {
            SortChildren();
        }

        /// <summary>
        /// The comparer gets the selected sort and order types on every call. The sorted sequence
        /// becomes a new collection, and the custom preset order (isFavorite false) is rewritten to
        /// match the new positions. The favourites order is left unchanged. PropertyChanged is
        /// raised last because the collection instance was replaced.
        /// </summary>
        protected override void SortChildren()
        {
            _presetsComparer.SetComparerSettings(SortMenuItemSelected.PresetSortType, OrderTypeItemSelected.PresetSortType, false);
            var sortedItems = Children.OrderBy(x => x, _presetsComparer);
            Children = new RangeObservableCollection<BaseTemplateViewModel>(sortedItems);//update preset order
            UpdatePresetsOrder(false);
            RaisePropertyChanged(nameof(Children));
        }
    }
}
