/*
 * Drives the luminosity masking step on the current image composer and records each committed
 * change as an undoable pair of actions. A picked image point becomes settings in
 * CalculateLuminositySettings, which starts masking through BeginMasking and commits the settings
 * through ApplyMask, while ResetMask clears the luminosity. The flags _isInitialState and
 * _isMaskingStarted and the field _previousLuminositySettings are shared by these methods and by
 * the undo and redo closures, which restore them when replayed. Changed and ResetEnabledChanged
 * tell listeners which settings to show and whether reset is available. OnNavigateFrom finishes
 * the stroke, adds a brush history entry and clears the luminosity history.
 */
using System;
using System.Windows;

using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.Core.Managers;
using Common.Core.Models.Brush;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Logics;

using Prism.Events;
using TopToolbarEnabledEvents = Common.Infrastructure.Events.TopToolbarEnabledEvents;

namespace Common.Luminosity.Models
{
    /// <summary>
    /// Luminosity model
    /// </summary>
    public class LuminosityModel : BaseBrushModel, ILuminosityModel
    {
        #region Private fields

        /// <summary>
        /// Taken from the global EventContainer, not from the constructor arguments, and used to
        /// publish the quick-compare toolbar event.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        private readonly IBrushManager _brushManager;
        private readonly IUIController _uiController;
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;
        /// <summary>
        /// Holds the undo and redo pairs for one visit; BeginMasking starts it and OnNavigateFrom
        /// clears it.
        /// </summary>
        private readonly LuminosityHistoryManager _luminosityHistoryManager;
        
        /// <summary>
        /// True until a non-preview ApplyMask commits settings. While true, leaving the view skips
        /// FinishStroke, and undoing that first commit resets the luminosity instead of reapplying
        /// older settings.
        /// </summary>
        private bool _isInitialState;
        /// <summary>
        /// Guards BeginMasking so the history and the stroke start only once, and decides whether
        /// leaving the view adds a brush history operation.
        /// </summary>
        private bool _isMaskingStarted;

        /// <summary>
        /// Last committed settings, captured by the undo closures as the state to go back to; it
        /// returns to defaults on navigation in and on reset.
        /// </summary>
        private LuminositySettings _previousLuminositySettings;

        #endregion

        #region ILuminosityModel implementation

        /// <summary>
        /// Changed
        /// </summary>
        public event Action<LuminositySettings> Changed;

        /// <summary>
        /// Reset enabled changed
        /// </summary>
        public event Action<bool> ResetEnabledChanged;

        #endregion

        #region Ctor

        /// <inheritdoc />
        public LuminosityModel(IRenderManager renderManager, IBrushManager brushManager, ICurrentInstrumentStorage instrumentStorage, IUIController uiController,  
	        IImageComposerStorage composerStorage, IBrushHistoryManager brushHistoryManager, LuminosityHistoryManager luminosityHistoryManager)
            : base(renderManager)
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _brushManager = brushManager;
            _uiController = uiController;
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _brushHistoryManager = brushHistoryManager;
            _luminosityHistoryManager = luminosityHistoryManager;
        }

        #endregion

        #region INavigateAwareExtended implementation

        /// <summary>
        /// Call if navigation to this object
        /// </summary>
        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            
            _eventAggregator.GetEvent<TopToolbarEnabledEvents.QuickCompareEnabled>().Publish(true);
            
            // Each visit starts in the initial state. _isMaskingStarted is false on first use and
            // after OnNavigateFrom, so reset starts disabled.
            _isInitialState = true;
            ResetEnabledChanged?.Invoke(_isMaskingStarted);
            _previousLuminositySettings = new LuminositySettings();
        }

        /// <summary>
        /// Call if navigation from this object
        /// </summary>
        /// <param name="destinationMode">Destination navigation mode</param>
        public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            // The stroke is finished only if settings were committed since entering the view or
            // since the last reset.
            if (!_isInitialState)
            {
                _composerStorage.CurrentImageComposer?.FinishStroke();
            }

            // One brush history entry stands for the whole luminosity session, because the finer
            // luminosity history is cleared a few lines below.
            if (_isMaskingStarted)
            {
                _brushHistoryManager.AddOperation(MaskingType.Luminosity);
            }

            // Listeners get default settings and a disabled reset before the base class handles
            // the navigation.
            _isMaskingStarted = false;
            _brushManager.FinishBrush(destinationMode);
            _luminosityHistoryManager.Clear();
            Changed?.Invoke(new LuminositySettings());
            ResetEnabledChanged?.Invoke(_isMaskingStarted);
            
            base.OnNavigateFrom(destinationMode);
        }

        #endregion

        #region ILuminosityModel implementation

        /// <summary>
        /// Begin masking
        /// </summary>
        public void BeginMasking()
        {
            // Repeated calls do nothing, so CalculateLuminositySettings and the undo and redo
            // closures can call it without checking first.
            if (_isMaskingStarted)
                return;

            _luminosityHistoryManager.StartHistory();
            _isMaskingStarted = true;
            // Opens a stroke and appends default settings with justMask true, so the mask exists
            // before any picked settings arrive.
            _composerStorage.CurrentImageComposer?.StartStroke();
            var settings = new LuminositySettings();
            _composerStorage.CurrentImageComposer?.AppendLuminosity(settings, justMask: true);

            ResetEnabledChanged?.Invoke(_isMaskingStarted);
        }

        /// <summary>
        /// Apply mask
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="preview">Preview</param>
        public void ApplyMask(LuminositySettings settings, bool preview)
        {
            // Preview and committed settings both reach the composer, but only committed ones are
            // recorded in the history.
            _composerStorage.CurrentImageComposer?.AppendLuminosity(settings, preview);

            if (!preview)
            {
                // Snapshot of the flag at commit time, so undo knows whether this commit was the
                // first since entry or reset.
                var isInitialState = _isInitialState;
                
                Action redoAction = () =>
                {
                    // BeginMasking runs first because undoing a first commit clears
                    // _isMaskingStarted.
                    BeginMasking();
                    _composerStorage.CurrentImageComposer?.AppendLuminosity(settings, false); 
                    Changed?.Invoke(settings);
                    _previousLuminositySettings = settings;
                    ResetEnabledChanged?.Invoke(true);
                };

                // Captured before _previousLuminositySettings is overwritten below. Example: after
                // commits A then B, undoing B reapplies A, and undoing A (a first commit) resets
                // the luminosity.
                var undoSettings = _previousLuminositySettings;
                Action undoAction = () =>
                {
                    if (isInitialState)
                    {
                        _composerStorage.CurrentImageComposer?.ResetLuminosity();
                        _isInitialState = true;
                        _isMaskingStarted = false;
                        
                        _uiController.RaiseFilterMaskChanged();
                    }
                    else
                    {
                        _composerStorage.CurrentImageComposer?.AppendLuminosity(undoSettings, false);
                        _isInitialState = false;
                    }

                    // After an undo, reset stays enabled unless the undone commit was the first
                    // one.
                    ResetEnabledChanged?.Invoke(!isInitialState);
                    Changed?.Invoke(undoSettings);
                    _previousLuminositySettings = undoSettings;
                };

                _isInitialState = false;
                // The settings were already appended above, so the pair is stored here for later
                // undo and redo.
                _luminosityHistoryManager.RecordActionWithoutExecute(redoAction, undoAction);
                _previousLuminositySettings = settings;
                ResetEnabledChanged?.Invoke(!_isInitialState);
            }

            // Raised for previews as well, so the view refreshes on every change.
            _uiController.RaiseFilterMaskChanged();
        }

        /// <summary>
        /// Reset mask
        /// </summary>
        public void ResetMask()
        {
            // Redo clears the luminosity and returns to the initial state with default settings
            // and reset disabled.
            Action redoAction = () =>
            {
                _composerStorage.CurrentImageComposer?.ResetLuminosity();
                _isInitialState = true;
                _isMaskingStarted = false;
                
                _uiController.RaiseFilterMaskChanged();
                Changed?.Invoke(new LuminositySettings());
                _previousLuminositySettings = new LuminositySettings();
                ResetEnabledChanged?.Invoke(_isMaskingStarted);
            };

            // Settings at the time of the reset; undo reapplies them after BeginMasking, because
            // redo cleared _isMaskingStarted.
            var undoSettings = _previousLuminositySettings;
            Action undoAction = () =>
            {
                BeginMasking();

                _composerStorage.CurrentImageComposer?.AppendLuminosity(undoSettings, false);
                _isInitialState = false;

                _uiController.RaiseFilterMaskChanged();
                Changed?.Invoke(undoSettings);
                _previousLuminositySettings = undoSettings;
                ResetEnabledChanged?.Invoke(_isMaskingStarted);
            };

            // The method changes nothing itself; the reset happens only when the history manager
            // runs redoAction.
            _luminosityHistoryManager.RecordAction(redoAction, undoAction);
        }

        /// <summary>
        /// Calculate luminosity settings
        /// </summary>
        /// <param name="imagePoint">Image point</param>
        public void CalculateLuminositySettings(IntPoint imagePoint)
        {
            var composer = _composerStorage.CurrentImageComposer;
            // Returns without effect when there is no composer or current layer, or when the
            // brackets computed at the point are invalid.
            if (composer?.CurrentLayer is null)
                return;

            var correctionSettings = composer.CalculateLuminosityBrackets(composer.CurrentLayer.Id, imagePoint);
            if (!correctionSettings.IsValid)
                return;

            // Listeners see the picked settings first; BeginMasking and a non-preview ApplyMask
            // then turn the pick into an undoable commit.
            Changed?.Invoke(correctionSettings);
            BeginMasking();
            ApplyMask(correctionSettings, false);
        }

        /// <summary>
        /// Prepare for edit mask
        /// </summary>
        public void PrepareForEditMask()
        {
            _instrumentStorage?.CurrentInstrument?.PrepareModelForEditMask();
            _brushManager?.BeginBrush();
        }

        #endregion
    }
}
