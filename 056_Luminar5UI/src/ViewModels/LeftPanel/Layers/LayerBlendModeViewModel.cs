/*
 * Drives a blend-mode menu for the current layer. It builds a fixed list of menu items, and each
 * item carries a commit command and a preview command. The item that matches the stored mode is
 * kept checked. Hovering an item applies its mode straight to the layer without changing the
 * stored mode, and leaving the menu reapplies the stored mode. Choosing an item records a do/undo
 * pair with the history service; each side reselects the captured layer, applies a mode, dumps
 * composer state and moves the check mark.
 */
using Common.Core.Interfaces.History;
using Common.Core.Models.History;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics.Special;
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.UI.Extensions;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar.Filters.ViewModels.Base;
using MiplWrapper;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.LeftPanel.Layers;

public class LayerBlendModeViewModel : BaseFilterItem
{
    #region Private Fields

    private readonly IImageComposerStorage _imageComposerStorage;
    private readonly IImageOperationManager _historyService;
    private readonly IHistoryNavigator _historyNavigator;
    private DelegateCommand<ICommonMenuItem> _setBlendModeCommand;
    private DelegateCommand<ICommonMenuItem> _previewBlendCommand;
    private DelegateCommand _blendMouseLeaveCommand;
    private ObservableCollection<ICommonMenuItem> _blendModeList;

    private ICommonMenuItem _blendModeMenuItemSelected;

    private List<ICommonMenuItem> _blendModeMenuItems;
    private bool _isEnabled;
    /// <summary>
    /// Holds the committed mode. Previews change the layer but never this field, which is why
    /// mouse-leave can restore the layer from it.
    /// </summary>
    private MiplBlendMode _blendMode;

    #endregion

    #region Public Properties

    public MiplBlendMode BlendMode
    {
        get => _blendMode;
    }

    public DelegateCommand<ICommonMenuItem> SetBlendModeCommand => _setBlendModeCommand ??= new DelegateCommand<ICommonMenuItem>(SetBlendModeCommandExecute);

    public DelegateCommand<ICommonMenuItem> PreviewBlendCommand => _previewBlendCommand ??= new DelegateCommand<ICommonMenuItem>(PreviewBlendCommandExecute);

    public DelegateCommand BlendMouseLeaveCommand => _blendMouseLeaveCommand ??= new DelegateCommand(BlendMouseLeaveExecute);

    public bool IsEnabled
    {
        get => _isEnabled;
        private set => SetProperty(ref _isEnabled, value);
    }

    public LayerBlendModeViewModel(
        IImageComposerStorage imageComposerStorage,
        IImageOperationManager historyService,
        IHistoryNavigator historyNavigator)
    {
        _imageComposerStorage = imageComposerStorage;
        _historyService = historyService;
        _historyNavigator = historyNavigator;
        Init();
    }

    #endregion

    #region Public Methods

    private void Init()
    {
        SetEnabled(true);

        // This must run before UpdateSelectionBlendMode, which searches _blendModeMenuItems and
        // would find the list still null otherwise.
        GetBlendModeMenuItems();

        // At this point _blendMode still holds its default value, so the item whose data equals
        // that default, if any, starts checked.
        UpdateSelectionBlendMode();
    }
    
    public void SetEnabled(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }

    public ObservableCollection<ICommonMenuItem> BlendModeList
    {
        get => _blendModeList;
        set
        {
            if (_blendModeList != value)
            {
                _blendModeList = value;
                RaisePropertyChanged(nameof(BlendModeList));
            }
        }
    }

    public ICommonMenuItem BlendModeSelectedMenuItem
    {
        get => _blendModeMenuItemSelected;
        set
        {
            if (_blendModeMenuItemSelected != value)
            {
                _blendModeMenuItemSelected = value;
                RaisePropertyChanged(nameof(BlendModeSelectedMenuItem));
            }
        }
    }

    /// <summary>
    /// Only the stored mode and the check mark change here; the layer itself is left alone. The
    /// cast requires the argument to be a MiplBlendMode.
    /// </summary>
    internal void SetBlendMode(IMiplBlendMode miplBlendMode)
    {
        _blendMode = (MiplBlendMode)miplBlendMode;
        UpdateSelectionBlendMode();
    }

    #endregion

    #region Private Methods

    private void SetBlendModeCommandExecute(ICommonMenuItem item)
    {
        var commonItem = item.ItemData;
        // Returns when ItemData is null or holds something other than a MiplBlendMode.
        if(commonItem is MiplBlendMode mode == false)
        {
            return;
        }

        var layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
        if (layer != null)
        {
            var setBlend = () =>
            {
                SetBlendMode(mode, layer.Id);

                return Task.CompletedTask;
            };

            // The mode is captured when the item is chosen, so undo returns to the mode that was
            // committed before this choice.
            var previousBlendMode = _blendMode;
            var resetBlend = () =>
            {
                SetBlendMode(previousBlendMode, layer.Id);

                return Task.CompletedTask;
            };

            // Both delegates capture the layer and pass its Id, so undo and redo act on that layer
            // even if another layer is current by then.
            _historyService.RecordAction(setBlend, resetBlend);
        }
    }

    private void SetBlendMode(MiplBlendMode mode, string layerId)
    {
        // Selecting first makes the CurrentLayer read below the layer the action was recorded for.
        _historyNavigator.SelectLayer(layerId);
        _blendMode = mode;
        var layer = _imageComposerStorage?.CurrentImageComposer?.CurrentLayer;
        if (layer != null)
        {
            _blendMode = mode;
            layer.SetBlendMode(mode);
            // The composer state is dumped after the layer changes, and the mode is reported to
            // analytics before the check mark moves.
            _imageComposerStorage.CurrentImageComposer?.DumpState();
            Analytics.Send(AnalyticsEventsEnum.ActionInvokedSpecial, mode.ToString());
            UpdateSelectionBlendMode();
        }
    }

    /// <summary>
    /// Hover preview: applies the mode to the current layer only, with no history entry and no
    /// change to _blendMode or the check mark.
    /// </summary>
    private void PreviewBlendCommandExecute(ICommonMenuItem item)
    {
        var commonItem = item.ItemData;
        if (commonItem is MiplBlendMode mode == false)
        {
            return;
        }

        var layer = _imageComposerStorage?.CurrentImageComposer?.CurrentLayer;
        layer?.SetBlendMode(mode);
    }

    /// <summary>
    /// Undoes a hover preview by reapplying the committed _blendMode. With no current layer,
    /// nothing happens.
    /// </summary>
    private void BlendMouseLeaveExecute()
    {
        var layer = _imageComposerStorage?.CurrentImageComposer?.CurrentLayer;
        if (layer == null)
        {
            return;
        }
        layer.SetBlendMode(_blendMode);
    }

    private void UpdateSelectionBlendMode()
    {
        // Clears the old check first so the previously selected item does not stay checked once
        // the selection moves.
        if (BlendModeSelectedMenuItem != null)
        {
            BlendModeSelectedMenuItem.IsChecked = false;
        }
        
        // The null test skips items without data before the cast. If no item matches, the
        // selection becomes null and no item is checked.
        BlendModeSelectedMenuItem =
            _blendModeMenuItems.FirstOrDefault(
                x => x.ItemData != null && (MiplBlendMode)x.ItemData == BlendMode);
        if (BlendModeSelectedMenuItem != null)
        {
            BlendModeSelectedMenuItem.IsChecked = true;
        }
    }

    /// <summary>
    /// Each item carries its mode as ItemData, a label translated from the mode name, and the
    /// shared commit and preview commands. Sixteen modes are split into five groups by four
    /// separators.
    /// </summary>
    private void GetBlendModeMenuItems()
    {
        SelectableMenuItem CreateMenuItem(MiplBlendMode blendMode) => new(
            blendMode,
            blendMode.ToString().Translate(),
            SetBlendModeCommand,
            PreviewBlendCommand);

        _blendModeMenuItems = new List<ICommonMenuItem>
        {
            CreateMenuItem(MiplBlendMode.Normal),
            CreateMenuItem(MiplBlendMode.Darken),
            CreateMenuItem(MiplBlendMode.Multiply),
            CreateMenuItem(MiplBlendMode.ColorBurn),
            new MenuSeparator(),
            CreateMenuItem(MiplBlendMode.Lighten),
            CreateMenuItem(MiplBlendMode.Screen),
            new MenuSeparator(),
            CreateMenuItem(MiplBlendMode.Overlay),
            CreateMenuItem(MiplBlendMode.SoftLight),
            CreateMenuItem(MiplBlendMode.HardLight),
            new MenuSeparator(),
            CreateMenuItem(MiplBlendMode.Difference),
            CreateMenuItem(MiplBlendMode.Subtract),
            new MenuSeparator(),
            CreateMenuItem(MiplBlendMode.Hue),
            CreateMenuItem(MiplBlendMode.Color),
            CreateMenuItem(MiplBlendMode.Luminosity),
        };

        // BlendModeList is a new collection for binding, while the selection search below keeps
        // using _blendModeMenuItems.
        BlendModeList = new ObservableCollection<ICommonMenuItem>(_blendModeMenuItems);
    }

    #endregion
}
