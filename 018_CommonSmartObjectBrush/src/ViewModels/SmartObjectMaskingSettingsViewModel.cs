/*
 * Settings-panel view model for smart-object masking that keeps the paint brush model's
 * add/subtract mode in step with the panel and the selection cursor. On navigating in, it
 * subscribes to brush-mode and render-scale changes and forces Add mode. On navigating out, it
 * unsubscribes, so the two calls must stay paired. Panel buttons change mode through SetBrushMode,
 * which updates the brush model and raises MaskModeChanged. Mode changes reported by the brush
 * model refresh the IsAddMode/IsSubtractMode bindings and the cursor hotspot. The shared
 * mediator's change-brush-mode command is bound to this instance once, at construction.
 */
using System;
using Common.Brush.Models;
using Common.Core.Enums;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Cursors.DynamicCursors;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.Interfaces.Cursors;
using Common.Infrastructure.Mediators;
using Common.SmartObjectBrush.Models;
using Common.UI.ViewModels.BrushSettings;
using MiplWrapper;
using Prism.Commands;

namespace Common.SmartObjectBrush.ViewModels;

public class SmartObjectMaskingSettingsViewModel : BaseBrushSettingsViewModel
{
    private readonly IPaintBrushModel _brushModel;
    private readonly IRenderManager _renderManager;
    /// <summary>
    /// Null when the container holds no common command mediator; the shared change-mode command is
    /// then left unbound.
    /// </summary>
    private ICommonCommandMediatorContainer? _mediatorContainer;

    public SmartObjectMaskingSettingsViewModel(IPaintBrushModel brushModel,  IRenderManager renderManager, SmartObjectMaskingModel model) : base(model)
    {
        _renderManager = renderManager;
        _brushModel = brushModel;
        Init();
    }

    /// <summary>
    /// Raised only from SetBrushMode, not when the brush model changes mode through the mediator
    /// command or on its own.
    /// </summary>
    public event Action<BrushModeEnum>? MaskModeChanged; 

    public override void OnNavigateTo()
    {
        base.OnNavigateTo();
        _brushModel.BrushModeChanged += OnDrawModeChanged;
        _renderManager.ScaleChanged += OnScaleChanged;
        // Every entry resets to Add mode, whatever mode was in use when the view was last left.
        SetBrushMode(BrushModeEnum.Add);
    }

    public override void OnNavigateFrom()
    {
        base.OnNavigateFrom();
        _brushModel.BrushModeChanged -= OnDrawModeChanged;
        _renderManager.ScaleChanged -= OnScaleChanged;
    }

    public bool IsAddMode => _brushModel.SelectedBrushMode == BrushModeEnum.Add;
    public bool IsSubtractMode => _brushModel.SelectedBrushMode == BrushModeEnum.Subtract;

    /// <summary>
    /// A single cursor instance lives as long as this view model: GetCursor hands it to the image
    /// view, and OnDrawModeChanged moves its hotspot in place.
    /// </summary>
    private ObjectSelectionCursor SelectionCursor { get; } = new ObjectSelectionCursor();

    private void Init()
    {
        _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
        if (_mediatorContainer != null)
        {
            // The handlers are assigned rather than added, so whichever settings view model was
            // constructed last receives the shared command.
            _mediatorContainer.ModesCommands.ChangeBrushMode.ActionExecute = ChangeBrushMode;
            _mediatorContainer.ModesCommands.ChangeBrushMode.FunctionCanExecute = CanChangeBrushMode;
        }
    }

    #region Commands

    private DelegateCommand? _addModeCommand;
    public DelegateCommand AddModeCommand => _addModeCommand ??= new DelegateCommand(AddModeExecute);

    private DelegateCommand? _subtractModeCommand;
    public DelegateCommand SubtractModeCommand => _subtractModeCommand ??= new DelegateCommand(SubtractModeExecute);

    public void SubtractModeExecute()
    {
        var mode = BrushModeEnum.Subtract;
        SetBrushMode(mode);
    }

    internal IDynamicCursor GetCursor() => SelectionCursor;

    private void AddModeExecute()
    {
        var mode = BrushModeEnum.Add;
        SetBrushMode(mode);
    }

    private void SetBrushMode(BrushModeEnum brushMode)
    {
        _brushModel.SetBrushMode(brushMode);
        MaskModeChanged?.Invoke(brushMode);
    }

    #endregion

    private void ChangeBrushMode()
    {
        _brushModel.ChangeBrushMode();
    }

    private bool CanChangeBrushMode()
    {
        // The null check guards the mediator's query; otherwise the decision rests on the brush
        // model's rule for switching mode and softness.
        return _brushModel is not null && _brushModel.CanChangeBrushModeAndSoftness();
    }

    private void OnScaleChanged(double scale)
    {
        // A scale change re-requests the mask only while the mask is shown.
        if (IsMaskVisible) 
        {
            _brushModel.StartReceiveMask();
        }
    }

    private void OnDrawModeChanged(BrushModeEnum brushMode, bool updateCursor)
    {
        RaisePropertyChanged(nameof(IsAddMode));
        RaisePropertyChanged(nameof(IsSubtractMode));

        // The hotspot is read back from the brush model each time so the cursor matches the new
        // mode; the updateCursor flag is not consulted.
        SelectionCursor.SetHotspot(GetCursorHotspot());
    }

    private HotspotType GetCursorHotspot()
    {
        return _brushModel.GetCurrentCursorHotspot();
    }

    /// <summary>
    /// Перерисовывает маску в случае изменения размыления либо сдивига кисти 
    /// </summary>
    public override void RedrawMask()
    {
        // Uses the same visibility condition as OnScaleChanged, so a hidden mask is never
        // re-requested.
        if(IsMaskVisible) 
        {
            _brushModel.StartReceiveMask();
        }
    }
}
