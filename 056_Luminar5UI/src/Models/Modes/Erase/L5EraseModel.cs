/*
 * Runs the erase tool on the current image composer. Entering captures the current layer, puts it
 * in erase mode and opens a local history. Leaving records the visit, finishes the edit if it is
 * still the one from entry, and closes that history. Brush strokes build a mask, and IsMaskChanged
 * tracks whether it holds new strokes. EraseAsync, EraseWires, EraseDust and Restore first make
 * sure an erase edit exists; completion callbacks for the layer raise the matching event and
 * record a history step. EraseControlsModel supplies the brush size through SetBrushSize, and
 * history step changes pause and resume erase mode.
 */
namespace Luminar5.UI.Models.Modes.Erase;

using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Erase.Models;
using Common.ImageProcessing;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Composer;
using Common.ImageProcessing.ImageComposer;
using Common.ImageProcessing.Layers;
using Common.ImageProcessing.Layers.Edits;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Base.Events;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using TopToolbarEnabledEvents = Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Messages;
using Luminar.Core.Interfaces.Tutorial;
using Luminar5.UI.Models.Modes.Base;
using MiplWrapper;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using global::Unity;

public class L5EraseModel : BaseStrokesModel
{
    private readonly IRenderManager _renderManager;
    private readonly IHintExecutor _hintExecutor;
    private readonly INavigationManager _navigationManager;

    private readonly IImageComposerStorage _imageComposerStorage;

    private readonly EraseHistoryManager _eraseHistoryManager;

    private readonly IEventAggregator _eventAggregator;
    private readonly BrushSettingsConverter _brushSettingsConverter;

    /// <summary>
    /// Last mode passed to SetBrushMode; IsCanBrush uses it to decide whether strokes are allowed,
    /// and ChangeEraseMode uses it to decide which mode to switch to.
    /// </summary>
    private BrushModesEnum _lastBrushMode;

    /// <summary>
    /// Layer captured on entering the tool; it is null when no composer or layer existed, and the
    /// leave, erase, wires and dust paths then skip their work.
    /// </summary>
    private ILayerModel? _currentLayer;

    private readonly IDispatcher _dispatcher;

    public event Action<BrushModesEnum>? EraseModeChanged;

    public event Action<bool>? EraseAppliedChanged;

    public event Action<ImageVary>? ImageCurrentChanged;

    public event Action<ImageVary>? PartImageCurrentChanged;

    public event Action<bool>? MaskVisibilityChanged;

    public event Action<int>? ChangeBrushSizeWithDelta;

    public event Action? UpdateBrushSize;

    public event Action<int>? BrushSizeChanged;

    public event Action? UserStartUseMode;

    public event Action? EditUpdated;

    /// <summary>
    /// Set by StartStroke and cleared by ClearMask, ResetAsync and EraseAsync; EraseAsync does
    /// nothing while it is false.
    /// </summary>
    public bool IsMaskChanged { get; protected set; }

    public event Action<ImageInpaintStatuses>? WiresErased;
    public event Action<ImageInpaintStatuses>? DustErased;
    public event Action<ImageInpaintStatuses>? MaskedErased;

    public override string? EditId => CurrentEditsManager?.GetEditId();

    [InjectionConstructor]
    public L5EraseModel(IRenderManager renderManager, IDispatcher dispatcher, IHintExecutor hintExecutor,
        INavigationManager navigationManager, IImageComposerStorage imageComposerStorage,
        IFiltersAvailabilityProvider filtersAvailabilityProvider, EraseHistoryManager eraseHistoryManager,
        IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider) :
        base(FilterType.Erase, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
    {
        _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
        // The field takes the shared aggregator from EventContainer, while the injected
        // eventAggregator goes only to the base constructor.
        _eventAggregator = EventContainer.EventInstance.EventAggregator;
        _brushSettingsConverter = new();

        _dispatcher = dispatcher;
        _hintExecutor = hintExecutor;
        _navigationManager = navigationManager;
        _imageComposerStorage = imageComposerStorage;
        _eraseHistoryManager = eraseHistoryManager;

        // History step changes are handled from construction on, not only while the tool is open;
        // OnImageHistoryStepChanged checks the current module itself.
        _eraseHistoryManager.ImageHistoryStepChanging += OnImageHistoryStepChanging;
        _eraseHistoryManager.ImageHistoryStepChanged += OnImageHistoryStepChanged;
    }

    public void SizeChangeWithDelta(int size) => ChangeBrushSizeWithDelta?.Invoke(size);

    private void RaiseBrushSizeChanged(int size) => BrushSizeChanged?.Invoke(size);

    public override async Task OnNavigateToAsync()
    {
        var layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;

        // With no layer, the method returns before the base navigation, the scale subscription and
        // local history start, so OnNavigateFromAsync later skips its cleanup.
        if (layer == null)
        {
            _currentLayer = null;
            return;
        }

        _currentLayer = layer;

        await base.OnNavigateToAsync();
        _renderManager.ScaleChanged += OnScaleChanged;

        _eventAggregator.GetEvent<TopToolbarEnabledEvents.ZoomEnabled>().Publish(true);
        _eventAggregator.GetEvent<TopToolbarEnabledEvents.SplitCompareEnabled>().Publish(false);
        _eventAggregator.GetEvent<TopToolbarEnabledEvents.QuickCompareEnabled>().Publish(true);

        // Makes the subscribed controls model send its size again, so it is converted for the
        // current view.
        RaiseUpdateBrushSize();

        // Remembers which edit was current on entry, so OnNavigateFromAsync can tell whether that
        // edit is still current.
        _initedEditId = EditId;

        _currentLayer.BeginEraseModeOnLayer();
        _eraseHistoryManager.StartLocalHistory();
    }

    public override async Task OnNavigateFromAsync()
    {
        if (_currentLayer != null)
        {
            _renderManager.ScaleChanged -= OnScaleChanged;
            // The visit becomes one step of the image's history.
            _eraseHistoryManager.AddVisitOperation();

            var edit = _imageComposerStorage.CurrentImageComposer?.CurrentLayer
                ?.GetEdits()?.FirstOrDefault(edit => edit.IsCurrent);
            // A null or empty id (no edit on entry, or cleared by ResetAsync or a history step
            // change) or an unchanged current edit finishes erase mode and commits the edit.
            // Example: entering with edit A current and leaving with edit B current skips this
            // block.
            if (string.IsNullOrEmpty(_initedEditId) || edit?.Id == _initedEditId)
            {
                _currentLayer.FinishEraseMode();

                _imageComposerStorage?.CurrentImageComposer?.DumpState(false);
                _imageComposerStorage?.CurrentImageComposer?
                    .FinishCurrentEdit(_currentLayer.Id);
                _initedEditId = string.Empty;
            }

            _eraseHistoryManager.FinishLocalHistory();

            CurrentEditsManager?.CleanCurrentEdit(true);
        }

        await Task.CompletedTask;
        // Split compare is enabled again on every leave, even when no layer was captured on entry.
        _eventAggregator.GetEvent<TopToolbarEnabledEvents.SplitCompareEnabled>().Publish(true);
    }

    public override void SetBrushSettings(BrushSettingWrapper brushSetting)
    {
        // A null setting is replaced by fixed opacity, radius and softness values before the base
        // class stores it.
        if (brushSetting == null)
        {
            brushSetting = new BrushSettingWrapper()
            {
                Opacity = 1,
                Radius = 0.03f,
                Softness = 0
            };
        }

        base.SetBrushSettings(brushSetting);
    }

    private ToolDescription GetToolDescription() =>
            new(new List<string>
            {
                "ERASE"
            },
                "ERASE");

    private void OnScaleChanged(double scale) => RaiseUpdateBrushSize();

    private void RaiseUpdateBrushSize() => UpdateBrushSize?.Invoke();

    public void SetBrushSize(int brushSize)
    {
        // The integer size is converted to brush settings with the render manager given to the
        // converter; listeners then receive the original integer.
        SetBrushSettings(_brushSettingsConverter.ToMiplType(brushSize, _renderManager));
        RaiseBrushSizeChanged(brushSize);
    }

    public void ClearMask()
    {
        SetMaskVisibility(false);
        IsMaskChanged = false;
        _imageComposerStorage.CurrentImageComposer?.ClearMask();

        // Clearing the mask is itself recorded as a mask step in the history.
        _eraseHistoryManager.AddMaskOperationToUndoRedo();
    }

    public void Restore()
    {
        // Makes sure an erase edit exists and stores the current state before the masked area is
        // restored.
        PrepareEraseEdit();
        CurrentEditsManager?.RestoreMasked();
        _eraseHistoryManager.AddEraseOperationToUndoRedo();
    }

    public void SetBrushMode(BrushModesEnum brushMode)
    {
        _imageComposerStorage.CurrentImageComposer?.SetBrushMode(brushMode);
        _lastBrushMode = brushMode;
    }

    public void StartStroke()
    {
        // Strokes are refused in partial-erase mode until the mask has changed; see IsCanBrush.
        if (!IsCanBrush())
        {
            return;
        }

        // Setting IsMaskChanged here is what later lets EraseAsync run.
        SetMaskVisibility(true);
        IsMaskChanged = true;

        _hintExecutor.InstrumentChanged(FilterType.Brush);

        _imageComposerStorage.CurrentImageComposer?.StartStroke();
    }

    public void StopStroke()
    {
        if (!IsCanBrush())
        {
            return;
        }

        _imageComposerStorage.CurrentImageComposer?.FinishStroke();

        // Each finished stroke becomes one mask step in the history.
        _eraseHistoryManager.AddMaskOperationToUndoRedo();
    }

    public void Stroke(Common.Core.Models.Zoom.Points.ImagePoint point)
    {
        if (IsCanBrush())
        {
            _imageComposerStorage.CurrentImageComposer?.Stroke(new Offset(point.X, point.Y),
                new RoundBrushSettings(CurrentBrushSettings.Radius, CurrentBrushSettings.Opacity,
                    CurrentBrushSettings.Softness));
        }
    }

    public async Task PrepareEraseAsync()
    {
        // The composer gets the enum's default mode at once; the matching event is raised through
        // the dispatcher.
        SetBrushMode(default);
        await _dispatcher.InvokeAsync(() =>
        {
            RaiseEraseModeChanged(default);
            return;
        }).FreeContext();
    }

    public async Task ResetAsync()
    {
        // The visit so far becomes one step of the image's history, as Remove edit does; local
        // history is ended before the reset and started again after it, so the reset is not recorded
        // as a step of the tool's own history.
        _eraseHistoryManager.AddVisitOperation();
        _eraseHistoryManager.FinishLocalHistory();

        _imageComposerStorage.CurrentImageComposer?
            .ResetCurrentEdit(_imageComposerStorage.CurrentImageComposer?.CurrentLayer.Id);

        // After a reset the edit counts as applied, the mask is hidden and unmarked, and
        // EraseAppliedChanged reports false.
        IsApplied = true;
        SetMaskVisibility(false);
        IsMaskChanged = false;
        EraseAppliedChanged?.Invoke(false);

        _eraseHistoryManager.StartLocalHistory();

        // Clearing the id makes OnNavigateFromAsync finish the current edit on leave, whichever
        // edit is current then.
        _initedEditId = string.Empty;

        await Task.CompletedTask;
    }

    public async Task EraseAsync()
    {
        if (_currentLayer != null)
        {
            // With no new strokes since the last erase, clear or reset, there is nothing to erase.
            if (!IsMaskChanged)
            {
                return;
            }

            PrepareEraseEdit();

            CurrentEditsManager?.Erase();
            // One handler is attached per erase request, and it detaches on its first callback.
            _currentLayer.EraseMaskedRequested += OnEraseMaskedRequested;

            IsApplied = true;
            IsMaskChanged = false;
            EraseAppliedChanged?.Invoke(true);
        }

        await Task.CompletedTask;
    }

    internal void RemoveEdit()
    {
        _eraseHistoryManager.AddVisitOperation();
        _imageComposerStorage.CurrentImageComposer?.RemoveCurrentEdit();
        _imageComposerStorage.CurrentImageComposer?.DumpState(false);
        // The navigation task is not awaited, so RemoveEdit returns as soon as navigation starts.
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.DevelopBase);
    }

    public void EraseWires()
    {
        if (_currentLayer != null)
        {
            _currentLayer.EraseWiresRequested += OnEraseWiresRequested;

            PrepareEraseEdit();
            CurrentEditsManager?.EraseWires();
        }
    }

    public void EraseDust()
    {
        if (_currentLayer != null)
        {
            _currentLayer.EraseDustRequested += OnEraseDustRequested;

            PrepareEraseEdit();
            CurrentEditsManager?.EraseDust();
        }
    }

    public void SetCurrentEdit()
    {
        CurrentEditsManager?.SetCurrentEdit();
        CurrentEditsManager?.PreProcessTool(GetToolDescription());
    }

    public void StartCollapse() =>
        CurrentEditsManager?.CancelProcessTool(GetToolDescription());

    public Dictionary<string, List<IParameter>>? GetModeCurrentEdit() =>
        CurrentEditsManager?.GetModeCurrentEdit(GetToolDescription());

    private void OnEraseDustRequested(ImageInpaintStatuses status, string layerId)
    {
        // Each handler detaches itself first, so it runs once per request; a callback for a
        // different layer is dropped and records no history.
        _currentLayer.EraseDustRequested -= OnEraseDustRequested;

        if (_currentLayer.Id == layerId)
        {
            DustErased?.Invoke(status);
            _eraseHistoryManager.AddEraseOperationToUndoRedo();
        }
    }

    private void OnEraseWiresRequested(ImageInpaintStatuses status, string layerId)
    {
        _currentLayer.EraseWiresRequested -= OnEraseWiresRequested;

        if (_currentLayer.Id == layerId)
        {
            WiresErased?.Invoke(status);
            _eraseHistoryManager.AddEraseOperationToUndoRedo();
        }
    }

    private void OnEraseMaskedRequested(ImageInpaintStatuses status, string layerId)
    {
        _currentLayer.EraseMaskedRequested -= OnEraseMaskedRequested;

        if (_currentLayer.Id == layerId)
        {
            MaskedErased?.Invoke(status);
            _eraseHistoryManager.AddEraseOperationToUndoRedo();
        }
    }

    private void SetMaskVisibility(bool maskChanged) => MaskVisibilityChanged?.Invoke(maskChanged);

    public void ChangeEraseMode()
    {
        // Toggles the mode: Brush switches to PartialErase, and any other last mode switches to
        // Brush.
        var mode = BrushModesEnum.PartialErase;

        if (_lastBrushMode == BrushModesEnum.Brush)
        {
            SetBrushMode(BrushModesEnum.PartialErase);
        }
        else
        {
            SetBrushMode(BrushModesEnum.Brush);
            mode = BrushModesEnum.Brush;
        }

        RaiseEraseModeChanged(mode);
    }

    private void RaiseEraseModeChanged(BrushModesEnum brushMode) => EraseModeChanged?.Invoke(brushMode);

    public override void OnEditUpdated() => EditUpdated?.Invoke();

    private bool IsCanBrush()
    {
        // A changed mask always allows strokes; otherwise only PartialErase blocks them. Example:
        // after ClearMask in PartialErase mode, StartStroke, Stroke and StopStroke all return
        // without acting.
        if (IsMaskChanged)
        {
            return true;
        }

        return _lastBrushMode switch
        {
            BrushModesEnum.Brush => true,
            BrushModesEnum.PartialErase => false,
            _ => true
        };
    }

    private void PrepareEraseEdit()
    {
        // Called before each erase, wires, dust and restore request: it creates the edit for the
        // tool description if needed, then stores the current erase state in the history manager.
        CurrentEditsManager?.CreateEditIfNeed(GetToolDescription());
        _eraseHistoryManager.StoreEraseCurrentState();
    }

    private string? _lastEditId;
    private string? _lastLayerId;
    private string? _initedEditId;

    private void OnImageHistoryStepChanging()
    {
        // Captures the layer and current edit before a history step, so OnImageHistoryStepChanged
        // can tell whether they survived; erase mode is ended and _initedEditId cleared in the
        // meantime.
        _lastLayerId = _imageComposerStorage.CurrentImageComposer?.CurrentLayer?.Id;
        _lastEditId = _imageComposerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEdit()?.Id;

        _currentLayer?.FinishEraseMode();
        _initedEditId = string.Empty;
    }

    private void OnImageHistoryStepChanged()
    {
        var layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
        var edit = layer?.GetCurrentEdit();
        var module = _navigationManager.GetCurrentModule();

        // Erase mode resumes only if the step kept the same layer and edit and the Erase module is
        // still shown. For example, an undo that makes another edit current leaves erase mode off.
        if (layer != null && layer.Id == _lastLayerId && edit?.Id == _lastEditId &&
            module == NavigationToViewEnum.Erase)
        {
            layer.BeginEraseModeOnLayer();
        }
    }
}
