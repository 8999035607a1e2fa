/*
 * Mirrors a LayersModel into a bindable ObservableCollection of LayerViewModel rows and exposes
 * lazily created Prism commands that pass user actions (add, remove, rename, move, blend, opacity,
 * mask, merge, image mapping) on to the model. Init subscribes to the model's events, and the
 * handlers either patch the rows in place (insert, remove, move, property updates) or rebuild them
 * all through UpdateLayers. Rows are stored in reverse of the model's order: the first model layer
 * ends up at the last index and each later layer is inserted at index 0. CurrentLayer is the
 * shared state that drives can-execute checks, checked menu items, the blend selection and the
 * show/hide labels. Init must assign _maskCommands and _layersModel before building menus, because
 * several command properties bind to their members the first time they are read.
 */
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.MVVM.DataModels;
using Luminar.Core.Containers;
using Luminar.Layers.Constants;
using Luminar.Layers.DataModels;
using Luminar.Layers.Models;
using Luminar.Layers.Views;
using MiplWrapper;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Luminar.Layers.ViewModels
{
    public partial class LayersViewModel : ObservableItem
    {
        /// <summary>
        /// Supplies CurrentImageDocument, which is handed to every LayerViewModel built here and
        /// read by AddCopyLayerCommandCanExecute.
        /// </summary>
        private readonly LuminarContainer _container;
        /// <summary>
        /// Shared mask commands from the command mediator. Init assigns this before any mask
        /// command property is first read, because those properties capture its members' Execute
        /// and CanExecute at that moment.
        /// </summary>
        private MaskCommandManager _maskCommands;

        /// <summary>
        /// Blend menu item that is currently checked. It is kept so UpdateSelectionBlendMode can
        /// uncheck it before checking the new one, which leaves at most one item checked.
        /// </summary>
        private ICommonMenuItem _blendModeMenuItemSelected;

        /// <summary>
        /// The data source for everything shown here. Its events drive the handlers below, and
        /// every command ends in a call on it.
        /// </summary>
        private LayersModel _layersModel;
        private ObservableCollection<LuminarPopupMenuItem> _popupMenuAddLayer;
        private ObservableCollection<ICommonMenuItem> _popupMenuLayer;
        private ObservableCollection<ICommonMenuItem> _popupMenuLayerSettings;
        private bool _isLayoutSelectionActive;
        private bool _isBrushMode;
        /// <summary>
        /// Row collection, with the topmost layer at index 0 and the first model layer at the last
        /// index (see UpdateLayers).
        /// </summary>
        private ObservableCollection<LayerViewModel> _layers;
        private LayerViewModel _currentLayer;
        private ILayout _currentLayout;
        private ObservableCollection<ICommonMenuItem> _blendModeList;
        /// <summary>
        /// The layer's committed blend mode. A blend preview does not change it, so
        /// ReturnToSelectedBlendModeCommand can restore this mode once a preview ends.
        /// </summary>
        private MiplBlendMode _blendModeSelected;
        private bool _isShowBlendMode;
        /// <summary>
        /// Records which action the single show/hide mask item currently offers. Only ShowMask and
        /// HideMask change it, and it starts false, so the item first reads "Show Mask".
        /// </summary>
        private bool _isMaskShowed;
        /// <summary>
        /// One menu item instance whose Name and Command are swapped in place by ShowMask and
        /// HideMask, so the mask submenu never needs rebuilding.
        /// </summary>
        private ICommonMenuItem _showHideMaskMenuItem;
        /// <summary>
        /// Image mapping item that is currently checked, tracked the same way as the blend
        /// selection so that only one mapping stays checked.
        /// </summary>
        private ICommonMenuItem _imageMappingMenuItemSelected;
        private List<ICommonMenuItem> _imageMappingMenuItems;
        /// <summary>
        /// Parent "Image Mapping" entry. It is selectable only for adjustment layers, and
        /// UpdateMenuItemType reassigns it as a new object on each layer change.
        /// </summary>
        private ICommonMenuItem _imageMappingMenuItem;
        /// <summary>
        /// Show/hide layer item. It is created with an empty name, and
        /// UpdateShowHideLayerCommandName writes its label.
        /// </summary>
        private ICommonMenuItem _showHideLayerMenuItem;
        /// <summary>
        /// The two merge items are rebuilt by UpdateMenuItemType as selectable or not selectable,
        /// depending on what the model allows.
        /// </summary>
        private ICommonMenuItem _mergeAllLayersMenuItem;
        private ICommonMenuItem _mergeAllVisibleMenuItem;

        /// <summary>
        /// Command backing fields stay null until their property is first read. Each property then
        /// creates the command once with ?? and keeps reusing it.
        /// </summary>
        private DelegateCommand<object> _addLayerCommand;
        private DelegateCommand<object> _blendModeChangedCommand;
        private DelegateCommand<object> _addImageLayerCommand;
        private DelegateCommand _addCopyLayerCommand;
        private DelegateCommand _removeLayerCommand;
        private DelegateCommand _renameLayerCommand;
        private DelegateCommand _opacityChangedCommand;
        private DelegateCommand _previewOpacityChangedCommand;
        private DelegateCommand<ItemsReorderCommandParameters> _moveLayerCommand;
        private DelegateCommand _selectLayerCommand;
        private DelegateCommand<uint?> _changeLayerEnabledCommand;
        private DelegateCommand<object> _changeSelectCommand;
        private DelegateCommand _createPresetCommand;
        private DelegateCommand _resetAllFiltersCommand;
        private DelegateCommand _deleteAllFiltersCommand;
        private DelegateCommand _changeCurrentLayerEnabledCommand;
        private DelegateCommand _addMergeAllLayerCommand;
        private DelegateCommand _addMergeVisibleLayerCommand;
        private DelegateCommand _fillMaskCommand;
        private DelegateCommand _invertMaskCommand;
        private DelegateCommand _clearMaskCommand;
        private DelegateCommand _copyMaskCommand;
        private DelegateCommand _pasteMaskCommand;
        private DelegateCommand _showMaskCommand;
        private DelegateCommand _hideMaskCommand;
        private DelegateCommand _createStampedLayerCommand;
        private DelegateCommand<object> _setImageMappingCommand;
        private DelegateCommand<object> _previewBlendCommandExecute;
        private DelegateCommand _returnToSelectedBlendModeCommand;

        #region Mask ShowHide Properties

        /// <summary>
        /// While the mask is shown the label offers "Hide Mask", and otherwise "Show Mask",
        /// translated at the moment it is read.
        /// </summary>
        private string _showHideMaskCommandName => _isMaskShowed ? TranslatorExtension.Translate("Hide Mask") : TranslatorExtension.Translate("Show Mask");

        /// <summary>
        /// Returns the command that matches the label above, so one menu item toggles between the
        /// two actions.
        /// </summary>
        private DelegateCommand _showHideMaskCommand => _isMaskShowed ? HideMaskCommand : ShowMaskCommand;

        #endregion

        #region Commands

        /// <summary>
        /// Raised by blend menu items to preview a mode without committing it. It uses the same
        /// unlocked-current-layer condition as BlendModeChangedCommand.
        /// </summary>
        public DelegateCommand<object> PreviewBlendCommand
        {
            get
            {
                if (_previewBlendCommandExecute == null)
                {
                    _previewBlendCommandExecute = new DelegateCommand<object>(PreviewBlendCommandExecute,
                        PreviewBlendCommandCanExecute);
                }

                return _previewBlendCommandExecute;
            }
        }

        /// <summary>
        /// Has no can-execute delegate, so it is always enabled. Its handler does nothing while
        /// there is no current layer.
        /// </summary>
        public DelegateCommand ReturnToSelectedBlendModeCommand
        {
            get
            {
                if (_returnToSelectedBlendModeCommand == null)
                {
                    _returnToSelectedBlendModeCommand = new DelegateCommand(ReturnToSelectedBlendModeCommandExecute);
                }

                return _returnToSelectedBlendModeCommand;
            }
        }

        /// <summary>
        /// The command parameter is ignored, and adding an adjustment layer needs no input.
        /// </summary>
        public DelegateCommand<object> AddLayerCommand => _addLayerCommand ?? (_addLayerCommand =
                                                              new DelegateCommand<object>(x => AddLayerCommandExecute()));

        /// <summary>
        /// A parameter that is not a LayerViewModel becomes null, which SelectLayer ignores.
        /// </summary>
        public DelegateCommand<object> ChangeSelectCommand =>
            _changeSelectCommand ?? (_changeSelectCommand =
                new DelegateCommand<object>(param => ChangeSelectCommandExecute(param as LayerViewModel)));

        public DelegateCommand<object> BlendModeChangedCommand =>
            _blendModeChangedCommand ?? (_blendModeChangedCommand =
                new DelegateCommand<object>(BlendModeChangedCommandExecute,
                    BlendModeChangedCommandCanExecute));

        /// <summary>
        /// Takes no parameter and reads the new value from CurrentLayer.Opacity, so the binding
        /// must update the row before the command runs.
        /// </summary>
        public DelegateCommand OpacityChangedCommand =>
            _opacityChangedCommand ?? (_opacityChangedCommand = new DelegateCommand(() => OpacityChangedCommandExecute()));

        /// <summary>
        /// Preview counterpart of OpacityChangedCommand, meant for intermediate values while the
        /// opacity is still being changed.
        /// </summary>
        public DelegateCommand PreviewOpacityChangedCommand => _previewOpacityChangedCommand ??
                                                               (_previewOpacityChangedCommand =
                                                                   new DelegateCommand(() =>
                                                                       PreviewOpacityChangedCommandExecute()));

        public DelegateCommand SelectLayerCommand => _selectLayerCommand ?? (_selectLayerCommand =
                                                         new DelegateCommand(() => SelectLayerCommandExecute()));

        public DelegateCommand<object> AddImageLayerCommand => _addImageLayerCommand ?? (_addImageLayerCommand =
            new DelegateCommand<object>(x => AddImageLayerCommandExecute()));

        /// <summary>
        /// Its can-execute reads the document's current layer from the container, not this view
        /// model's CurrentLayer.
        /// </summary>
        public DelegateCommand AddCopyLayerCommand =>
            _addCopyLayerCommand ?? (_addCopyLayerCommand =
                new DelegateCommand(AddCopyLayerCommandExecute, AddCopyLayerCommandCanExecute));

        public DelegateCommand RemoveLayerCommand => _removeLayerCommand ?? (_removeLayerCommand =
            new DelegateCommand(RemoveLayerCommandExecute, RemoveLayerCommandCanExecute));

        public DelegateCommand RenameLayerCommand =>
            _renameLayerCommand ?? (_renameLayerCommand = new DelegateCommand(RenameLayerCommandExecute,
                RenameLayerCommandCanExecute));

        /// <summary>
        /// A single command is shared by all three mapping items, and the clicked item passed as
        /// parameter carries the mode in ItemData.
        /// </summary>
        public DelegateCommand<object> SetImageMappingCommand => _setImageMappingCommand ?? (_setImageMappingCommand =
                                                                     new DelegateCommand<object>(
                                                                         SetImageMappingCommandExecute,
                                                                         SetImageMappingCommandCanExecute));

        /// <summary>
        /// The next three checks share one rule: a current layer exists, it is not locked, and
        /// Layers has at least two rows (Skip(1).Any()). With only one row, for example just the
        /// original layer, show/hide, delete and rename are all disabled.
        /// </summary>
        private bool ChangeCurrentLayerEnabledCanExecute() => _currentLayer != null && !_currentLayer.IsLocked &&
                                                              _layers.Skip(1).Any();

        private bool RemoveLayerCommandCanExecute() => _currentLayer != null && !_currentLayer.IsLocked &&
                                                       _layers.Skip(1).Any();

        private bool RenameLayerCommandCanExecute() => _currentLayer != null && !_currentLayer.IsLocked &&
                                                       _layers.Skip(1).Any();

        /// <summary>
        /// Reordering is driven by drag data: Item is the dragged row and MovedOver is the drop
        /// target.
        /// </summary>
        public DelegateCommand<ItemsReorderCommandParameters> MoveLayerCommand =>
            _moveLayerCommand ?? (_moveLayerCommand =
                new DelegateCommand<ItemsReorderCommandParameters>(MoveLayerCommandExecute,
                    MoveLayerCommandCanExecute));

        /// <summary>
        /// Takes the layer ID directly, so any row can toggle its visibility, not just the current
        /// one. A null ID is ignored.
        /// </summary>
        public DelegateCommand<uint?> ChangeLayerEnabledCommand => _changeLayerEnabledCommand ?? (
            _changeLayerEnabledCommand = new DelegateCommand<uint?>(param => ChangeLayerEnabledCommandExecute(param)));

        /// <summary>
        /// Enabled only when the model's nullable answer is true.
        /// </summary>
        public DelegateCommand CreatePresetCommand => _createPresetCommand ?? (_createPresetCommand =
            new DelegateCommand(CreatePresetCommandExecute, CreatePresetCommandCanExecute));

        public DelegateCommand ResetAllFiltersCommand =>
            _resetAllFiltersCommand ?? (_resetAllFiltersCommand =
                new DelegateCommand(ResetAllFiltersCommandExecute));

        public DelegateCommand DeleteAllFiltersCommand =>
            _deleteAllFiltersCommand ?? (_deleteAllFiltersCommand =
                new DelegateCommand(DeleteAllFiltersCommandExecute));

        /// <summary>
        /// Toggles visibility of the current layer. The settings menu uses it under a label that
        /// UpdateShowHideLayerCommandName maintains.
        /// </summary>
        public DelegateCommand ChangeCurrentLayerEnabledCommand => _changeCurrentLayerEnabledCommand ??
                                                                   (_changeCurrentLayerEnabledCommand =
                                                                       new DelegateCommand(
                                                                           ChangeCurrentLayerEnabledCommandExecute,
                                                                           ChangeCurrentLayerEnabledCanExecute));

        /// <summary>
        /// Whether the merge commands are enabled is decided entirely by the model's CanMerge
        /// methods.
        /// </summary>
        public DelegateCommand AddMergeAllLayerCommand => _addMergeAllLayerCommand ?? (_addMergeAllLayerCommand =
                                                              new DelegateCommand(AddMergeAllLayerExecute, GetCanAddMergeAllLayerExecute));

        public DelegateCommand AddMergeVisibleLayerCommand => _addMergeVisibleLayerCommand ?? (_addMergeVisibleLayerCommand =
                                                                  new DelegateCommand(AddMergeVisibleLayerExecute, GetCanAddMergeVisibleLayerExecute));

        /// <summary>
        /// Both delegates bind to the _layersModel instance when this property is first read, so
        /// _layersModel must already be set by then. InitPopupMenuAddLayer reads it after Init has
        /// assigned the model.
        /// </summary>
        public DelegateCommand CreateStampedLayerCommand => _createStampedLayerCommand ?? (_createStampedLayerCommand =
                                                                new DelegateCommand(
                                                                    _layersModel.AddStampedLayer,
                                                                    _layersModel.CanAddStampedLayer));

        /// <summary>
        /// The mask submenu runs the shared mask commands, which act on the current layer.
        /// </summary>
        public DelegateCommand FillMaskCommand => _fillMaskCommand ?? (_fillMaskCommand =
                                                      new DelegateCommand(_maskCommands.FillMask.Execute, _maskCommands.FillMask.CanExecute));

        /// <summary>
        /// Like FillMaskCommand, these forward to the shared mask commands, taking both execute and
        /// can-execute from them.
        /// </summary>
        public DelegateCommand InvertMaskCommand => _invertMaskCommand ?? (_invertMaskCommand =
                                                        new DelegateCommand(_maskCommands.InvertMask.Execute, _maskCommands.InvertMask.CanExecute));

        public DelegateCommand ClearMaskCommand => _clearMaskCommand ?? (_clearMaskCommand =
                                                       new DelegateCommand(_maskCommands.ClearMask.Execute, _maskCommands.ClearMask.CanExecute));

        public DelegateCommand CopyMaskCommand => _copyMaskCommand ?? (_copyMaskCommand =
                                                      new DelegateCommand(_maskCommands.CopyMask.Execute, _maskCommands.CopyMask.CanExecute));

        public DelegateCommand PasteMaskCommand => _pasteMaskCommand ?? (_pasteMaskCommand =
                                                       new DelegateCommand(_maskCommands.PasteMask.Execute, _maskCommands.PasteMask.CanExecute));

        /// <summary>
        /// Show and hide run local wrappers instead of the shared Execute, so the toggle menu item
        /// gets updated, while can-execute still comes from the shared mask commands.
        /// </summary>
        public DelegateCommand ShowMaskCommand => _showMaskCommand ?? (_showMaskCommand =
                                                      new DelegateCommand(ShowMask, _maskCommands.ShowMask.CanExecute));

        public DelegateCommand HideMaskCommand => _hideMaskCommand ?? (_hideMaskCommand =
                                                      new DelegateCommand(HideMask, _maskCommands.HideMask.CanExecute));

        #endregion

        #region Personal Properties

        /// <summary>
        /// Set once by InitBlendModeList. The Blend submenu stores a ToList copy, so assigning a
        /// new collection here would not change that submenu.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> BlendModeList
        {
            get => _blendModeList;
            set
            {
                if (_blendModeList != value)
                {
                    _blendModeList = value;
                    RaisePropertyChanged(() => BlendModeList);
                }
            }
        }

        /// <summary>
        /// Hides the blend controls when the bottom row is current (see
        /// UpdateCurrentLayerElements).
        /// </summary>
        public bool IsShowBlendMode
        {
            get => _isShowBlendMode;
            set
            {
                if (_isShowBlendMode != value)
                {
                    _isShowBlendMode = value;
                    RaisePropertyChanged(() => IsShowBlendMode);
                }
            }
        }

        public MiplBlendMode BlendModeSelected
        {
            get => _blendModeSelected;
            set
            {
                if (_blendModeSelected != value)
                {
                    _blendModeSelected = value;
                    RaisePropertyChanged(() => BlendModeSelected);
                }
            }
        }

        #endregion

        /// <summary>
        /// Raises a change on every set without an equality check. UpdateLayers replaces the whole
        /// collection, and every other handler edits it in place.
        /// </summary>
        public ObservableCollection<LayerViewModel> Layers
        {
            get => _layers;
            set
            {
                _layers = value;
                RaisePropertyChanged(() => Layers);
            }
        }

        public ObservableCollection<LuminarPopupMenuItem> PopupMenuAddLayer
        {
            get => _popupMenuAddLayer;
            set
            {
                _popupMenuAddLayer = value;
                RaisePropertyChanged(() => PopupMenuAddLayer);
            }
        }

        public ObservableCollection<ICommonMenuItem> PopupMenuLayer
        {
            get => _popupMenuLayer;
            set
            {
                _popupMenuLayer = value;
                RaisePropertyChanged(() => PopupMenuLayer);
            }
        }

        public ObservableCollection<ICommonMenuItem> PopupMenuLayerSettings
        {
            get => _popupMenuLayerSettings;
            set
            {
                _popupMenuLayerSettings = value;
                RaisePropertyChanged(() => PopupMenuLayerSettings);
            }
        }

        /// <summary>
        /// Changes only the view model's selection. Callers that need the model to follow also call
        /// SetCurrentLayer or SetCurrentLayout.
        /// </summary>
        public LayerViewModel CurrentLayer
        {
            get => _currentLayer;
            set
            {
                if (_currentLayer != value)
                {
                    _currentLayer = value;
                    RaisePropertyChanged(() => CurrentLayer);
                }
            }
        }

        public ILayout CurrentLayout
        {
            get => _currentLayout;
            set
            {
                if (_currentLayout != value)
                {
                    _currentLayout = value;
                    RaisePropertyChanged(() => CurrentLayout);
                }
            }
        }

        /// <summary>
        /// Raises a change even when the value is the same.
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
        /// Computed with no backing field, so RaiseCanExecute raises its change by hand whenever
        /// the current layer changes.
        /// </summary>
        public bool IsCurrentLayerOriginal =>
            _currentLayer != null && _currentLayer.IsLocked;

        public bool IsBrushMode
        {
            get => _isBrushMode;
            set
            {
                if (_isBrushMode != value)
                {
                    _isBrushMode = value;
                    RaisePropertyChanged(() => IsBrushMode);
                }
            }
        }
        
        /// <summary>
        /// Also computed. OnLayerAdded, OnLayerRemoved and UpdateLayers raise its change after each
        /// change in the layer count.
        /// </summary>
        public bool IsCanAddNewLayer => _layersModel != null && _layersModel.CanAddNewLayer();

        /// <summary>
        /// All setup happens in Init, so the view model is fully populated when the constructor
        /// returns.
        /// </summary>
        public LayersViewModel(LuminarContainer container)
        {
            _container = container;
            
            Init();
        }

        /// <summary>
        /// The order matters. The mask commands and the model must exist before the menus, because
        /// menu building reads command properties that capture their members. BlendModeList must be
        /// filled before the settings menu copies it into the Blend submenu. UpdateLayers runs last
        /// to create the rows and restore selection.
        /// </summary>
        private void Init()
        {
            // Handled on the UI thread. With keepSubscriberReferenceAlive false, Prism keeps only
            // a weak reference to this subscriber.
            EventContainer.EventInstance.EventAggregator.GetEvent<ImageMappingModeChanged>().Subscribe(OnImageMappingModeChanged, ThreadOption.UIThread, false);

            _maskCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().MaskCommands;

            _layersModel = new LayersModel();
            // Each model event is routed to a handler in the Handle Messages region, which keeps
            // the rows and menus in step with the model.
            _layersModel.LayersUpdated += OnLayersUpdated;
            _layersModel.CurrentLayerChanged += OnCurrentLayerChanged;
            _layersModel.CurrentLayoutChanged += OnCurrentLayoutChanged;
            _layersModel.LayerAdded += OnLayerAdded;
            _layersModel.LayerRemoved += OnLayerRemoved;
            _layersModel.LayerMoved += OnLayerMoved;
            _layersModel.LayerOpacityChanged += OnLayerOpacityChanged;
            _layersModel.LayerBlendModeChanged += OnBlendModeChanged;
            _layersModel.LayerEnabledChanged += OnLayerEnabledChanged;
            _layersModel.LayerMaskChanged += OnLayerMaskChanged;
            _layersModel.LayerPreviewImageChanged += OnLayerPreviewImageChanged;
            _layersModel.CreateLuminosityMask += OnCreateLiminosityMask;
            _layersModel.BrushModeChanged += OnBrushModeChanged;

            InitBlendModeList();
            InitPopupMenuLayer();
            InitPopupMenuLayerSettings();
            InitPopupMenuAddLayer();

            UpdateLayers();
        }

        /// <summary>
        /// Only updates the view model and the checked mapping item, without calling back into the
        /// model. This differs from SetImageMapping, which sends the change to the model.
        /// </summary>
        private void OnImageMappingModeChanged(ImageMappingModes mode)
        {
            if (CurrentLayer != null)
            {
                CurrentLayer.ImageMapping = mode;

                UpdateSelectionImageMapping();
            }
        }

        /// <summary>
        /// Both merge items start selectable. UpdateMenuItemType later swaps the fields for
        /// variants that reflect what the model allows.
        /// </summary>
        private void InitPopupMenuLayer()
        {
            PopupMenuLayer = new ObservableCollection<ICommonMenuItem>();

            _mergeAllLayersMenuItem = new MenuSelectableItem(TranslatorExtension.Translate("Merge All Layers"),
                                                          AddMergeAllLayerCommand);
            PopupMenuLayer.Add(_mergeAllLayersMenuItem);

            _mergeAllVisibleMenuItem = new MenuSelectableItem(TranslatorExtension.Translate("Merge All Visible Layers"),
                                                          AddMergeVisibleLayerCommand);
            PopupMenuLayer.Add(_mergeAllVisibleMenuItem);
            
        }

        /// <summary>
        /// Builds the per-layer settings menu. InitImageMappingMenuItems runs first because
        /// _imageMappingMenuItem must exist before it is added further down.
        /// </summary>
        private void InitPopupMenuLayerSettings()
        {
            InitImageMappingMenuItems();

            PopupMenuLayerSettings = new ObservableCollection<ICommonMenuItem>();

            // The empty label stays until a current-layer change calls
            // UpdateShowHideLayerCommandName.
            _showHideLayerMenuItem = new MenuSelectableItem("", ChangeCurrentLayerEnabledCommand);
            // Label and command come from _isMaskShowed, which is false during Init, so the item
            // starts as "Show Mask" bound to ShowMaskCommand.
            _showHideMaskMenuItem = new MenuSelectableItem(null, _showHideMaskCommandName, _showHideMaskCommand);

            PopupMenuLayerSettings.Add(_showHideLayerMenuItem);
            PopupMenuLayerSettings.Add(new MenuSelectableItem(TranslatorExtension.Translate("Delete Layer"),
                RemoveLayerCommand));
            PopupMenuLayerSettings.Add(new MenuSelectableItem(TranslatorExtension.Translate("Rename Layer…"),
                RenameLayerCommand));
            PopupMenuLayerSettings.Add(new MenuSelectableItem(TranslatorExtension.Translate("Duplicate Layer"),
                AddCopyLayerCommand));
            PopupMenuLayerSettings.Add(new MenuSeparator());
            // A parent entry with a null command that only opens the blend list, given as a copied
            // list of the shared blend items.
            PopupMenuLayerSettings.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Blend"), null)
            {
                Children = BlendModeList.ToList()
            });
            PopupMenuLayerSettings.Add(new MenuSeparator());
            PopupMenuLayerSettings.Add(_imageMappingMenuItem);

            PopupMenuLayerSettings.Add(new MenuSeparator());

            PopupMenuLayerSettings.Add(
                new MenuSelectableItem(null, TranslatorExtension.Translate("Mask"), null){
                    Children = new List<ICommonMenuItem>
                        {
                            new MenuSelectableItem(null, TranslatorExtension.Translate("Fill"), FillMaskCommand),
                            new MenuSelectableItem(null, TranslatorExtension.Translate("Invert"), InvertMaskCommand),
                            new MenuSelectableItem(null, TranslatorExtension.Translate("Clear"), ClearMaskCommand),
                            new MenuSeparator(),
                            new MenuSelectableItem(null, TranslatorExtension.Translate("Copy"), CopyMaskCommand),
                            new MenuSelectableItem(null, TranslatorExtension.Translate("Paste"), PasteMaskCommand),
                            new MenuSeparator(),
                            _showHideMaskMenuItem
                        }
                });            
        }

        /// <summary>
        /// Builds the three mapping choices, each carrying its ImageMappingModes value in ItemData
        /// for SetImageMappingCommandExecute. During Init CurrentLayer is still null, so the else
        /// branch creates a not-selectable parent.
        /// </summary>
        private void InitImageMappingMenuItems()
        {
            _imageMappingMenuItems = new List<ICommonMenuItem>
            {
                new MenuSelectableItem(ImageMappingModes.Fill, TranslatorExtension.Translate("Fill"),
                    SetImageMappingCommand),
                new MenuSelectableItem(ImageMappingModes.ScaleToFit, TranslatorExtension.Translate("Scale to fit"),
                    SetImageMappingCommand),
                new MenuSelectableItem(ImageMappingModes.Fit, TranslatorExtension.Translate("Fit"),
                    SetImageMappingCommand)
            };

            if (CurrentLayer?.LayerType == LayerTypeEnum.Adjustment)
            {
                _imageMappingMenuItem = new MenuSelectableItem(null, TranslatorExtension.Translate("Image Mapping"),
                    null);
            }
            else
            {
                _imageMappingMenuItem = new MenuNotSelectableItem(null,
                    TranslatorExtension.Translate("Image Mapping"), null);
            }

            // The same child list backs either parent variant, so UpdateSelectionImageMapping can
            // check items without regard to which parent is in use.
            _imageMappingMenuItem.Children = _imageMappingMenuItems;

            UpdateSelectionImageMapping();
        }

        /// <summary>
        /// Keeps at most one mapping item checked: it unchecks the previous item, then checks the
        /// first item whose mode equals the current layer's. With no current layer the comparison
        /// against null never matches, so every item ends unchecked.
        /// </summary>
        private void UpdateSelectionImageMapping()
        {
            if (_imageMappingMenuItemSelected != null)
            {
                _imageMappingMenuItemSelected.IsChecked = false;
            }

            // The ItemData null test skips items without a payload, because unboxing null to the
            // enum would throw.
            _imageMappingMenuItemSelected = _imageMappingMenuItems.FirstOrDefault(x =>
                x.ItemData != null && (ImageMappingModes)x.ItemData == CurrentLayer?.ImageMapping);

            if (_imageMappingMenuItemSelected != null)
            {
                _imageMappingMenuItemSelected.IsChecked = true;
            }
        }

        /// <summary>
        /// Keeps at most one blend item checked. Unlike the mapping version, it returns early with
        /// no current layer and leaves the previous check in place.
        /// </summary>
        private void UpdateSelectionBlendMode()
        {
            if (CurrentLayer == null)
            {
                return;
            }

            if (_blendModeMenuItemSelected != null)
            {
                _blendModeMenuItemSelected.IsChecked = false;
            }

            // Separators and other items without data are skipped by the null test before the
            // unboxing cast.
            _blendModeMenuItemSelected = BlendModeList.FirstOrDefault(x =>
                x.ItemData != null && (MiplBlendMode)x.ItemData == CurrentLayer.BlendMode);

            if (_blendModeMenuItemSelected != null)
            {
                _blendModeMenuItemSelected.IsChecked = true;
            }
        }

        /// <summary>
        /// Sets the backing field directly during construction, so no change notification is
        /// raised. Each entry uses the same image for its normal, hover and selected states.
        /// </summary>
        private void InitPopupMenuAddLayer()
        {
            _popupMenuAddLayer = new ObservableCollection<LuminarPopupMenuItem>
            {
                new LuminarPopupMenuItem
                {
                    Name = TranslatorExtension.Translate("Add New Adjustment Layer..."),
                    Command = AddLayerCommand,
                    ImageWidth = 18,
                    ImageHeight = 14,
                    Image = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/adjustment_icon_selected@2x.png",
                        UriKind.Absolute)),
                    ImageOver = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/adjustment_icon_selected@2x.png",
                        UriKind.Absolute)),
                    ImageSelected = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/adjustment_icon_selected@2x.png",
                        UriKind.Absolute)),
                },
                new LuminarPopupMenuItem
                {
                    Name = TranslatorExtension.Translate("Add New Image Layer..."),
                    Command = AddImageLayerCommand,
                    ImageWidth = 19,
                    ImageHeight = 14,
                    Image = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/custom_texture_icon_selected@2x.png",
                        UriKind.Absolute)),
                    ImageOver = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/custom_texture_icon_selected@2x.png",
                        UriKind.Absolute)),
                    ImageSelected = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/custom_texture_icon_selected@2x.png",
                        UriKind.Absolute))
                },
                new LuminarPopupMenuItem
                {
                    Name = TranslatorExtension.Translate("Create Stamped Layer"),
                    Command = CreateStampedLayerCommand,
                    ImageWidth = 19,
                    ImageHeight = 14,
                    Image = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/stamped_layer_icon_selected@2x.png",
                        UriKind.Absolute)),
                    ImageOver = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/stamped_layer_icon_selected@2x.png",
                        UriKind.Absolute)),
                    ImageSelected = new BitmapImage(new Uri(
                        "pack://application:,,,/Luminar.Layers;component/Resources/stamped_layer_icon_selected@2x.png",
                        UriKind.Absolute))
                },

            };
        }

        #region Command Handlers

        /// <summary>
        /// The menu item argument is ignored. Changing the blend mode needs an existing, unlocked
        /// current layer.
        /// </summary>
        private bool BlendModeChangedCommandCanExecute(object mode)
        {
            return _currentLayer != null && !_currentLayer.IsLocked;
        }

        /// <summary>
        /// Commits a blend mode picked from the menu. It returns early when the layer already has
        /// that mode, so reselecting the checked item does nothing. BlendModeSelected is not set
        /// here; OnBlendModeChanged updates it when the model reports the change.
        /// </summary>
        private void BlendModeChangedCommandExecute(object mode)
        {
            if (!(mode is ICommonMenuItem commonMenuItem))
            {
                return;
            }

            var currentReference = CurrentLayer;

            if (currentReference == null)
            {
                return;
            }

            var selectedMode = (MiplBlendMode)commonMenuItem.ItemData;
            if (currentReference.BlendMode == selectedMode)
            {
                return;
            }

            if (commonMenuItem.ItemData is MiplBlendMode miplMode)
            {
                var modeReference = miplMode;
                // The row is updated before the model, so the UI shows the new mode at once.
                currentReference.BlendMode = modeReference;
                _layersModel.SetBlendMode(currentReference.ID, modeReference);
            }
        }

        /// <summary>
        /// Ends a preview by asking the model to put back BlendModeSelected, which previews never
        /// change.
        /// </summary>
        private void ReturnToSelectedBlendModeCommandExecute()
        {
            if (CurrentLayer == null)
            {
                return;
            }

            _layersModel.ReturnBlendModeAfterPreview(CurrentLayer.ID, BlendModeSelected);
        }

        /// <summary>
        /// Sends the hovered mode to the model only. The row's BlendMode and BlendModeSelected stay
        /// as they are, so the committed mode can be restored afterwards.
        /// </summary>
        private void PreviewBlendCommandExecute(object item)
        {
            
            if (CurrentLayer == null)
            {
                return;
            }
            
            if (item is ICommonMenuItem commonItem)
            {
                if (commonItem.ItemData is MiplBlendMode blendMode)
                {
                    _layersModel.PreviewBlendMode(CurrentLayer.ID, blendMode);
                }
            }
        }

        private bool PreviewBlendCommandCanExecute(object sender)
        {
            return _currentLayer != null && !_currentLayer.IsLocked;
        }

        private void AddLayerCommandExecute()
        {
            _layersModel.AddAdjustmentLayer();
        }

        /// <summary>
        /// A layer is added only when the dialog returns OK. Cancelling leaves the model untouched.
        /// </summary>
        private void AddImageLayerCommandExecute()
        {
            var openFileDialog = FileDialogHelper.CreateOpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _layersModel.AddImageLayer(openFileDialog.FileName);
            }
        }

        private void AddCopyLayerCommandExecute()
        {
            _layersModel.AddCopyLayer();
        }

        /// <summary>
        /// Removes by ID. The row itself is dropped later, when the model raises LayerRemoved.
        /// </summary>
        private void RemoveLayerCommandExecute()
        {
            if (CurrentLayer != null)
            {
                _layersModel.RemoveLayer(CurrentLayer.ID);
            }
        }

        /// <summary>
        /// Only puts the row into edit mode and makes no model call here.
        /// </summary>
        private void RenameLayerCommandExecute()
        {
            if (CurrentLayer != null)
            {
                CurrentLayer.IsEditing = true;
            }
        }

        /// <summary>
        /// The row keeps opacity as a 0–100 percentage and the model expects a fraction. Dividing
        /// by 100d avoids integer division, so 75 becomes 0.75 rather than 0.
        /// </summary>
        private void OpacityChangedCommandExecute()
        {
            if (CurrentLayer != null)
            {
                _layersModel.SetOpacity(CurrentLayer.ID, CurrentLayer.Opacity / 100d);
            }
        }

        /// <summary>
        /// Same percentage-to-fraction conversion as OpacityChangedCommandExecute, but sent through
        /// the model's preview path.
        /// </summary>
        private void PreviewOpacityChangedCommandExecute()
        {
            if (CurrentLayer != null)
            {
                _layersModel.PreviewSetOpacity(CurrentLayer.ID, CurrentLayer.Opacity / 100d);
            }
        }

        /// <summary>
        /// A null ID comes from a binding that supplied no layer and is ignored.
        /// </summary>
        private void ChangeLayerEnabledCommandExecute(uint? ID)
        {
            if (ID == null)
            {
                return;
            }

            _layersModel.ChangeLayerEnabled(ID.Value);
        }
        /// <summary>
        /// Tells the model whatever CurrentLayer already holds, then syncs the blend controls. An
        /// OperationCanceledException thrown from the model is swallowed, and the selection attempt
        /// is dropped silently.
        /// </summary>
        private void SelectLayerCommandExecute()
        {
            try
            {
                if (CurrentLayer != null)
                {
                    _layersModel.SetCurrentLayer(CurrentLayer.ID);
                    UpdateCurrentLayerElements();

                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Only an unlocked LayerViewModel may be dragged. The drop target gets its own check in
        /// MoveLayerCommandExecute.
        /// </summary>
        private bool MoveLayerCommandCanExecute(ItemsReorderCommandParameters parameters)
        {
            var layer = parameters?.Item as LayerViewModel;
            if (layer == null || layer.IsLocked)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Duplicating is disabled while the document's current layer is the base layer.
        /// </summary>
        private bool AddCopyLayerCommandCanExecute()
        {
            return !_container.CurrentImageDocument.CurrentLayer.IsBaseLayer;
        }

        /// <summary>
        /// Sends a drag-reorder to the model. A drop with no target resolves to Layers.Last(), the
        /// bottom row. Dropping a row on itself, or on a locked target, does nothing. The rows
        /// themselves move only when the model raises LayerMoved.
        /// </summary>
        private void MoveLayerCommandExecute(ItemsReorderCommandParameters parameters)
        {
            var layerVM = parameters?.Item as LayerViewModel;
            if (layerVM == null || layerVM.IsLocked)
            {
                return;
            }

            var movedOverLayerVM = parameters.MovedOver as LayerViewModel;
            if (movedOverLayerVM == null)
            {
                movedOverLayerVM = Layers.Last();
            }

            if (layerVM == movedOverLayerVM)
            {
                return;
            }

            if (movedOverLayerVM.IsLocked)
            {
                return;
            }

            _layersModel.MoveLayer(layerVM.ID, movedOverLayerVM.ID);
        }

        private void CreatePresetCommandExecute()
        {
            _layersModel.CreatePreset();
        }

        /// <summary>
        /// A null answer from the model counts as "cannot create".
        /// </summary>
        private bool CreatePresetCommandCanExecute()
        {
            return _layersModel.CanCreatePreset() ?? false;
        }

        

        private void ResetAllFiltersCommandExecute()
        {
            _layersModel.ResetAllFilters();
        }

        private void DeleteAllFiltersCommandExecute()
        {
            _layersModel.DeleteAllFilters();
        }

        /// <summary>
        /// Does nothing while there is no current layer, otherwise toggles that layer's visibility
        /// in the model.
        /// </summary>
        private void ChangeCurrentLayerEnabledCommandExecute()
        {
            if (CurrentLayer?.ID != null)
            {
                _layersModel.ChangeLayerEnabled(CurrentLayer.ID);
            }
        }

        /// <summary>
        /// Moves selection to a row. If the ID differs, the model's current layer changes and the
        /// blend controls refresh. If the ID is the same, CurrentLayer still takes the given
        /// instance and the model's current layout is set instead. For example, UpdateLayers passes
        /// a freshly built row with the same ID, which swaps in the new object through the else
        /// branch. Nothing happens while CurrentLayer is null.
        /// </summary>
        internal void SelectLayer(LayerViewModel layer)
        {
            try
            {
                if (layer == null || CurrentLayer == null)
                {
                    return;
                }

                if (CurrentLayer.ID != layer.ID)
                {
                    CurrentLayer = layer;
                    _layersModel.SetCurrentLayer(CurrentLayer.ID);

                    UpdateCurrentLayerElements();
                }
                else
                {
                    CurrentLayer = layer;
                    _layersModel.SetCurrentLayout(CurrentLayer.ID);
                }

                // Runs after either branch, because switching layer or layout can change whether
                // brush mode applies.
                CheckBrushMode();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Brush mode is shown only when there is a current layer and the model reports brush mode.
        /// </summary>
        private void CheckBrushMode()
        {
            if (CurrentLayer != null && _layersModel.IsBrushMode)
            {
                IsBrushMode = true;
            }
            else
            {
                IsBrushMode = false;
            }
        }

        /// <summary>
        /// Syncs BlendModeSelected with the current layer's mode by way of the matching list item.
        /// The blend controls are hidden when the current layer is the last row, that is the bottom
        /// one. For example, with rows [B, A, Original], selecting Original sets IsShowBlendMode to
        /// false.
        /// </summary>
        private void UpdateCurrentLayerElements()
        {
            if (CurrentLayer != null)
            {
                var item = BlendModeList
                    .FirstOrDefault(x => x.ItemData != null && (MiplBlendMode)x.ItemData == CurrentLayer.BlendMode);

                BlendModeSelected = (MiplBlendMode)item.ItemData;

                IsShowBlendMode = !ReferenceEquals(_layers[_layers.Count - 1], CurrentLayer);
            }
        }

        private void ChangeSelectCommandExecute(LayerViewModel layer)
        {
            SelectLayer(layer);
        }

        #endregion

        #region Handle Messages

        private void OnLayersUpdated()
        {
            UpdateLayers();
        }

        /// <summary>
        /// A layout change can toggle brush mode, so it is rechecked here as well.
        /// </summary>
        private void OnCurrentLayoutChanged(ILayout currentLayout)
        {
            CurrentLayout = currentLayout;
            CheckBrushMode();
        }

        /// <summary>
        /// Reacts to the model changing its current layer. CurrentLayer is looked up by ID among
        /// the existing rows only when the ID differs, which avoids replacing the same selection
        /// again. The remaining refreshes always run: can-execute, menu item kinds, mapping check,
        /// show/hide label, then blend check.
        /// </summary>
        private void OnCurrentLayerChanged(ILayer currentLayer)
        {
            if (CurrentLayer == null || CurrentLayer.ID != currentLayer.ID)
            {
                CurrentLayer = _layers.FirstOrDefault(x => x.ID == currentLayer.ID);

                UpdateCurrentLayerElements();
            }

            RaiseCanExecute();
            UpdateMenuItemType();
            UpdateSelectionImageMapping();
            UpdateShowHideLayerCommandName();
            UpdateSelectionBlendMode();
        }

        /// <summary>
        /// Rebuilds the mapping and merge menu fields from the current layer type and the model's
        /// merge checks. Not-selectable variants get a null command, so they cannot run anything.
        /// </summary>
        private void UpdateMenuItemType()
        {
            if (CurrentLayer?.LayerType == LayerTypeEnum.Adjustment)
            {
                _imageMappingMenuItem = new MenuSelectableItem(null, TranslatorExtension.Translate("Image Mapping"), null);
            }
            else
            {
                _imageMappingMenuItem = new MenuNotSelectableItem(null, TranslatorExtension.Translate("Image Mapping"), null);
            }

            if (GetCanAddMergeVisibleLayerExecute())
            {
                _mergeAllVisibleMenuItem = new MenuSelectableItem(TranslatorExtension.Translate("Merge All Visible Layers"), AddMergeVisibleLayerCommand);
            }
            else
            {
                _mergeAllVisibleMenuItem = new MenuNotSelectableItem(TranslatorExtension.Translate("Merge All Visible Layers"), null);
            }

            if (GetCanAddMergeAllLayerExecute())
            {
                _mergeAllLayersMenuItem = new MenuSelectableItem(TranslatorExtension.Translate("Merge All Layers"), AddMergeAllLayerCommand);
            }
            else
            {
                _mergeAllLayersMenuItem = new MenuNotSelectableItem(TranslatorExtension.Translate("Merge All Layers"), null);
            }
        }

        /// <summary>
        /// With no current layer the label keeps whatever it last showed.
        /// </summary>
        private void UpdateShowHideLayerCommandName()
        {
            if (CurrentLayer != null)
            {
                // The label names the action the item performs: a layer already hidden reads "Show
                // Layer".
                _showHideLayerMenuItem.Name = CurrentLayer.LayerEnabled == LayerEnabledEnum.Hide
                    ? TranslatorExtension.Translate("Show Layer")
                    : TranslatorExtension.Translate("Hide Layer");
            }
        }

        /// <summary>
        /// Inserts a new row at the index of the row with afterLayerID, which puts it just above
        /// that row. For example, rows [B, A, Original] with afterLayerID = A's ID become [B, New,
        /// A, Original]. An unknown ID puts the row at index 0, the top. The new row then becomes
        /// current, in the view model and in the model.
        /// </summary>
        private void OnLayerAdded(ILayer layer, uint afterLayerID)
        {
            if (layer == null)
            {
                return;
            }

            var layerMVVM = new LayerViewModel(layer, _container.CurrentImageDocument, false);
            
            var afterLayerMVVM = _layers.FirstOrDefault(x => x.ID == afterLayerID);
            if (afterLayerMVVM == null)
            {
                _layers.Insert(0, layerMVVM);
            }
            else
            {
                var index = _layers.IndexOf(afterLayerMVVM);
                _layers.Insert(index, layerMVVM);
            }


            // Skipped when the current layer already has this ID, which avoids a redundant
            // SetCurrentLayer call.
            if (CurrentLayer?.ID != layerMVVM.ID)
            {
                CurrentLayer = layerMVVM;
                _layersModel.SetCurrentLayer(CurrentLayer.ID);
            }

            // The row count has changed, so delete availability and the add-layer flag are
            // re-evaluated.
            RemoveLayerCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => IsCanAddNewLayer);
        }

        /// <summary>
        /// Drops the row by ID, and unknown IDs are ignored. CurrentLayer is not changed here.
        /// </summary>
        private void OnLayerRemoved(uint removedLayerID)
        {
            var layerToRemove = _layers.FirstOrDefault(x => x.ID == removedLayerID);
            if (layerToRemove == null)
            {
                return;
            }

            _layers.Remove(layerToRemove);

            RemoveLayerCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => IsCanAddNewLayer);
        }

        /// <summary>
        /// Layers without a row are ignored, and the others get the new mask image as is.
        /// </summary>
        private void OnLayerMaskChanged(uint layerID, BitmapSource image)
        {
            var layerMVVM = _layers.FirstOrDefault(x => x.ID == layerID);
            if (layerMVVM == null)
            {
                return;
            }

            layerMVVM.ImageMask = image;
        }

        /// <summary>
        /// Asks the matching row to refresh its thumbnail. Null is passed, and unknown layers are
        /// skipped by the null-conditional call.
        /// </summary>
        private void OnLayerPreviewImageChanged(uint layerID)
        {
            var layerMVVM = _layers.FirstOrDefault(x => x.ID == layerID);

            layerMVVM?.UpdateThumbnail(null);
        }

        

        /// <summary>
        /// After storing the new state, the merge items are rebuilt through UpdateMenuItemType. The
        /// show/hide label is refreshed only when the changed layer is the current one.
        /// </summary>
        private void OnLayerEnabledChanged(uint layerID, LayerEnabledEnum layerEnabled)
        {
            var layerMVVM = _layers.FirstOrDefault(x => x.ID == layerID);
            if (layerMVVM == null)
            {
                return;
            }

            layerMVVM.LayerEnabled = layerEnabled;

            UpdateMenuItemType();

            if (layerMVVM == CurrentLayer)
            {
                UpdateShowHideLayerCommandName();
            }
        }

        /// <summary>
        /// Converts the model's fraction back to the row's percentage, truncating. For example,
        /// 0.755 gives 75.5, which the cast turns into 75.
        /// </summary>
        private void OnLayerOpacityChanged(uint layerID, double opacity)
        {
            var layerMVVM = _layers.FirstOrDefault(x => x.ID == layerID);
            if (layerMVVM == null)
            {
                return;
            }

            layerMVVM.Opacity = (int)(opacity * 100);
        }

        /// <summary>
        /// Updates the row first. When it is the current layer, BlendModeSelected and the checked
        /// menu item follow, so a later preview returns to this mode.
        /// </summary>
        private void OnBlendModeChanged(uint layerID, MiplBlendMode blendMode)
        {
            var layerMVVM = _layers.FirstOrDefault(x => x.ID == layerID);
            if (layerMVVM == null)
            {
                return;
            }

            layerMVVM.BlendMode = blendMode;

            if (CurrentLayer == null)
            {
                return;
            }

            if (CurrentLayer.ID == layerMVVM.ID)
            {
                BlendModeSelected = (MiplBlendMode)BlendModeList
                    .FirstOrDefault(x => x.ItemData != null && (MiplBlendMode)x.ItemData == CurrentLayer.BlendMode).ItemData;
                UpdateSelectionBlendMode();
            }
        }

        /// <summary>
        /// Brush mode can switch without a layer change, so the flag is recomputed here as well.
        /// </summary>
        private void OnBrushModeChanged()
        {
            CheckBrushMode();
        }

        /// <summary>
        /// Moves the dragged row to the target's index, and both IDs must have rows.
        /// ObservableCollection.Move removes the item, then inserts it at the new index. For
        /// example, [C, B, A, Original] moving C (0) over A (2) gives [B, A, C, Original], and
        /// moving A (2) over C (0) gives [A, C, B, Original].
        /// </summary>
        private void OnLayerMoved(uint movedLayerID, uint movedOverLayerID)
        {
            var movedLayerMVVM = _layers.FirstOrDefault(x => x.ID == movedLayerID);
            if (movedLayerMVVM == null)
            {
                return;
            }

            var movedOverLayerMVVM = _layers.FirstOrDefault(x => x.ID == movedOverLayerID);
            if (movedOverLayerMVVM == null)
            {
                return;
            }

            int movedLayerIndex = _layers.IndexOf(movedLayerMVVM);
            int movedOverLayerIndex = _layers.IndexOf(movedOverLayerMVVM);

            Layers.Move(movedLayerIndex, movedOverLayerIndex);
        }

        #endregion

        #region Init

        /// <summary>
        /// Each item carries its MiplBlendMode as ItemData, with a label translated from the enum
        /// name. All items share one commit command and one preview command. Separators split the
        /// list into visual groups.
        /// </summary>
        private void InitBlendModeList()
        {
            var items = new ObservableCollection<ICommonMenuItem>
            {
                new MenuSelectableItem(MiplBlendMode.Normal,
                    TranslatorExtension.Translate(MiplBlendMode.Normal.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),

                new MenuSelectableItem(MiplBlendMode.Darken,
                    TranslatorExtension.Translate(MiplBlendMode.Darken.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.Multiply,
                    TranslatorExtension.Translate(MiplBlendMode.Multiply.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.ColorBurn,
                    TranslatorExtension.Translate(MiplBlendMode.ColorBurn.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),

                new MenuSeparator(),

                new MenuSelectableItem(MiplBlendMode.Lighten,
                    TranslatorExtension.Translate(MiplBlendMode.Lighten.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.Screen,
                    TranslatorExtension.Translate(MiplBlendMode.Screen.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),

                new MenuSeparator(),

                new MenuSelectableItem(MiplBlendMode.Overlay,
                    TranslatorExtension.Translate(MiplBlendMode.Overlay.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.SoftLight,
                    TranslatorExtension.Translate(MiplBlendMode.SoftLight.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.HardLight,
                    TranslatorExtension.Translate(MiplBlendMode.HardLight.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),

                new MenuSeparator(),

                new MenuSelectableItem(MiplBlendMode.Difference,
                    TranslatorExtension.Translate(MiplBlendMode.Difference.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.Subtract,
                    TranslatorExtension.Translate(MiplBlendMode.Subtract.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),

                new MenuSeparator(),

                new MenuSelectableItem(MiplBlendMode.Hue,
                    TranslatorExtension.Translate(MiplBlendMode.Hue.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.Color,
                    TranslatorExtension.Translate(MiplBlendMode.Color.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand),
                new MenuSelectableItem(MiplBlendMode.Luminosity,
                    TranslatorExtension.Translate(MiplBlendMode.Luminosity.ToString()),
                    BlendModeChangedCommand, PreviewBlendCommand)
            };

            BlendModeList = items;
        }

        /// <summary>
        /// Rebuilds every row from the model while keeping the selection by ID. The first model
        /// layer is wrapped with the flag true, and each later layer is inserted at index 0, which
        /// reverses the order. For example, model [Original, A, B] gives [Original], then [A,
        /// Original], then [B, A, Original]. An empty model gives an empty collection.
        /// </summary>
        private void UpdateLayers()
        {
            var currentSelectedLayerID = CurrentLayer?.ID;

            var layersMVVM = new ObservableCollection<LayerViewModel>();
            var layers = _layersModel.GetLayers();
            
            if (layers.Any())
            {
                var originalLayerMVVM = new LayerViewModel(layers.FirstOrDefault(), _container.CurrentImageDocument, true);
                // In plugin mode the original row is named after the host's original image.
                if (Common.Plugin.PluginManager.Instance.IsPluginMode)
                {
                    originalLayerMVVM.Name = Common.Plugin.PluginManager.Instance.OriginalImageName;
                }

                layersMVVM.Insert(0, originalLayerMVVM);
            }

            foreach (var layer in layers.Skip(1))
            {
                layersMVVM.Insert(0, new LayerViewModel(layer, _container.CurrentImageDocument, false));
            }

            Layers = layersMVVM;

            // Selection is restored only if a layer was selected before. SelectLayer then replaces
            // CurrentLayer with the new row that has the same ID.
            if (currentSelectedLayerID != null)
            {
                SelectLayer(layersMVVM.FirstOrDefault(x => x.ID == currentSelectedLayerID));
            }

            RaisePropertyChanged(() => IsCanAddNewLayer);
        }

        /// <summary>
        /// Called on each current-layer change, because delete availability and
        /// IsCurrentLayerOriginal both depend on CurrentLayer.
        /// </summary>
        private void RaiseCanExecute()
        {
            RemoveLayerCommand.RaiseCanExecuteChanged();
            
            RaisePropertyChanged(() => IsCurrentLayerOriginal);
        }

        #endregion

        #region Create LuminosityMask

        /// <summary>
        /// As an async void event handler it returns at the first await, so the code that raised
        /// the event does not wait for the mask to be added.
        /// </summary>
        private async void OnCreateLiminosityMask(uint layoutID)
        {
            await _layersModel.AddLuminosityMaskToLayerAsync(layoutID);
        }

        private void AddMergeAllLayerExecute()
        {
            _layersModel.MergeAllLayers();
        }

        private bool GetCanAddMergeAllLayerExecute()
        {
            return _layersModel.CanMergeAllLayers();
        }

        private void AddMergeVisibleLayerExecute()
        {
            _layersModel.MergeVisibleLayers();
        }

        private bool GetCanAddMergeVisibleLayerExecute()
        {
            return _layersModel.CanMergeVisibleLayers();
        }

        /// <summary>
        /// Takes the mode from the clicked item's ItemData and checks that it is a defined
        /// ImageMappingModes value before casting.
        /// </summary>
        private void SetImageMappingCommandExecute(object mode)
        {
            if (!(mode is ICommonMenuItem commonMenuItem))
            {
                return;
            }

            if (!Enum.IsDefined(typeof(ImageMappingModes), commonMenuItem.ItemData))
            {
                return;
            }

            SetImageMapping((ImageMappingModes)commonMenuItem.ItemData);
        }

        /// <summary>
        /// Image mapping can be changed only on adjustment layers.
        /// </summary>
        private bool SetImageMappingCommandCanExecute(object arg)
        {
            return CurrentLayer?.LayerType == LayerTypeEnum.Adjustment;
        }

        /// <summary>
        /// Nothing happens without a current layer or when the mode is unchanged.
        /// CurrentLayer.ImageMapping is not set here; OnImageMappingModeChanged sets it when the
        /// event arrives.
        /// </summary>
        private void SetImageMapping(ImageMappingModes imageMapping)
        {
            if (CurrentLayer == null || CurrentLayer.ImageMapping == imageMapping)
            {
                return;
            }

            _layersModel.SetImageMappingMode(CurrentLayer.ID, imageMapping);
            UpdateSelectionImageMapping();
        }

        /// <summary>
        /// Runs the shared show command, then flips the flag and swaps the same menu item's label
        /// and command, so its next click hides the mask.
        /// </summary>
        private void ShowMask()
        {
            _maskCommands.ShowMask.Execute();

            _isMaskShowed = true;

            _showHideMaskMenuItem.Name = _showHideMaskCommandName;
            _showHideMaskMenuItem.Command = _showHideMaskCommand;
        }

        /// <summary>
        /// Mirror of ShowMask: it hides the mask, then turns the toggle item back into "Show Mask"
        /// bound to ShowMaskCommand.
        /// </summary>
        private void HideMask()
        {
            _maskCommands.HideMask.Execute();

            _isMaskShowed = false;

            _showHideMaskMenuItem.Name = _showHideMaskCommandName;
            _showHideMaskMenuItem.Command = _showHideMaskCommand;
        }

        #endregion
    }
}
