/*
 * Drives the color selection masking tool. It turns a picked image pixel and an integer range into
 * the current image composer's color selection, and records each committed change as an
 * execute/undo pair in the color mask history. Picks and committed range changes are applied at
 * once; the previous point or range and whether this was the first edit are captured, so undo can
 * restore either the prior value or the empty initial state. Entering the view begins a brush and
 * forgets the remembered point and range. Leaving closes any open stroke, turns a started masking
 * session into one brush history operation and clears the color mask history.
 */
using System;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.Core.Models.Brush;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.ImageProcessing.Primitives;
using Prism.Events;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Core.Interfaces;

namespace Common.ColorSelection.Models;

/// <summary>
/// Contract used by the view models; its events report UI state both on direct calls and when
/// history replays an execute or undo action.
/// </summary>
public interface IColorSelectionModel : IBrushModel, INavigateAwareExtended
{
    event Action<SelectedPixel> ColorSelectionChanged;
    event Action<int> ColorSelectionRangeChanged;
    event Action<bool> InitialTextVisibilityChanged;
    event Action<bool> ResetEnabledChanged;

    void SetColorSelectionPoint(IntPoint point);
    void SetColorSelectionRange(int range, bool isPreview);
    void ResetColorSelection();
    void PrepareForEditMask();
}

public class ColorSelectionModel : BaseBrushModel, IColorSelectionModel
{
    public event Action<SelectedPixel> ColorSelectionChanged;
    public event Action<int> ColorSelectionRangeChanged;
    public event Action<bool> InitialTextVisibilityChanged;
    public event Action<bool> ResetEnabledChanged;

    private readonly IBrushManager _brushManager;
    private readonly IUIController _uiController;
    private readonly IImageComposerStorage _composerStorage;
    private readonly IEventAggregator _eventAggregator;
    private readonly IBrushHistoryManager _brushHistoryManager;
    private readonly ColorMaskHistoryManager _colorMaskHistoryManager;
    private readonly ICurrentInstrumentStorage _instrumentStorage;

    /// <summary>
    /// True until the first successful pick or committed range change since entry or reset; undo
    /// closures capture it to decide whether to return to the empty state.
    /// </summary>
    private bool _isInitialState;
    /// <summary>
    /// Set once per masking session by BeginMasking and cleared by Reset or on leaving; it decides
    /// whether a brush history operation is added on exit.
    /// </summary>
    private bool _isMaskingStarted;
    private SelectedPixel _previousPoint;
    /// <summary>
    /// A value of 0 means no range has been seen yet, so the next range call only stores its value
    /// as a baseline.
    /// </summary>
    private int _previousRange;
    private bool _isStrokeStart;

    public ColorSelectionModel(
        IRenderManager renderManager,
        IBrushManager brushManager,
        IUIController uiController,
        IImageComposerStorage composerStorage,
        IEventAggregator eventAggregator,
        IBrushHistoryManager brushHistoryManager,
        ColorMaskHistoryManager colorMaskHistoryManager,
        ICurrentInstrumentStorage instrumentStorage) : base(renderManager)
    {
        _eventAggregator = eventAggregator;
        _brushManager = brushManager;
        _uiController = uiController;
        _composerStorage = composerStorage;
        _brushHistoryManager = brushHistoryManager;
        _colorMaskHistoryManager = colorMaskHistoryManager;
        _instrumentStorage = instrumentStorage;
    }

    public override void OnNavigateTo()
    {
        base.OnNavigateTo();

        InitialTextVisibilityChanged?.Invoke(true);
        _eventAggregator.GetEvent<QuickCompareEnabled>().Publish(true);

        _isInitialState = true;
        _isStrokeStart = false;
        ResetEnabledChanged?.Invoke(_isMaskingStarted);

        // Forgetting the last pick and range makes the first range value after entry a baseline
        // rather than an edit.
        _previousPoint = new SelectedPixel();
        _previousRange = 0;

        _brushManager?.BeginBrush();
    }

    public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
    {
        // The open stroke is closed before the brush is finished for the destination view.
        FinishStrokeIfNeed();

        if (_isMaskingStarted)
        {
            _brushHistoryManager.AddOperation(MaskingType.ColorSelection);
        }

        _isMaskingStarted = false;

        _brushManager.FinishBrush(destinationMode);
        // Clearing here limits the color mask undo stack to one visit of this view.
        _colorMaskHistoryManager.Clear();

        ColorSelectionChanged?.Invoke(new SelectedPixel());
        ResetEnabledChanged?.Invoke(_isMaskingStarted);

        base.OnNavigateFrom(destinationMode);
    }

    public void BeginMasking()
    {
        // Only the first call in a session opens a new color mask history; later calls do nothing
        // until Reset or leaving clears the flag.
        if (!_isMaskingStarted)
        {
            _colorMaskHistoryManager.StartHistory();
            _isMaskingStarted = true;
            BeginStrokeIfNeed();
            ResetEnabledChanged?.Invoke(_isMaskingStarted);
        }
    }

    public void SetColorSelectionPoint(IntPoint point)
    {
        if (_composerStorage.CurrentImageComposer is not null)
        {
            BeginMasking();
            var currentLayerModel = _composerStorage.CurrentImageComposer.CurrentLayer;
            SelectedPixel selectedPixel = _composerStorage.CurrentImageComposer.GetColorForPickedPoint(currentLayerModel.Id, point);

            if (selectedPixel.IsValid)
            {
                InitialTextVisibilityChanged?.Invoke(false);
                BeginStrokeIfNeed();
                _composerStorage.CurrentImageComposer.SetColorSelectionColor(selectedPixel.Color, false);

                // Captured before _isInitialState is cleared below, so undoing the first pick
                // resets the composer instead of restoring an empty color.
                bool asInitialState = _isInitialState;
                // Replays the pick, reopening masking and a stroke in case a reset or undo closed
                // them in between.
                void ExecuteAction()
                {
                    BeginMasking();
                    InitialTextVisibilityChanged?.Invoke(false);
                    BeginStrokeIfNeed();
                    _composerStorage.CurrentImageComposer.SetColorSelectionColor(selectedPixel.Color, false);
                    ColorSelectionChanged?.Invoke(selectedPixel);
                    ResetEnabledChanged?.Invoke(true);
                    _uiController.RaiseFilterMaskChanged();
                }

                // Copied now because _previousPoint is overwritten below; undo restores this older
                // pixel.
                SelectedPixel undoSettings = _previousPoint;
                void UndoAction()
                {
                    if (asInitialState)
                    {
                        InitialTextVisibilityChanged?.Invoke(true);
                        Reset();
                        _previousPoint = new SelectedPixel();
                        _previousRange = 0;
                    }
                    else
                    {
                        _composerStorage.CurrentImageComposer.SetColorSelectionColor(undoSettings.Color, false);
                        _isInitialState = false;
                    }

                    ResetEnabledChanged?.Invoke(!asInitialState);
                    ColorSelectionChanged?.Invoke(undoSettings);
                }

                _isInitialState = false;

                // The color was already applied above, so the pair is recorded without running
                // ExecuteAction.
                _colorMaskHistoryManager.RecordActionWithoutExecute(ExecuteAction, UndoAction);
                _previousPoint = selectedPixel;
                ColorSelectionChanged?.Invoke(selectedPixel);
                ResetEnabledChanged?.Invoke(!_isInitialState);
            }

            _uiController.RaiseFilterMaskChanged();
        }
    }

    public void SetColorSelectionRange(int range, bool isPreview)
    {
        // Example: after entry _previousRange is 0, so a first call with 50 only stores 50 and
        // applies nothing; a later call with 60 sets the composer range to 0.6 and, if not a
        // preview, records an undo back to 50. A repeated value is ignored the same way.
        if (range == _previousRange || _previousRange == 0)
        {
            _previousRange = range;
            return;
        }

        BeginStrokeIfNeed();
        // The integer range is divided by 100, so 35 becomes 0.35.
        _composerStorage.CurrentImageComposer?.SetColorSelectionRange(range / 100f, false);
        _uiController.RaiseFilterMaskChanged();

        // Preview calls change the composer but add no history entry and leave _previousRange
        // unchanged, so the next committed call records an undo back to the last committed value.
        if (!isPreview)
        {
            bool asInitialState = _isInitialState;
            void ExecuteAction()
            {
                BeginMasking();
                BeginStrokeIfNeed();
                _composerStorage.CurrentImageComposer?.SetColorSelectionRange(range / 100f, false);
                ColorSelectionRangeChanged?.Invoke(range);
                ResetEnabledChanged?.Invoke(true);
            }

            int undoSettings = _previousRange;
            void UndoAction()
            {
                if (asInitialState)
                {
                    InitialTextVisibilityChanged?.Invoke(true);
                    Reset();
                }
                else
                {
                    BeginStrokeIfNeed();
                    _composerStorage.CurrentImageComposer?.SetColorSelectionRange(undoSettings / 100f, false);
                    _isInitialState = false;
                }

                ResetEnabledChanged?.Invoke(!asInitialState);
                ColorSelectionRangeChanged?.Invoke(undoSettings);
            }

            _isInitialState = false;
            _colorMaskHistoryManager.RecordActionWithoutExecute(ExecuteAction, UndoAction);
            _previousRange = range;
            ResetEnabledChanged?.Invoke(!_isInitialState);
        }

        _uiController.RaiseFilterMaskChanged();
    }

    public void ResetColorSelection()
    {
        // Clears the composer selection and all remembered state, returning the tool to its
        // initial hint-text state.
        void ExecuteAction()
        {
            InitialTextVisibilityChanged?.Invoke(true);
            Reset();
            ColorSelectionChanged?.Invoke(new SelectedPixel());
            ColorSelectionRangeChanged?.Invoke(0);
            _previousPoint = new SelectedPixel();
            _previousRange = 0;
            ResetEnabledChanged?.Invoke(_isMaskingStarted);
        }

        // Point and range are captured before the reset so undo can reapply both and reopen
        // masking.
        SelectedPixel undoSettingsPoint = _previousPoint;
        int undoSettingsRange = _previousRange;
        void UndoAction()
        {
            BeginMasking();
            _composerStorage.CurrentImageComposer?.SetColorSelectionColor(undoSettingsPoint.Color, false);
            _composerStorage.CurrentImageComposer?.SetColorSelectionRange(undoSettingsRange / 100f, false);
            _isInitialState = false;
            _uiController.RaiseFilterMaskChanged();
            ColorSelectionChanged?.Invoke(undoSettingsPoint);
            ColorSelectionRangeChanged?.Invoke(undoSettingsRange);
            ResetEnabledChanged?.Invoke(_isMaskingStarted);
        }

        // Unlike picks and range changes, nothing is reset directly here; both steps are handed to
        // RecordAction.
        _colorMaskHistoryManager.RecordAction(ExecuteAction, UndoAction);
    }

    public void PrepareForEditMask()
    {
        _instrumentStorage?.CurrentInstrument?.PrepareModelForEditMask();
        _brushManager?.BeginBrush();
    }

    /// <summary>
    /// Starts a brush if the composer reports no active drawing, then opens a stroke at most once
    /// until FinishStrokeIfNeed or Reset clears the flag.
    /// </summary>
    private void BeginStrokeIfNeed()
    {
        if (_composerStorage.CurrentImageComposer.IsDrawingActive == false)
        {
            _brushManager?.BeginBrush();
        }

        if (_isStrokeStart == false)
        {
            _composerStorage.CurrentImageComposer?.StartStroke();
            _isStrokeStart = true;
        }
    }

    private void FinishStrokeIfNeed()
    {
        if (_isStrokeStart)
        {
            _composerStorage.CurrentImageComposer?.FinishStroke();
            _isStrokeStart = false;
        }
    }

    /// <summary>
    /// Clears the composer selection and all session flags, so the next pick opens a new masking
    /// session and a new stroke.
    /// </summary>
    private void Reset()
    {
        _composerStorage.CurrentImageComposer?.ResetColorSelection();
        _isInitialState = true;
        _isMaskingStarted = false;
        _isStrokeStart = false;
        _uiController.RaiseFilterMaskChanged();
    }
}
