/*
 * Presents one layer of an image document as a bindable row for a layers panel, with context menus
 * for visibility, deletion, renaming, duplication, blend mode, image mapping and mask editing. At
 * construction it copies the layer's values into fields, subscribes to three aggregator events,
 * builds both popup menus and computes a thumbnail. Every menu action goes through a lazily
 * created command to a LayerModel built over the same document, which changes the document. The
 * displayed values are then refreshed only when an event for this layer arrives. Checkmarks in the
 * Blend and Image Mapping submenus are always recomputed from the wrapped layer's stored values,
 * never from the value just requested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media.Imaging;
using Common.Core.DataModels.Parameters;
using Common.Infrastructure.MenuItems;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.Events;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using Common.Localizer.Helpers;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;
using Common.Native.Models;
using Luminar.Core.Documents;
using Luminar.Layers.Models;
using MiplWrapper;
using Prism.Commands;
using Prism.Events;

namespace Luminar.Layers.ViewModels
{
    /// <summary>
    /// Bindable wrapper around a single ILayer; the wrapped layer stays the source of truth, and
    /// most properties here are copies refreshed from it.
    /// </summary>
    public class LayerViewModel : ObservableItem
    {
        #region Public Members

        /// <summary>
        /// Layer identity used to filter broadcast name and blend-mode events and to target the
        /// model calls; copied from the layer in Init.
        /// </summary>
        public uint ID
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(() => ID);
            }
        }

        /// <summary>
        /// Last blend mode confirmed for this layer; SetBlendMode compares against it to skip
        /// redundant requests, and ReturnToSelectedBlendModeCommand restores it after a preview.
        /// </summary>
        public MiplBlendMode BlendMode
        {
            get => _blendMode;
            set
            {
                _blendMode = value;
                RaisePropertyChanged(() => BlendMode);
            }
        }

        /// <summary>
        /// Copied once from the layer in Init; nothing in this class reassigns it afterwards.
        /// </summary>
        public bool IsBlendModeChanged
        {
            get => _isBlendModeChanged;
            set
            {
                _isBlendModeChanged = value;
                RaisePropertyChanged(() => IsBlendModeChanged);
            }
        }

        /// <summary>
        /// Mask image copied from the layer at construction; the mask commands' enablement checks
        /// the layer's own Mask instead of this property.
        /// </summary>
        public BitmapSource ImageMask
        {
            get => _imageMask;
            set
            {
                _imageMask = value;
                RaisePropertyChanged(() => ImageMask);
            }
        }

        /// <summary>
        /// Thumbnail bitmap; UpdateThumbnail assigns it only for image layers, so other layer types
        /// keep whatever value it already had.
        /// </summary>
        public BitmapSource ImagePreview
        {
            get => _imagePreview; 
            set
            {
                _imagePreview = value;
                RaisePropertyChanged(() => ImagePreview);
            }
        }

        public LayerTypeEnum LayerType
        {
            get => _layerType; 
            set { 
                _layerType = value;
                RaisePropertyChanged(() => LayerType);
            }
        }

        /// <summary>
        /// Besides notifying, the setter relabels the show/hide menu item, which needs
        /// InitPopupMenu to have created that item first.
        /// </summary>
        public LayerEnabledEnum LayerEnabled
        {
            get => _layerEnabled; 
            set
            {
                _layerEnabled = value;

                // The label getter reads LayerEnabled, so this must follow the assignment above to
                // pick up the new state.
                _showHideLayerMenuItem.Name = _showHideLayerCommandName;

                RaisePropertyChanged(() => LayerEnabled);
            }
        }

        public string Name
        {
            get => _name; 
            set
            {
                _name = value;
               
                RaisePropertyChanged(() => Name);
            }
        }

        public int DisplayNumber
        {
            get => _displayNumber; 
            set
            {
                _displayNumber = value;
                RaisePropertyChanged(() => DisplayNumber);
            }
        }

        public bool IsSelectedLayout
        {
            get => _isSelectedLayout; 
            set
            {
                _isSelectedLayout = value;
                RaisePropertyChanged(() => IsSelectedLayout);
            }
        }

        /// <summary>
        /// Opacity as a whole percentage; Init converts the layer's fractional value by multiplying
        /// by 100 and truncating, so 0.755 becomes 75.
        /// </summary>
        public int Opacity
        {
            get => _opacity; 
            set
            {
                _opacity = value;
                RaisePropertyChanged(() => Opacity);
            }
        }

        /// <summary>
        /// Only RenameLayerCanExecute reads this lock; changing it here raises no CanExecuteChanged
        /// on the rename command.
        /// </summary>
        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                _isLocked = value;
                RaisePropertyChanged(() => IsLocked);
            }
        }

        /// <summary>
        /// Thumbnail size computed by UpdateThumbnail to fit within ThumbMaxWidth by
        /// ThumbMaxHeight.
        /// </summary>
        public int ThumbWidth
        {
            get => _thumbWidth; 
            set
            {
                _thumbWidth = value;
                RaisePropertyChanged(() => ThumbWidth);
            }
        }

        public int ThumbHeight
        {
            get => _thumbHeight; 
            set
            {
                _thumbHeight = value;
                RaisePropertyChanged(() => ThumbHeight);
            }
        }

        public ImageMappingModes ImageMapping
        {
            get => _imageMapping; 
            set
            {
                _imageMapping = value;
                RaisePropertyChanged(() => ImageMapping);
            }
        }

        /// <summary>
        /// Set to true by RenameLayerCommand; the edited text then comes back through
        /// LayerNameChangeCommand.
        /// </summary>
        public bool IsEditing
        {
            get => _isEditing; 
            set
            {
                _isEditing = value;
                RaisePropertyChanged(() => IsEditing);
            }
        }

        /// <summary>
        /// Layer context menu; it is built once in InitPopupMenu, and its Blend and Image Mapping
        /// entries share the item lists whose checkmarks are updated later.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> PopupMenuLayer
        {
            get => _popupMenuLayer;
            set
            {
                _popupMenuLayer = value;
                RaisePropertyChanged(() => PopupMenuLayer);
            }
        }

        public ObservableCollection<ICommonMenuItem> PopupMenuMask
        {
            get => _popupMenuMask;
            set
            {
                _popupMenuMask = value;
                RaisePropertyChanged(() => PopupMenuMask);
            }
        }

        /// <summary>
        /// Each command is created on first access and cached, so the menu items built in
        /// InitPopupMenu and any bindings receive the same instance. Visibility, delete and
        /// duplicate are all disabled for the base layer.
        /// </summary>
        public DelegateCommand ChangeLayerEnabledCommand => _changeLayerEnabledCommand = _changeLayerEnabledCommand ??
                                                            new DelegateCommand( ChangeLayerEnabledCommandExecute, ChangeLayerEnabledCanExecute);

        public DelegateCommand RemoveLayerCommand => _removeLayerCommand = _removeLayerCommand ??
                                                     new DelegateCommand( RemoveLayerCommandExecute, RemoveLayerCanExecute);

        public DelegateCommand RenameLayerCommand => _renameLayerCommand = _renameLayerCommand ??
                                                     new DelegateCommand( RenameLayerExecute, RenameLayerCanExecute);

        public DelegateCommand CopyLayerCommand => _copyLayerCommand = _copyLayerCommand ??
                                                   new DelegateCommand( CopyLayerExecute, CopyLayerCanExecute);

        /// <summary>
        /// Receives the edited name and forwards it to the model without changing Name; Name
        /// updates only when a LayerNameChanged event for this ID arrives.
        /// </summary>
        public DelegateCommand<string> LayerNameChangeCommand => _renameLayerChangeCommand = _renameLayerChangeCommand ??
                                                                 new DelegateCommand<string>(RenameLayer);

        /// <summary>
        /// Expects the clicked menu item as its parameter and reads the blend mode from the item's
        /// ItemData.
        /// </summary>
        public DelegateCommand<object> SetBlendModeCommand => _setBlendModeCommand = _setBlendModeCommand ??
                                                              new DelegateCommand<object>(SetBlendModeCommandExecute);

        /// <summary>
        /// Enabled only for image layers, matching the not-selectable Image Mapping entry that
        /// other layer types get.
        /// </summary>
        public DelegateCommand<object> SetImageMappingCommand => _setImageMappingCommand = _setImageMappingCommand ??
                                                                 new DelegateCommand<object>(SetImageMappingCommandExecute, SetImageMappingCommandCanExecute);

        /// <summary>
        /// Fill and Invert carry no can-execute check; Clear and Copy require an existing mask, and
        /// Paste asks the model.
        /// </summary>
        public DelegateCommand FillMaskCommand => _fillMaskCommand =
            _fillMaskCommand ?? new DelegateCommand(FillLayerMask);

        public DelegateCommand InvertMaskCommand => _invertMaskCommand =
            _invertMaskCommand ?? new DelegateCommand(InvertLayerMask);

        public DelegateCommand ClearMaskCommand => _clearMaskCommand =
            _clearMaskCommand ?? new DelegateCommand(ClearLayerMask, IsCanMaskCommandExecute);

        public DelegateCommand CopyMaskCommand => _copyMaskCommand =
            _copyMaskCommand ?? new DelegateCommand(CopyLayerMask, IsCanMaskCommandExecute);

        public DelegateCommand PasteMaskCommand => _pasteMaskCommand =
            _pasteMaskCommand ?? new DelegateCommand(PasteLayerMask, IsCanPasteMaskCommandExecute);

        /// <summary>
        /// Lets the view signal a mask change so the mask commands re-evaluate their enablement.
        /// </summary>
        public DelegateCommand MaskUpdatedCommand => _maskUpdatedCommand =
            _maskUpdatedCommand ?? new DelegateCommand(MaskUpdatedCommandExecute);

        /// <summary>
        /// Attached to every blend item as a second command; it previews the item's mode through
        /// the model without touching BlendMode.
        /// </summary>
        public DelegateCommand<object> PreviewBlendCommand => _previewBlendCommand = _previewBlendCommand ??
                                                                  new DelegateCommand<object>(PreviewBlendCommandExecute);

        /// <summary>
        /// Undoes a preview by sending the confirmed BlendMode back to the model.
        /// </summary>
        public DelegateCommand ReturnToSelectedBlendModeCommand => _returnToSelectedBlendModeCommand = _returnToSelectedBlendModeCommand ??
                                                                  new DelegateCommand(ReturnToSelectedBlendModeCommandExecute);

        /// <summary>
        /// Thumbnail bounding box in pixels, exposed for binding.
        /// </summary>
        public int ThumbMaxWidth => _thumbMaxWidth;

        public int ThumbMaxHeight => _thumbMaxHeight;

        #endregion

        #region Private Members


        /// <summary>
        /// Any state other than Enabled yields the "Show Layer" label; Enabled yields "Hide Layer".
        /// </summary>
        private string _showHideLayerCommandName => LayerEnabled != LayerEnabledEnum.Enabled? TranslatorExtension.Translate("Show Layer") : TranslatorExtension.Translate("Hide Layer");

        #endregion

        #region Private fields

        /// <summary>
        /// Created in Init over the document passed to the constructor; every document change made
        /// from this view model goes through it.
        /// </summary>
        private LayerModel _layerModel;

        /// <summary>
        /// The wrapped layer; the event handlers and checkmark updates reread it rather than
        /// trusting cached fields.
        /// </summary>
        private readonly ILayer _layer;

        // Characteristices
        private uint _id;
        private int _displayNumber;
        private string _name;
        private bool _isSelectedLayout;
        private bool _isLocked;
        private int _opacity;

        // Sizes
        private int _thumbWidth;
        private int _thumbHeight;

        // BlendMode
        private MiplBlendMode _blendMode;
        private bool _isBlendModeChanged;

        // Layer Mask
        private BitmapSource _imageMask;

        // Preview
        private BitmapSource _imagePreview;

        // Common
        private LayerTypeEnum _layerType;

        // Availability
        private LayerEnabledEnum _layerEnabled;

        // Params
        private ImageResizing _resizer;
        private ImageMappingModes _imageMapping;

        // Commands
        private DelegateCommand _changeLayerEnabledCommand;
        private DelegateCommand _removeLayerCommand;
        private DelegateCommand<object> _setBlendModeCommand;
        private DelegateCommand<object> _setImageMappingCommand;
        private DelegateCommand _fillMaskCommand;
        private DelegateCommand _invertMaskCommand;
        private DelegateCommand _clearMaskCommand;
        private DelegateCommand _copyMaskCommand;
        private DelegateCommand _pasteMaskCommand;
        private DelegateCommand _maskUpdatedCommand;

        // Menu Items
        private ObservableCollection<ICommonMenuItem> _popupMenuLayer;
        private ObservableCollection<ICommonMenuItem> _popupMenuMask;

        /// <summary>
        /// Kept so the LayerEnabled setter can rename this item when visibility changes.
        /// </summary>
        private ICommonMenuItem _showHideLayerMenuItem;

        // Blend Modes
        private readonly ObservableCollection<MiplBlendMode> _blendModeList;
        private readonly MiplBlendMode _blendModeSelected;

        private List<ICommonMenuItem> _blendModeMenuItems;
        /// <summary>
        /// Currently checked blend item, remembered so it can be unchecked before another is
        /// checked.
        /// </summary>
        private ICommonMenuItem _blendModeMenuItemSelected;

        //Image mapping
        private List<ICommonMenuItem> _imageMappingMenuItems;
        /// <summary>
        /// Currently checked image-mapping item, kept for the same reason as the blend item.
        /// </summary>
        private ICommonMenuItem _imageMappingMenuItemSelected;

        private bool _isEditing;
        
        private DelegateCommand _renameLayerCommand;
        private DelegateCommand _copyLayerCommand;

        /// <summary>
        /// Thumbnails are bounded to a 19 by 19 pixel box.
        /// </summary>
        private const int _thumbMaxWidth = 19;
        private const int _thumbMaxHeight = 19;

        private DelegateCommand<string> _renameLayerChangeCommand;
        private DelegateCommand<object> _previewBlendCommand;
        private DelegateCommand _returnToSelectedBlendModeCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// isLocked only disables renaming; every other command decides from the layer itself.
        /// </summary>
        public LayerViewModel(ILayer layer, ILuminarImageDocument document, bool isLocked = false)
        {
            _layer = layer;
            _isLocked = isLocked;

            Init(document);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Subscribes first, then copies layer values straight into fields, so no change
        /// notifications are raised and the LayerEnabled setter does not run before its menu item
        /// exists. The false argument makes Prism hold the handlers weakly, so the subscriptions do
        /// not keep this view model alive, and UIThread delivers them on the UI thread.
        /// </summary>
        private void Init(ILuminarImageDocument document)
        {
            EventContainer.EventInstance.EventAggregator.GetEvent<ImageMappingModeChanged>().Subscribe(OnImageMappingModeChanged, ThreadOption.UIThread, false);
            EventContainer.EventInstance.EventAggregator.GetEvent<LayerBlendModeChanged>().Subscribe(OnLayerBlendModeChanged, ThreadOption.UIThread, false);
            EventContainer.EventInstance.EventAggregator.GetEvent<LayerNameChanged>().Subscribe(OnLayerNameChanged, ThreadOption.UIThread, false);

            _layerModel = new LayerModel(document);

            _resizer = new ImageResizing();

            _id = _layer.ID;

            _blendMode = _layer.BlendMode;
            _isBlendModeChanged = _layer.IsBlendModeChanged;

            _displayNumber = _layer.DisplayNumber;
            _name = _layer.Name;
            _imageMask = _layer.ImageMask;
            // Fraction to percent with truncation, e.g. 0.5 becomes 50.
            _opacity = (int)(_layer.Opacity * 100);
            _layerType = _layer.LayerType;
            _layerEnabled = _layer.LayerEnabled;
            _imageMapping = _layer.ImageMappingMode;
            // The menus must be built before the two selection updates below, which search the
            // item lists created here.
            InitPopupMenu();
            InitPopupMenuMask();

            // A null document or manager yields null flip/rotate info, which UpdateThumbnail
            // accepts as its default.
            UpdateThumbnail(document?.FlipRotateImageManager?.FlipRotateInfo);

            UpdateSelectionBlendMode();
            UpdateSelectionImageMapping();
        }

        /// <summary>
        /// The event is broadcast to every layer view model, so only the one whose ID matches takes
        /// the new name.
        /// </summary>
        private void OnLayerNameChanged(LayerNameChangedParameters parameters)
        {
            if (parameters.LayerId == ID)
            {
                Name = parameters.Name;
            }
        }

        private void OnImageMappingModeChanged(ImageMappingModes mode)
        {
            // This event carries no layer ID, so every layer view model rereads its own layer's
            // mode. The checkmark is then recomputed from the layer's own stored mode, not from
            // this argument.
            ImageMapping = _layer.ImageMappingMode;

            UpdateSelectionImageMapping();
        }

        /// <summary>
        /// Filters by ID, then reads the mode from the wrapped layer rather than from the event
        /// argument, and moves the checkmark to match.
        /// </summary>
        private void OnLayerBlendModeChanged(LayerBlendModeChangedParameters param)
        {
            if (param.Layer.ID != ID)
            {
                return;
            }

            BlendMode = _layer.BlendMode;
            UpdateSelectionBlendMode();
        }

        /// <summary>
        /// The blend and mapping item lists are built first because the Blend and Image Mapping
        /// entries take them as Children.
        /// </summary>
        private void InitPopupMenu()
        {
            InitBlendModeMenuItems();
            InitImageMappingMenuItems();

            PopupMenuLayer = new ObservableCollection<ICommonMenuItem>();

            _showHideLayerMenuItem = new MenuSelectableItem(_showHideLayerCommandName, ChangeLayerEnabledCommand);

            PopupMenuLayer.Add(_showHideLayerMenuItem);
            PopupMenuLayer.Add(new MenuSelectableItem(TranslatorExtension.Translate("Delete Layer"), RemoveLayerCommand));
            PopupMenuLayer.Add(new MenuSelectableItem(TranslatorExtension.Translate("Rename Layer…"), RenameLayerCommand));
            PopupMenuLayer.Add(new MenuSelectableItem(TranslatorExtension.Translate("Duplicate Layer"), CopyLayerCommand));

            PopupMenuLayer.Add(new MenuSeparator());
            PopupMenuLayer.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Blend"), null) { Children = _blendModeMenuItems });
            PopupMenuLayer.Add(new MenuSeparator());

            // Non-image layers still get the Image Mapping entry, as a not-selectable item; its
            // commands are also disabled by SetImageMappingCommandCanExecute.
            if (_layer.LayerType == LayerTypeEnum.Image)
            {
                PopupMenuLayer.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Image Mapping"), null) { Children = _imageMappingMenuItems });
            }
            else
            {
                PopupMenuLayer.Add(new MenuNotSelectableItem(null, TranslatorExtension.Translate("Image Mapping"), null) { Children = _imageMappingMenuItems });
            }

            PopupMenuLayer.Add(new MenuSeparator());
            // These Mask submenu items are separate objects from PopupMenuMask but share the same
            // cached command instances.
            PopupMenuLayer.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Mask"), null)  { Children = new List<ICommonMenuItem>()
                                    {
                                        new MenuSelectableItem(null, TranslatorExtension.Translate("Fill"), FillMaskCommand), 
                                        new MenuSelectableItem(null, TranslatorExtension.Translate("Invert"), InvertMaskCommand),
                                        new MenuSelectableItem(null, TranslatorExtension.Translate("Clear"), ClearMaskCommand),
                                        new MenuSeparator(),
                                        new MenuSelectableItem(null, TranslatorExtension.Translate("Copy"), CopyMaskCommand),
                                        new MenuSelectableItem(null, TranslatorExtension.Translate("Paste"), PasteMaskCommand)
                                    } });

        }

        /// <summary>
        /// Each item's ItemData holds its mapping mode, which both SetImageMappingCommandExecute
        /// and UpdateSelectionImageMapping read back.
        /// </summary>
        private void InitImageMappingMenuItems()
        {
            _imageMappingMenuItems = new List<ICommonMenuItem>()
                                    {
                                        new MenuSelectableItem(ImageMappingModes.Fill, TranslatorExtension.Translate("Fill"), SetImageMappingCommand),
                                        new MenuSelectableItem(ImageMappingModes.ScaleToFit, TranslatorExtension.Translate("Scale to fit"), SetImageMappingCommand),
                                        new MenuSelectableItem(ImageMappingModes.Fit, TranslatorExtension.Translate("Fit"), SetImageMappingCommand)
                                    };
        }
        /// <summary>
        /// Standalone mask menu; UpdateCanExecuteCommand iterates this collection to refresh the
        /// mask commands.
        /// </summary>
        private void InitPopupMenuMask()
        {
            PopupMenuMask = new ObservableCollection<ICommonMenuItem>();

            PopupMenuMask.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Fill"), FillMaskCommand));
            PopupMenuMask.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Invert"), InvertMaskCommand));
            PopupMenuMask.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Clear"), ClearMaskCommand));
            PopupMenuMask.Add(new MenuSeparator());
            PopupMenuMask.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Copy"), CopyMaskCommand));
            PopupMenuMask.Add(new MenuSelectableItem(null, TranslatorExtension.Translate("Paste"), PasteMaskCommand));
        }

        /// <summary>
        /// ItemData holds the blend mode, and the display text is the enum name passed through the
        /// translator; all items share the set and preview commands.
        /// </summary>
        private void InitBlendModeMenuItems()
        {
            _blendModeMenuItems = new List<ICommonMenuItem>
                                      {
                                          new MenuSelectableItem(MiplBlendMode.Normal, TranslatorExtension.Translate(MiplBlendMode.Normal.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.Darken, TranslatorExtension.Translate(MiplBlendMode.Darken.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.Multiply, TranslatorExtension.Translate(MiplBlendMode.Multiply.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.ColorBurn, TranslatorExtension.Translate(MiplBlendMode.ColorBurn.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSeparator(),
                                          new MenuSelectableItem(MiplBlendMode.Lighten, TranslatorExtension.Translate(MiplBlendMode.Lighten.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.Screen, TranslatorExtension.Translate(MiplBlendMode.Screen.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSeparator(),
                                          new MenuSelectableItem(MiplBlendMode.Overlay, TranslatorExtension.Translate(MiplBlendMode.Overlay.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.SoftLight, TranslatorExtension.Translate(MiplBlendMode.SoftLight.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.HardLight, TranslatorExtension.Translate(MiplBlendMode.HardLight.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSeparator(),
                                          new MenuSelectableItem(MiplBlendMode.Difference, TranslatorExtension.Translate(MiplBlendMode.Difference.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.Subtract, TranslatorExtension.Translate(MiplBlendMode.Subtract.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSeparator(),
                                          new MenuSelectableItem(MiplBlendMode.Hue, TranslatorExtension.Translate(MiplBlendMode.Hue.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.Color, TranslatorExtension.Translate(MiplBlendMode.Color.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                          new MenuSelectableItem(MiplBlendMode.Luminosity, TranslatorExtension.Translate(MiplBlendMode.Luminosity.ToString()), SetBlendModeCommand, PreviewBlendCommand),
                                      };
        }

        /// <summary>
        /// Unchecks the previous item and checks the one whose data equals the layer's current
        /// mode; if none matches, nothing stays checked. For example, a layer in Multiply ends with
        /// only the Multiply item checked.
        /// </summary>
        private void UpdateSelectionBlendMode()
        {
            if (_blendModeMenuItemSelected != null)
            {
                _blendModeMenuItemSelected.IsChecked = false;
            }

            // The null check skips entries without data before the unboxing cast.
            _blendModeMenuItemSelected = _blendModeMenuItems.FirstOrDefault(x => x.ItemData != null && (MiplBlendMode)x.ItemData == _layer.BlendMode);

            if (_blendModeMenuItemSelected != null)
            {
                _blendModeMenuItemSelected.IsChecked = true;
            }
        }

        private void ReturnToSelectedBlendModeCommandExecute()
        {
            ReturnBlendModeAfterPreview(ID, BlendMode);
        }

        /// <summary>
        /// Ignores parameters that are not menu items; the cast assumes the item's data is a blend
        /// mode.
        /// </summary>
        private void PreviewBlendCommandExecute(object item)
        {
            if (item is not ICommonMenuItem menuItem)
            {
                return;
            }
            PreviewBlendMode((MiplBlendMode)menuItem.ItemData);
        }

        //Methods to work by document with blendMode by layer.
        
        private void ReturnBlendModeAfterPreview(uint layerID, MiplBlendMode blendMode)
        {
            _layerModel.ReturnBlendModeAfterPreview(layerID, blendMode);
        }

        /// <summary>
        /// Same uncheck-then-check procedure as for blend modes, matched against the layer's stored
        /// mapping mode.
        /// </summary>
        private void UpdateSelectionImageMapping()
        {
            if (_imageMappingMenuItemSelected != null)
            {
                _imageMappingMenuItemSelected.IsChecked = false;
            }

            _imageMappingMenuItemSelected = _imageMappingMenuItems.FirstOrDefault(x => x.ItemData != null && (ImageMappingModes)x.ItemData == _layer.ImageMappingMode);

            if (_imageMappingMenuItemSelected != null)
            {
                _imageMappingMenuItemSelected.IsChecked = true;
            }
        }

        /// <summary>
        /// Toggling is done by the model; LayerEnabled changes here only once that change reaches
        /// this property.
        /// </summary>
        private void ChangeLayerEnabledCommandExecute()
        {
            _layerModel.ChangeLayerEnabled(_layer.ID);
        }

        private bool ChangeLayerEnabledCanExecute()
        {
            return !_layer.IsBaseLayer;
        }

        private void RemoveLayerCommandExecute()
        {
            _layerModel.RemoveLayer(_layer.ID);
        }

        /// <summary>
        /// Only switches the row into edit mode; the rename itself happens when
        /// LayerNameChangeCommand fires.
        /// </summary>
        private void RenameLayerExecute()
        {
            IsEditing = true;
        }

        /// <summary>
        /// Calls the model without this layer's ID; which layer gets copied is decided inside the
        /// model.
        /// </summary>
        private void CopyLayerExecute()
        {
            _layerModel.AddCopyLayer();
        }


        private bool RemoveLayerCanExecute()
        {
            return !_layer.IsBaseLayer;
        }

        private void SetBlendModeCommandExecute(object mode)
        {
            if (mode is not ICommonMenuItem menuItem)
            {
                return;
            }
            SetBlendMode((MiplBlendMode)menuItem.ItemData);
        }

        /// <summary>
        /// Skips the call when the mode already matches BlendMode. Otherwise, when BlendMode is
        /// Normal and Screen is chosen, the model is asked for Screen and the checkmark moves to
        /// whatever mode the layer now reports; BlendMode itself follows later via the event.
        /// </summary>
        private void SetBlendMode(MiplBlendMode blendMode)
        {
            if (BlendMode == blendMode)
            {
                return;
            }

            _layerModel.SetBlendMode(_layer.ID, blendMode);

            UpdateSelectionBlendMode();
        }

        private void PreviewBlendMode(MiplBlendMode blendMode)
        {
            _layerModel.PreviewBlendMode(_layer.ID, blendMode);
        }

        /// <summary>
        /// Returns early when the parameter is not a menu item or its data is not a defined mapping
        /// mode, so only valid values reach the cast.
        /// </summary>
        private void SetImageMappingCommandExecute(object mode)
        {
            if (mode is not ICommonMenuItem menuItem)
            {
                return;
            }
            if (!Enum.IsDefined(typeof(ImageMappingModes), menuItem.ItemData))
            {
                return;
            }

            SetImageMapping((ImageMappingModes)menuItem.ItemData);
        }
        private bool SetImageMappingCommandCanExecute(object arg)
        {
            return _layer.LayerType == LayerTypeEnum.Image;
        }

        /// <summary>
        /// Same pattern as SetBlendMode: skip an unchanged value, delegate to the model, then
        /// re-mark the item from the layer's stored mode.
        /// </summary>
        private void SetImageMapping(ImageMappingModes imageMapping)
        {
            if (ImageMapping == imageMapping)
            {
                return;
            }

            _layerModel.SetImageMapping(_layer.ID, imageMapping);

            UpdateSelectionImageMapping();
        }

        private void MaskUpdatedCommandExecute()
        {
            UpdateCanExecuteCommand();
        }

        /// <summary>
        /// Raising CanExecuteChanged on these shared command instances also reaches the layer
        /// menu's Mask submenu, which holds the same commands; entries without a DelegateCommand,
        /// such as separators, are skipped by the null-conditional.
        /// </summary>
        private void UpdateCanExecuteCommand()
        {
            PopupMenuMask.ToList().ForEach(item => (item.Command as DelegateCommand)?.RaiseCanExecuteChanged());
        }


        /// <summary>
        /// Public so callers can recompute after the layer or its flip/rotate state changes. Size
        /// is recomputed for every layer type, but a new preview bitmap is requested only for image
        /// layers.
        /// </summary>
        public void UpdateThumbnail(FlipRotateInfo flipRotateInfo = null)
        {
            var thumbSize = _resizer.GetMaxPossibleImageSize(_layer.GetImageSize(), ThumbMaxWidth, ThumbMaxHeight);
            
            ThumbWidth = thumbSize.Width;
            ThumbHeight = thumbSize.Height;

            if (_layerType == LayerTypeEnum.Image)
            {
                ImagePreview = _layer?.GetThumbnail(thumbSize, flipRotateInfo);
            }
        }

        /// <summary>
        /// The mask operations pass the whole layer object to the model rather than its ID.
        /// </summary>
        private void FillLayerMask()
        {
            _layerModel.FillLayerMask(_layer);
        }

        private void CopyLayerMask()
        {
            _layerModel.CopyLayerMask(_layer);
        }

        private void PasteLayerMask()
        {
            _layerModel.PasteLayerMask(_layer);
        }

        private void InvertLayerMask()
        {
            _layerModel.InvertLayerMask(_layer);
        }

        private void ClearLayerMask()
        {
            _layerModel.ClearLayerMask(_layer);
        }

        /// <summary>
        /// Evaluated from the layer's current Mask each time, so the result stays current only if
        /// CanExecuteChanged is raised, for instance through MaskUpdatedCommand.
        /// </summary>
        private bool IsCanMaskCommandExecute()
        {
            return IsLayerMaskExist();
        }

        /// <summary>
        /// Whether pasting is possible is decided entirely by the model.
        /// </summary>
        private bool IsCanPasteMaskCommandExecute()
        {
            return _layerModel.IsCanPasteMask();
        }

        private bool IsLayerMaskExist()
        {
            return _layer.Mask != null;
        }

        private void RenameLayer(string newName)
        {
            _layerModel.ChangeLayerName(_layer.ID, newName);
        }

        /// <summary>
        /// Depends only on the lock flag, so the base layer can be renamed unless it is locked.
        /// </summary>
        private bool RenameLayerCanExecute()
        {
            return !_isLocked;
        }

        /// <summary>
        /// Duplicating the base layer is disabled, the same rule as for delete and visibility.
        /// </summary>
        private bool CopyLayerCanExecute()
        {
            return !_layer.IsBaseLayer;
        }

        #endregion
    }
}
