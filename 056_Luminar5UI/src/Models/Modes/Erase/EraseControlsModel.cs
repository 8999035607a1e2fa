/*
 * Holds the erase tool's brush size on the UI side and passes brush, mask, reset and erase
 * commands to an L5EraseModel. Every size change goes through SetSize, which stores BrushSize,
 * hands the size to the model and raises BrushSizeChanged. Once SubscribeToBrushSizeEvents is
 * called, the model can drive resizing through its own events. UnsubscribeFromBrushSizeEvents
 * detaches the same two handlers.
 */
namespace Luminar5.UI.Models.Modes.Erase;

using System;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Modes;

public class EraseControlsModel
{
    public static int MaxSize => 200;

    public static int MinSize => 10;

    public static int DefaultSize => 20;

    /// <summary>
    /// Step passed to the helper together with the current BrushSize when the increase and decrease
    /// commands compute a new size.
    /// </summary>
    private const int _sizeDelta = 12;

    public int BrushSize { get; private set; }
    private L5EraseModel _model;
    private BrushSizeHelper _helper;

    public event Action<int>? BrushSizeChanged;

    public EraseControlsModel(L5EraseModel model)
    {
        _model = model;
        // Runs after _model is assigned, because selecting the default size pushes it to the model
        // at once.
        Init();
    }

    public void SetBrushMode() =>
        SetBrushMode(BrushModesEnum.Brush);

    public void ClearMask() => _model.ClearMask();

    public async Task ResetAsync() =>
        await _model.ResetAsync().FreeContext();

    public async Task EraseAsync() =>
        await _model.EraseAsync().FreeContext();

    public void ChangeEraseMode() =>
        _model?.ChangeEraseMode();

    public bool CanChangeEraseMode() => _model != null;

    public void SetDefaultBrushSize()
    {
        var size = DefaultSize;
        SetSize(size);
        BrushSizeChanged?.Invoke(size);
    }

    /// <summary>
    /// The cast truncates toward zero, so a slider value of 20.7 becomes a brush size of 20.
    /// </summary>
    public void SelectBrushSize(double newSize) =>
        SetSize((int)newSize);

    public void IncreaseBrushSize()
    {
        var size = _helper.IncreaseBrushSize(BrushSize, _sizeDelta);

        SetSize(size);
        // The checked call does nothing if no listener is attached, like the call in
        // SetSize.
        BrushSizeChanged?.Invoke(size);
    }

    public void DescreaseBrushSize()
    {
        var size = _helper.DecreaseBrushSize(BrushSize, _sizeDelta);

        SetSize(size);
        BrushSizeChanged?.Invoke(size);
    }

    public bool CanIncreaseBrushSize() => BrushSize < _helper.MaxBrushSize;

    public bool CanDescreaseBrushSize() => BrushSize > _helper.MinBrushSize;

    private void Init()
    {
        _helper = new(MinSize, MaxSize);
        SelectBrushSize(DefaultSize);
    }

    /// <summary>
    /// Sends the unchanged size to the model again so it rebuilds its brush settings, as when the
    /// model raises UpdateBrushSize after a zoom change.
    /// </summary>
    private void UpdateBrushSize() => SetSize(BrushSize);

    private void ChangeBrushSizeWithDelta(int delta)
    {
        var size = _helper.ChangeBrushSize(BrushSize, delta);
        SetSize(size);

        BrushSizeChanged?.Invoke(size);
    }

    private void SetBrushMode(BrushModesEnum brushMode) =>
        _model.SetBrushMode(brushMode);

    private void SetSize(int size)
    {
        BrushSize = size;
        _model.SetBrushSize(size);

        BrushSizeChanged?.Invoke(size);
    }

    public void SubscribeToBrushSizeEvents()
    {
        _model.ChangeBrushSizeWithDelta += ChangeBrushSizeWithDelta;
        _model.UpdateBrushSize += UpdateBrushSize;
    }

    public void UnsubscribeFromBrushSizeEvents()
    {
        _model.ChangeBrushSizeWithDelta -= ChangeBrushSizeWithDelta;
        _model.UpdateBrushSize -= UpdateBrushSize;
    }
}
