/*
 * Acts as the view model for a layer's filters panel. It keeps an observable list of views: a
 * workspaces view first, then one view from FactoryFilters for each visible filter, then a
 * layer-properties view if any filter is visible. Init hands most private handlers to a
 * FiltersGroupModel as delegates. OnFiltersGroupChanged is the main entry point: it drops updates
 * for layers other than the current one, caches the document's filter service and the presets
 * service, rebuilds the list, chooses the selected element and re-queries the menu commands. Other
 * handlers find a filter's view model by ID and push new data, effects or masks into it. Commands
 * pass work to the filter service or the group model, and Init also connects the color-picker
 * mediator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Services;
using Common.Filters.DataModels;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Common.MVVM.DataModels;
using Luminar.Core.Containers;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Factories;
using Luminar.Filters.Models.Filters;
using Luminar.Filters.ViewModels.Filters;
using Luminar.Filters.Views;
using Prism.Commands;
using Common.Localizer;
using Common.Localizer.Helpers;
using Unity;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// Everything is set up in the constructor through Init, so the handlers, commands and the
    /// Filters collection exist before any binding reads them.
    /// </summary>
    public class FiltersGroupViewModel : ObservableItem
    {
        /// <summary>
        /// Each method reads the current image document and render manager from here at call time,
        /// so every call works on the document that is current at that moment.
        /// </summary>
        private readonly LuminarContainer _container;

        private LayoutSelectionModel _layoutSelection;
        /// <summary>
        /// Mirrors LayoutSelectionModel's state. OnLayoutSelectionActiveChanged writes it together
        /// with the group model's IsFilterSelectionEnabled.
        /// </summary>
        private bool _isLayoutSelectionActive;
        private CreateNewUserPresetViewModel _newPresetViewModel;

        private bool _addFiltersIsChecked;
        private FiltersGroupModel _filtersGroupModel;
        /// <summary>
        /// Assigned only in OnFiltersGroupChanged, from the current document, and null until that
        /// runs. IsCanAddFilter, MoveFilterCommandExecute and DeleteAllFiltersCommandExecute all
        /// read it.
        /// </summary>
        private FiltersService _filterService;
        /// <summary>
        /// Resolved from IOContainer on each group change and passed to the new-preset window.
        /// </summary>
        private IPresetsService _presetsService;
        /// <summary>
        /// After a rebuild the order is: workspaces view, then filter views in DTO order, then the
        /// layer-properties view (only if some filter is visible).
        /// </summary>
        private ObservableCollection<FrameworkElement> _filters;
        private FrameworkElement _selectedFilter;
        private ExtraFiltersViewModel _extraFiltersViewModel;
        /// <summary>
        /// Filled once by InitFilterPopup with the panel's menu entries.
        /// </summary>
        private ObservableCollection<ICommonMenuItem> _popupMenuFilter;

        #region properties

        /// <summary>
        /// Главный View для workspaces
        /// </summary>
        public FrameworkElement WorkspacesView => GetWorkspacesView();

        /// <summary>
        /// Главный View для параметров слоя
        /// </summary>
        public FrameworkElement LayerPropertiesView => GetLayerPropertiesView();

        /// <summary>
        /// Raises the change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsLayoutSelectionActive
        {
            get => _isLayoutSelectionActive;
            set
            {
                _isLayoutSelectionActive = value;
                RaisePropertyChanged(() => IsLayoutSelectionActive);
            }
        }
        /// <summary>
        /// Возможность добавить фильтр
        /// </summary>
        public bool IsCanAddFilter => _filterService != null && _container.CurrentImageDocument != null && _filterService.CanAddFilter(_container.CurrentImageDocument);

        public ExtraFiltersViewModel ExtraFiltersViewModel
        {
            get => _extraFiltersViewModel;
            set
            {
                if (value != _extraFiltersViewModel)
                {
                    _extraFiltersViewModel = value;
                    RaisePropertyChanged(() => ExtraFiltersViewModel);
                }
            }
        }

        /// <summary>
        /// Raises the change notification even when the same instance is assigned again, which
        /// forces bound controls to re-read the collection.
        /// </summary>
        public ObservableCollection<FrameworkElement> Filters
        {
            get => _filters;
            set
            {
                if (value != _filters)
                {
                    _filters = value;
                }

                RaisePropertyChanged(() => Filters);
            }
        }

        /// <summary>
        /// Like Filters, notifies on every assignment. OnFiltersGroupChanged sets it after each
        /// rebuild.
        /// </summary>
        public FrameworkElement SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                if (value != _selectedFilter)
                {
                    _selectedFilter = value;
                }

                RaisePropertyChanged(() => SelectedFilter);
            }
        }

        public ObservableCollection<ICommonMenuItem> PopupMenuFilter
        {
            get => _popupMenuFilter;
            set
            {
                _popupMenuFilter = value;
                RaisePropertyChanged(() => PopupMenuFilter);
            }
        }

        /// <summary>
        /// Notifies only on a real change. OnFiltersPanelVisibilityChanged sets it so the toggle
        /// follows the panel's visibility.
        /// </summary>
        public bool AddFiltersIsChecked
        {
            get => _addFiltersIsChecked;
            set
            {
                if (_addFiltersIsChecked != value)
                {
                    _addFiltersIsChecked = value;
                    RaisePropertyChanged(() => AddFiltersIsChecked);
                }
            }
        }

        #endregion  
        #region commands

        /// <summary>
        /// Command fields are created lazily by the public properties below on first access.
        /// </summary>
        private DelegateCommand<ItemsReorderCommandParameters> _moveFilterCommand;
        private DelegateCommand _resetAllFiltersCommand;
        private DelegateCommand _deleteAllFiltersCommand;
        private DelegateCommand _createNewPresetCommand;
        private DelegateCommand _addFiltersCommand;

        private DelegateCommand _collapseAllFiltersCommand;
        private DelegateCommand _expandAllFiltersCommand;

        /// <summary>
        /// Команда перемещения фильтров
        /// </summary>
        public DelegateCommand<ItemsReorderCommandParameters> MoveFilterCommand => _moveFilterCommand ??= new DelegateCommand<ItemsReorderCommandParameters>(MoveFilterCommandExecute);

        /// <summary>
        /// Команда манипуляции панелью фильтров
        /// </summary>
        public DelegateCommand AddFiltersCommand => _addFiltersCommand ??= new DelegateCommand(AddFiltersCommandExecute);

        //// Меню при нажатии на кнопку меню (Filters) ////
        public DelegateCommand ResetAllFiltersCommand => _resetAllFiltersCommand ??= new DelegateCommand(ResetAllFiltersCommandExecute, ResetAllFiltersCommandCanExecute);
        /// <summary>
        /// Its can-execute check, like those of the reset and preset commands, is only re-evaluated
        /// when OnFiltersGroupChanged calls RaiseCanExecuteChanged.
        /// </summary>
        public DelegateCommand DeleteAllFiltersCommand => _deleteAllFiltersCommand ??= new DelegateCommand(DeleteAllFiltersCommandExecute, DeleteAllFiltersCommandCanExecute);
        // ShowCreateNewPresetWindow
        public DelegateCommand ShowCreateNewPresetWindowCommand => _createNewPresetCommand ??= new DelegateCommand(CreateNewPresetCommandExecute, CreateNewPresetCommandCanExecute);
        /// <summary>
        /// Collapse and expand have no can-execute check, so they are always enabled.
        /// </summary>
        public DelegateCommand CollapseAllFiltersCommand => _collapseAllFiltersCommand ??= new DelegateCommand(CollapseAllCommandExecute);
        public DelegateCommand ExpandAllFiltersCommand => _expandAllFiltersCommand ??= new DelegateCommand(ExpandAllCommandExecute);

        #endregion  
        #region ctor, init

        public FiltersGroupViewModel(LuminarContainer container)
        {
            _container = container;

            Init();
        }

        /// <summary>
        /// The order matters. The menu is built first and creates the commands lazily. The group
        /// model comes next because ExtraFiltersViewModel needs it. The workspaces view model must
        /// exist before GetWorkspacesView is first called during a rebuild.
        /// </summary>
        private void Init()
        {
            InitFilterPopup();

            // IsFilterSelectionEnabled copies the field's current value, which is still false at
            // this point. OnLayoutSelectionActiveChanged keeps it in sync afterwards.
            _filtersGroupModel = new FiltersGroupModel
            {
                FiltersGroupChanged = OnFiltersGroupChanged,
                FilterUpdated = OnFilterUpdated,
                FiltersAmountChanged = OnFiltersAmountChanged,
                EffectUpdated = OnEffectUpdated,
                FilterMaskChanged = OnFilterMaskChanged,
                ReinitFiltersGroup = OnReinitFiltersGroup,
                IsFilterSelectionEnabled = IsLayoutSelectionActive,
                CreateNewPreset = CreateNewPresetCommandExecute,
                CollapseAll = OnCollapseAll,
                ExpandAll = OnExpandAll,
                CurrentFilterChanged = OnCurrentFilterChanged,
                ResetAll = ResetAllFiltersCommandExecute,
                FiltersPanelVisibilityChanged = OnFiltersPanelVisibilityChanged
            };

            _layoutSelection = new LayoutSelectionModel();
            // From here on, every selection-state change goes through
            // OnLayoutSelectionActiveChanged.
            _layoutSelection.LayoutSelectionActiveChanged += OnLayoutSelectionActiveChanged;

            _newPresetViewModel = new CreateNewUserPresetViewModel();

            // Shares the same group model, so extra-filter handlers see the same callbacks and
            // data.
            ExtraFiltersViewModel = new ExtraFiltersViewModel(_filtersGroupModel, _container);
            // Most handlers below index into Filters without a null check, so the collection is
            // created here, before any callback can arrive.
            Filters = new ObservableCollection<FrameworkElement>();

            // GetWorkspacesView binds this instance once, as the DataContext of the lazily created
            // view.
            _workspacesViewModel = new WorkspacesViewModel(_container);

            _mediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            // The mediator's color-picker tool runs NavigateToPickerMode, and its availability
            // comes from GetCanNavigateToPickerMode.
            _mediator.ToolsCommands.ColorPicker.ActionExecute = NavigateToPickerMode;
            _mediator.ToolsCommands.ColorPicker.FunctionCanExecute = GetCanNavigateToPickerMode;
        }

        private void InitFilterPopup()
        {
            // Entries appear in this order, with separators between the reset/delete,
            // collapse/expand and preset groups. Each label goes through the translator.
            PopupMenuFilter = new ObservableCollection<ICommonMenuItem>
            {
                new MenuSelectableItem(TranslatorExtension.Translate("Reset All"), ResetAllFiltersCommand),
                new MenuSelectableItem(TranslatorExtension.Translate("Delete All"), DeleteAllFiltersCommand),
                new MenuSeparator(),
                new MenuSelectableItem(TranslatorExtension.Translate("Collapse All"), CollapseAllFiltersCommand),
                new MenuSelectableItem(TranslatorExtension.Translate("Expand All"), ExpandAllFiltersCommand),
                new MenuSeparator(),
                new MenuSelectableItem(TranslatorExtension.Translate("Save Luminar Look..."), ShowCreateNewPresetWindowCommand)
            };
        }
        #endregion     
        #region work with data
        private void OnFiltersPanelVisibilityChanged(bool isVisible)
        {
            AddFiltersIsChecked = isVisible;
        }

        /// <summary>
        /// Команда добавления фильтров
        /// </summary>
        private void AddFiltersCommandExecute()
        {
            // Passes the toggle's current state to the group model, which decides whether to show
            // or hide the add-filters panel.
            _filtersGroupModel.AddFilters(AddFiltersIsChecked);
        }

        /// <summary>
        /// Вызов окна создания нового пресета
        /// </summary>
        private void CreateNewPresetCommandExecute()
        {
            // Opens the window with the current document and the presets service cached by the
            // last group change.
            _newPresetViewModel.ShowWindow(_container.CurrentImageDocument, _presetsService);
        }

        private bool CreateNewPresetCommandCanExecute()
        {
            // Requires a current document and at least one element whose DataContext is a
            // BaseFilterViewModel. Elements with any other DataContext do not count.
            return
                _container?.CurrentImageDocument != null &&
                _filters != null  &&
                _filters.Any(x => x.DataContext is BaseFilterViewModel);
        }

        /// <summary>
        /// Проверяет возможность сброса всех фильтров
        /// </summary>
        /// <returns>Да, если есть фильтры, нет - в противном случае</returns>
        private bool ResetAllFiltersCommandCanExecute()
        {
            // True only when at least one element in Filters holds a BaseFilterViewModel.
            return
                _filters != null && _filters.Any(x => x.DataContext is BaseFilterViewModel);
        }

        /// <summary>
        /// Проверяет возможность удаления всех фильтров
        /// </summary>
        /// <returns>Да, если есть фильтры, нет - в противном случае</returns>
        private bool DeleteAllFiltersCommandCanExecute()
        {
            // Uses the same rule as reset: at least one element in Filters must hold a
            // BaseFilterViewModel.
            return
                _filters != null && _filters.Any(x => x.DataContext is BaseFilterViewModel);
        }

        /// <summary>
        /// Перемещение фильтра на место другого фильтра
        /// </summary>
        private void MoveFilterCommandExecute(ItemsReorderCommandParameters parameters)
        {
            // Only cancellation is caught, and it ends the move silently.
            try
            {
                if (parameters == null)
                {
                    return;
                }

                if (!(parameters.Item is FrameworkElement frameworkElementItem))
                {
                    return;
                }

                // A drop that is not over an element targets the last element in the list. That
                // element is usually the layer-properties view, and the move is then dropped at
                // the next null check unless its DataContext is a BaseFilterViewModel.
                if (!(parameters.MovedOver is FrameworkElement frameworkElementMovedOver))
                {
                    frameworkElementMovedOver = Filters.Last();
                }

                var filterViewModelMovedOver = frameworkElementMovedOver.DataContext as BaseFilterViewModel;
                var filterViewModelMovedItem = frameworkElementItem.DataContext as BaseFilterViewModel;

                // Both the moved item and the target must be filter view models. Otherwise nothing
                // happens.
                if (filterViewModelMovedItem == null || filterViewModelMovedOver == null)
                {
                    return;
                }

                // Passes the two DTOs to the filter service for the current document. This method
                // does not touch Filters itself.
                _filterService.ReorderFilter(_container.CurrentImageDocument, filterViewModelMovedItem.GetModel().GetDTO(), filterViewModelMovedOver.GetModel().GetDTO());
            }
            catch (OperationCanceledException)
            {

            }
        }

        #endregion 
        #region private

        /// <summary>
        /// Drives a full refresh of the panel for one layer. The steps are: check the layer, update
        /// the workspace, refresh the services, rebuild the views, select an element, highlight the
        /// current filter, then re-query the commands.
        /// </summary>
        private void OnFiltersGroupChanged(uint idLayer, IFiltersGroupDTO filtersGroup, IFilterDTO scrollToFilter)
        {
            // With no document or no current layer, the notification is ignored.
            var layerCurrent = (ILayer)_container.CurrentImageDocument?.CurrentLayer;

            if (layerCurrent == null)
            {
                return;
            }

            // Ignores notifications for any layer other than the current one. For example, an
            // update for layer 7 while layer 3 is selected changes nothing.
            if (layerCurrent.ID != idLayer)
            {
                return;
            }

            _workspacesViewModel?.UpdateCurrentWorkspace(layerCurrent.WorkspaceIdentifier, layerCurrent.IsWorkspaceChanged, filtersGroup.Filters);

            // Refreshed on every accepted change, so the service follows whichever document is
            // current.
            _filterService = _container.CurrentImageDocument?.FiltersService;
            // IsCanAddFilter depends on the service just assigned, so the binding is told to
            // re-read it.
            RaisePropertyChanged(() => IsCanAddFilter);

            _presetsService = IOContainer.Instance.Resolve<IPresetsService>();

            // Rebuilds every view before the selection search below, which needs the new elements.
            OnReinitFiltersGroup(filtersGroup);

            if (scrollToFilter != null)
            {
                // Matches by reference, not by value. The first element whose model DTO is the
                // same object as scrollToFilter becomes selected. If none matches, SelectedFilter
                // keeps its previous value.
                for (int i = 0; i < Filters.Count; i++)
                {
                    FrameworkElement filter = Filters[i];
                    BaseFilterViewModel filterViewModel = filter.DataContext as BaseFilterViewModel;

                    if (filterViewModel != null && filterViewModel.GetModel().GetDTO() == scrollToFilter)
                    {
                        SelectedFilter = filter;
                        break;
                    }
                }
            }
            else
            {
                // After a rebuild the first element is the workspaces view, unless the rebuild
                // failed before adding it.
                SelectedFilter = Filters.FirstOrDefault();
            }

            var selectedFilter = _container.CurrentImageDocument?.CurrentFilter;
            // Marks the view model of the document's current filter as the selected layout.
            OnCurrentFilterChanged(selectedFilter);

            // The preset, reset and delete commands are re-queried here.
            ShowCreateNewPresetWindowCommand.RaiseCanExecuteChanged();
            ResetAllFiltersCommand.RaiseCanExecuteChanged();
            DeleteAllFiltersCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clears and regenerates the whole list. FactoryFilters.Reset runs before any view is
        /// requested, and the masks are applied only after the new view models exist.
        /// </summary>
        private void OnReinitFiltersGroup(IFiltersGroupDTO filtersGroup)
        {
            Filters.Clear();
            FactoryFilters.Reset();
            Filters.AddRange(GenerateViewModel(filtersGroup));

            ExtraFiltersViewModel.OnReinitFiltersGroup(filtersGroup);
            UpdateFiltersMask(filtersGroup);
        }

        /// <summary>
        /// Worked example: a group of three filters with one hidden gives the workspaces view, up
        /// to two filter views (a null from the factory is skipped) and the layer-properties view.
        /// If every filter is hidden, only the workspaces view is returned.
        /// </summary>
        private List<FrameworkElement> GenerateViewModel(IFiltersGroupDTO filtersGroup)
        {
            var filtersElement = new List<FrameworkElement>();

            // If any step throws, the exception is swallowed and the elements added up to that
            // point are returned.
            try
            {
                filtersElement.Add(WorkspacesView);

                for (int i = 0; i < filtersGroup.Filters.Count; i++)
                {
                    IFilterDTO filter = filtersGroup.Filters[i];

                    if (filter.IsHidden)
                    {
                        continue;
                    }

                    // The factory receives the current active mode layout and a callback, so views
                    // created later start with the layout the user last worked on.
                    FrameworkElement filterView = FactoryFilters.GetView(_filtersGroupModel, filter, _container.CurrentImageDocument, _container.RenderManager, _activeModeLayout, OnActiveModeLayoutChanged);

                    if (filterView != null)
                    {
                        filtersElement.Add(filterView);
                    }
                }

                // Counts visible DTOs, not created views. The properties view is added even when
                // the factory returned null for every visible filter.
                if (filtersGroup.Filters.Count(x => !x.IsHidden) > 0)
                {
                    var layerPropertiesViewModel = new LayerPropertiesViewModel(_filtersGroupModel);
                    layerPropertiesViewModel.SetAmount(_filtersGroupModel.GetFiltersAmount());

                    // The same LayerPropertiesView instance is reused across rebuilds and gets a
                    // new view model each time, seeded with the group's current amount.
                    LayerPropertiesView.DataContext = layerPropertiesViewModel;

                    filtersElement.Add(LayerPropertiesView);
                }
            }
            catch
            {

            }

            return filtersElement;
        }

        /// <summary>
        /// Replaces DTOs in place without rebuilding the views. Matching is by FilterType, so every
        /// view model of that type takes the DTO. If two DTOs share a type, the later one wins.
        /// </summary>
        private void SetModels(IFiltersGroupDTO filtersGroup)
        {
            if (Filters == null)
            {
                return;
            }

            for (int i = 0; i < filtersGroup.Filters.Count; i++)
            {
                IFilterDTO filter = filtersGroup.Filters[i];

                for (int f = 0; f < Filters.Count; f++)
                {
                    var filterViewModel = Filters[f].DataContext as BaseFilterViewModel;

                    if (filterViewModel != null)
                    {
                        FilterModel filterModel = filterViewModel.GetModel();

                        if (filterModel.GetDTO().FilterType == filter.FilterType)
                        {
                            filterModel.SetDTO(filter);
                        }
                    }
                }
            }

            // The extra filter is refreshed only when it currently has a view model.
            if (ExtraFiltersViewModel.GetFilterViewModel() != null)
            {
                ExtraFiltersViewModel.OnReinitFiltersGroup(filtersGroup);
            }
        }

        private void OnLayoutSelectionActiveChanged(bool isLayoutSelectionActive)
        {
            IsLayoutSelectionActive = isLayoutSelectionActive;

            if (_filtersGroupModel != null)
            {
                _filtersGroupModel.IsFilterSelectionEnabled = isLayoutSelectionActive;
            }
        }

        /// <summary>
        /// Walks from the end because the layer-properties view is added last. Only the first match
        /// found is updated.
        /// </summary>
        private void OnFiltersAmountChanged(double amount)
        {
            for (int i = Filters.Count - 1; i > -1; i--)
            {
                if (Filters[i].DataContext is LayerPropertiesViewModel filterViewModel)
                {
                    filterViewModel.SetAmount(amount);
                    break;
                }
            }
        }

        private void OnFilterUpdated(IFilterDTO filter)
        {
            if (filter == null)
            {
                return;
            }

            // For a sub-filter ID, this returns the parent filter's view model.
            BaseFilterViewModel filterViewModel = GetFilterViewModel(filter.ID);

            if (filterViewModel == null)
            {
                return;
            }

            // The DTO is replaced only when the view model's own ID matches. A sub-filter update
            // leaves the parent's DTO alone but still refreshes it.
            if (filterViewModel.GetModel().GetDTO()?.ID == filter.ID)
            {
                filterViewModel.GetModel().SetDTO(filter);
            }

            filterViewModel.UpdateFilter();
        }

        /// <summary>
        /// Finds the owning view model, updates the matching effect's visual value if there is one,
        /// then always refreshes the view. A null effect only triggers the refresh.
        /// </summary>
        private void OnEffectUpdated(uint idLayer, uint idFilter, IEffectDTO effect)
        {
            if (_filtersGroupModel == null)
            {
                return;
            }

            BaseFilterViewModel filterViewModel = GetFilterViewModel(idFilter);

            if (filterViewModel == null)
            {
                return;
            }

            if (effect != null)
            {
                IEffectModel effectModel = null;

                IList<IEffectModel> effects = filterViewModel.GetModel().Effects;

                // Matches on both ParamName and EffectName. The loop does not stop at a match, so
                // the last matching effect is the one updated.
                for (int i = 0; i < effects.Count; i++)
                {
                    IEffectModel filterEffect = effects[i];

                    if (filterEffect.ParamName == effect.ParamName && filterEffect.EffectName == effect.EffectName)
                    {
                        effectModel = filterEffect;
                    }
                }

                if (effectModel != null)
                {
                    effectModel.SetVisualValue(effect.Value);
                }
            }

            filterViewModel.UpdateFilter();
        }

        /// <summary>
        /// Looks up the extra filter first, then the main list. Both handlers that take a filter ID
        /// from the group model use this lookup.
        /// </summary>
        private BaseFilterViewModel GetFilterViewModel(uint idFilter)
        {
            if (_filtersGroupModel == null)
            {
                return null;
            }

            var extraFilterView = ExtraFiltersViewModel.GetFilterViewModel();

            if (extraFilterView != null && extraFilterView.GetModel().GetDTO().ID == idFilter)
            {
                return extraFilterView;
            }

            return GetFilterById(idFilter);
        }

        /// <summary>
        /// Returns the first view model whose DTO has this ID or lists it among its SubFilters. For
        /// example, asking for ID 12 returns a filter with ID 5 if one of its sub-filters has ID
        /// 12. Returns null if nothing matches.
        /// </summary>
        private BaseFilterViewModel GetFilterById(uint idFilter)
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                var filterViewModel = Filters[i].DataContext as BaseFilterViewModel;

                if (filterViewModel != null)
                {
                    IFilterDTO filter = filterViewModel.GetModel().GetDTO();

                    if (filter != null)
                    {
                        if (filter.ID == idFilter)
                        {
                            return filterViewModel;
                        }

                        if (filter.SubFilters != null && filter.SubFilters.Any(subFilter => subFilter.ID == idFilter))
                        {
                            return filterViewModel;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches only the main list, not the extra filter. On a match the mask is stored and the
        /// view refreshed; otherwise the ID may belong to a DodgeBurn brush filter.
        /// </summary>
        private void OnFilterMaskChanged(uint idFilter, System.Windows.Media.Imaging.BitmapSource image)
        {
            if (_filtersGroupModel == null)
            {
                return;
            }

            BaseFilterViewModel filterViewModel = GetFilterById(idFilter);

            if (filterViewModel != null)
            {
                filterViewModel.ImageMask = image;
                filterViewModel.UpdateFilter();
                return;
            }

            FilterDodgeBurnMaskChanged(idFilter, image);
        }

        /// <summary>
        /// Refreshes every DodgeBurn view whose brush filter has this ID. It does not set the mask
        /// image.
        /// </summary>
        private void FilterDodgeBurnMaskChanged(uint idFilter, System.Windows.Media.Imaging.BitmapSource image)
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                var filterViewModelCommon = Filters[i].DataContext as BaseFilterViewModel;

                if (filterViewModelCommon != null)
                {
                    IFilterDTO filterCommon = filterViewModelCommon.GetModel().GetDTO();

                    if (filterCommon != null && filterCommon.FilterType == global::Common.Infrastructure.Enums.Filters.DodgeBurn)
                    {
                        var filterModelDodgeBurn = filterViewModelCommon.GetModel() as DodgeBurn;

                        // A DodgeBurn-typed DTO whose model is not a DodgeBurn ends the whole
                        // scan, not just this element.
                        if (filterModelDodgeBurn == null)
                        {
                            return;
                        }

                        if (filterModelDodgeBurn.GetBrushFilter().ID == idFilter)
                        {
                            filterViewModelCommon.UpdateFilter();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares by reference. Every filter view model gets the selected DTO, and only the one
        /// holding that exact DTO is flagged. Passing null clears the flag on all of them.
        /// </summary>
        private void OnCurrentFilterChanged(IFilterDTO selectedFilter)
        {
            if (Filters == null)
            {
                return;
            }

            for (int i = 0; i < Filters.Count; i++)
            {
                var filterViewModel = Filters[i].DataContext as BaseFilterViewModel;

                if (filterViewModel != null)
                {
                    filterViewModel.IsSelectedLayout = filterViewModel.GetModel().GetDTO() == selectedFilter;
                    filterViewModel.SelectedLayout = selectedFilter;
                }
            }
        }

        private void UpdateFiltersMask(IFiltersGroupDTO filtersGroup)
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                if (Filters[i].DataContext is BaseFilterViewModel filterViewModel)
                {
                    // Copies each model's own DTO mask. A view model whose DTO is null gets a null
                    // mask.
                    filterViewModel.ImageMask = filterViewModel.GetModel().GetDTO()?.ImageMask;
                }
            }
        }

        /// <summary>
        /// Wraps every filter view. The group model's CollapseAll and the menu command both arrive
        /// here.
        /// </summary>
        private void OnCollapseAll()
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                if (Filters[i].DataContext is BaseFilterViewModel filterViewModel)
                {
                    filterViewModel.SetIsFilterWrapped(true);
                }
            }
        }

        /// <summary>
        /// The reverse of OnCollapseAll: every filter view is unwrapped.
        /// </summary>
        private void OnExpandAll()
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                if (Filters[i].DataContext is BaseFilterViewModel filterViewModel)
                {
                    filterViewModel.SetIsFilterWrapped(false);
                }
            }
        }

        /// <summary>
        /// Сброс всех фильтров текущего слоя
        /// </summary>
        internal void ResetAllFiltersCommandExecute()
        {
            // Without a current layer the reset does nothing.
            var layerCurrent = _container.CurrentImageDocument?.CurrentLayer;

            if (layerCurrent == null)
            {
                return;
            }

            // Each model is reset locally first, then the group model resets the layer by name.
            // Only cancellation of the second step is caught.
            for (int i = 0; i < Filters.Count; i++)
            {
                if (Filters[i].DataContext is BaseFilterViewModel filterViewModel)
                {
                    filterViewModel.GetModel().BatchReset();
                }
            }

            try
            {
                _filtersGroupModel.ResetAllFilters(layerCurrent.Name);
            }
            catch (OperationCanceledException)
            {

            }
        }

        /// <summary>
        /// Удаление всех фильтров текущего слоя
        /// </summary>
        internal void DeleteAllFiltersCommandExecute()
        {
            try
            {
                // If no filter service has been cached yet, the null-conditional call makes this a
                // no-op. The document's cancellation token goes to the service.
                var layerCurrent = _container.CurrentImageDocument?.CurrentLayer;

                if (layerCurrent != null)
                {
                    _filterService?.DeleteAllFilters(_container.CurrentImageDocument, layerCurrent, _container.CurrentImageDocument.CancellationToken);
                }
            }
            catch (OperationCanceledException)
            {

            }
        }

        /// <summary>
        /// Menu wrapper around OnCollapseAll, so the menu and the group model's delegate behave the
        /// same.
        /// </summary>
        private void CollapseAllCommandExecute()
        {
            OnCollapseAll();
        }

        /// <summary>
        /// Menu wrapper around OnExpandAll.
        /// </summary>
        private void ExpandAllCommandExecute()
        {
            OnExpandAll();
        }

        /// <summary>
        /// Текущий ModeLayout над которым в данный момент работает пользователь
        /// если пользователь находится в режиме Dodge и Burn (в background), но не в режиме цвета, то это попросту background слой у Dodge Burn
        /// если пользователь находится в режиме White Balance и работает конкретно с Temperature, то это значит что activeModeLayoutId указывает на Temperature
        /// </summary>
        private ILayout _activeModeLayout;

        /// <summary>
        /// Toggles color-picker mode using the first DevelopViewModel found in the list. If none is
        /// found, nothing happens.
        /// </summary>
        private void NavigateToPickerMode()
        {
            var viewmodel = Filters.FirstOrDefault(f => f.DataContext is DevelopViewModel)?.DataContext as DevelopViewModel;

            if (viewmodel == null)
            {
                return;
            }

            // When the picker module is already current, the checkbox is cleared and navigation
            // returns to Adjustments. Otherwise the develop filter's DTO is sent to the group
            // model first, and then the picker opens.
            bool isCurrentModuleOn = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.ColorPicker);

            viewmodel.IsShowPickerChecked = !isCurrentModuleOn;

            if (isCurrentModuleOn)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Adjustments);
            }
            else
            {
                _filtersGroupModel.RaisePickerFilterChanged(viewmodel.GetModel().GetDTO());
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.ColorPicker);
            }
        }

        /// <summary>
        /// Available only when a DevelopViewModel is in the list and the current module is
        /// Adjustments or ColorPicker.
        /// </summary>
        private bool GetCanNavigateToPickerMode()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();

            return Filters.Any(f => f.DataContext is DevelopViewModel)
                && (currentModule == NavigationToViewEnum.Adjustments || currentModule == NavigationToViewEnum.ColorPicker);
        }

        /// <summary>
        /// Stores the layout so later rebuilds pass it to FactoryFilters, then tells every filter
        /// view model about it.
        /// </summary>
        private void OnActiveModeLayoutChanged(ILayout filterDTO)
        {
            _activeModeLayout = filterDTO;

            for (int i = 0; i < Filters.Count; i++)
            {
                if (Filters[i].DataContext is BaseFilterViewModel viewModel && viewModel != null)
                {
                    viewModel.OnCurrentActiveLayoutChanged(filterDTO);
                }
            }
        }
        #endregion

        #region  mediator
        /// <summary>
        /// Created once, on first access through WorkspacesView.
        /// </summary>
        private FrameworkElement _workspacesView;
        /// <summary>
        /// Obtained in Init. Its color-picker tool is connected to this class's handlers.
        /// </summary>
        private ICommonCommandMediatorContainer _mediator;
        private WorkspacesViewModel _workspacesViewModel;

        /// <summary>
        /// Builds the view lazily and binds whatever _workspacesViewModel holds at that moment, so
        /// Init must assign that field before the first rebuild.
        /// </summary>
        private FrameworkElement GetWorkspacesView()
        {
            if (_workspacesView == null)
            {
                _workspacesView = new WorkspacesView
                {
                    DataContext = _workspacesViewModel
                };
            }

            return _workspacesView;
        }
        #endregion

        #region LayerPropertiesView
        private FrameworkElement _layerPropertiesView;

        /// <summary>
        /// Creates one LayerPropertiesView on first access and returns the same instance
        /// afterwards. Each rebuild replaces its DataContext.
        /// </summary>
        private FrameworkElement GetLayerPropertiesView()
        {
            return _layerPropertiesView ?? (_layerPropertiesView = new LayerPropertiesView());
        }
        #endregion
    }
}
