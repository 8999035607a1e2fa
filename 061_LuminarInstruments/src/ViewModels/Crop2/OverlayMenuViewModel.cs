/*
 * Builds the overlay menu for cropping: five grid choices, a separator, then items for always
 * showing and never showing the overlay. Clicking an item only writes to the CropImageModel and
 * sends an analytics event. Grid, IsOverlayVisible and the check marks change only in
 * OnOverlayChanged, which runs when the model raises OverlayChanged and once during construction.
 * So the menu always mirrors the model, whether the model was changed here or somewhere else.
 */
using Common.Crop.Helpers;
using Common.Crop.Models;
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using System.Collections.ObjectModel;

namespace Luminar.Instruments.ViewModels.Crop2;

public class OverlayMenuViewModel : ObservableItem
{
    private readonly CropImageModel _cropModel;
    /// <summary>
    /// Looks up each grid's menu item so OnOverlayChanged can check exactly the active grid.
    /// </summary>
    private readonly Dictionary<CompositionGridEnum, ICommonMenuItem> _gridItems = new();
    private readonly ICommonMenuItem _alwaysShowItem;
    private readonly ICommonMenuItem _neverShowItem;
    private CompositionGridEnum _grid;
    private bool _isOverlayVisible;

    public ObservableCollection<ICommonMenuItem> MenuItems { get; } = new();

    public CompositionGridEnum Grid
    {
        get => _grid;
        private set => SetProperty(ref _grid, value, nameof(Grid));
    }

    public bool IsOverlayVisible
    {
        get => _isOverlayVisible;
        private set => SetProperty(ref _isOverlayVisible, value, nameof(IsOverlayVisible));
    }

    public OverlayMenuViewModel(CropImageModel cropModel)
    {
        _cropModel = cropModel;

        AddGridItem(CompositionGridEnum.RuleOfThirds, "overlay_rule_of_thirds_item");
        AddGridItem(CompositionGridEnum.GoldenRatio, "overlay_golden_ratio_item");
        AddGridItem(CompositionGridEnum.GoldenSpiral, "overlay_golden_spiral_item");
        AddGridItem(CompositionGridEnum.GoldenTriangle, "overlay_golden_triangle_item");
        AddGridItem(CompositionGridEnum.Centered, "overlay_centered_item");

        // Separates the grid choices from the visibility choices; the order of the Add calls sets
        // the menu order.
        MenuItems.Add(new MenuSeparator());

        _alwaysShowItem = CreateItem("Always Show Overlay", () => SetOverlayVisible(true), "overlay_always_show_item");
        _neverShowItem = CreateItem("Never Show Overlay", () => SetOverlayVisible(false), "overlay_never_show_item");

        MenuItems.Add(_alwaysShowItem);
        MenuItems.Add(_neverShowItem);

        // Subscribes first and then syncs once, so the initial check marks match the model's
        // current state.
        _cropModel.OverlayChanged += OnOverlayChanged;
        OnOverlayChanged();
    }

    private void AddGridItem(CompositionGridEnum grid, string automationId)
    {
        // GetName returns a name for all five grids added here, which is why the null-forgiving
        // operator is used.
        var item = CreateItem(CompositionGridHelper.GetName(grid)!, () => SelectGrid(grid), automationId);
        _gridItems[grid] = item;
        MenuItems.Add(item);
    }

    private static ICommonMenuItem CreateItem(string name, Action onSelected, string automationId)
    {
        // The handler ignores its argument and runs the supplied action.
        var item = new SelectableMenuItem(null, name.Translate(), _ => onSelected());
        item.AutomationID = automationId;
        return item;
    }

    private void SelectGrid(CompositionGridEnum grid)
    {
        _cropModel.SetOverlayGrid(grid);
        CropAnalytics.SendOverlayGridChange(grid);
    }

    private void SetOverlayVisible(bool isVisible)
    {
        _cropModel.SetOverlayVisible(isVisible);
        CropAnalytics.SendOverlayVisibilityChange(isVisible);
    }

    /// <summary>
    /// Both visibility items are set from one flag, so exactly one of them is always checked.
    /// </summary>
    private void OnOverlayChanged()
    {
        Grid = _cropModel.OverlayGrid;
        IsOverlayVisible = _cropModel.IsOverlayVisible;

        // Exactly one grid item is checked when the model's grid is one of the five; for any other
        // grid none is checked.
        foreach (var gridItem in _gridItems)
            gridItem.Value.IsChecked = gridItem.Key == Grid;

        _alwaysShowItem.IsChecked = IsOverlayVisible;
        _neverShowItem.IsChecked = !IsOverlayVisible;
    }
}
