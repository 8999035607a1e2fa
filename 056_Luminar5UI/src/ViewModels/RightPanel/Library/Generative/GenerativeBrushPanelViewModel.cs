/*
 * Turns brush input on the image view into a selection mask in the erase model, and keeps the
 * brush cursor, the size slider and the reset button in step with that model. The image view's
 * stroke callbacks from CreateControlSettings feed points into the erase model. Size changes
 * arrive from the mouse wheel, from the slider and from the models' events, and the round cursor
 * and slider follow them. OnNavigateTo and OnNavigateFrom must be called in pairs, because one
 * adds the mediator bindings, size events and mask tracking and the other removes them.
 * _maskExists is set when a stroke starts, follows MaskChanged, and is cleared on reset and on
 * navigation in; it controls whether Reset is enabled.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Zoom.Points;
using Common.Cursors.DynamicCursors;
using Common.ImageView.Models;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Cursors;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Commands;
using Common.Infrastructure.Mediators.Commands.Modes;
using Common.Infrastructure.Mediators.Events;
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.MVVM.Helper;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Buttons;
using Luminar5.UI.DataModels;
using Luminar5.UI.Models.Modes.Erase;
using Luminar5.UI.Models.Modes.GenErase;
using Luminar5.UI.Models.RightPanel.Instruments;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using System.Windows.Input;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    /// <summary>
    /// Abstract base for brush-driven generative panels; subclasses can extend
    /// ResetSelectionCommandExecute and OnStopDraw, which are virtual.
    /// </summary>
    public abstract class GenerativeBrushPanelViewModel : GenerativePanelViewModel
    {
        #region Fields

        /// <summary>
        /// Receives every stroke point and owns the mask; its EraseModeChanged, BrushSizeChanged
        /// and MaskChanged events drive the cursor, the slider and the button states here.
        /// </summary>
        private readonly GenEraseModel _eraseModel;

        /// <summary>
        /// The cursor handed to the image view through ControlSettings; its radius follows the
        /// erase model's brush size and its hotspot follows the erase mode.
        /// </summary>
        private readonly DynamicRoundCursor _roundCursor;

        /// <summary>
        /// End point of the previous stroke, kept so that a Shift-click can start the next stroke
        /// from it; it stays empty until the first stroke ends.
        /// </summary>
        private ImagePoint _lastPoint;

        /// <summary>
        /// Updated only by the Drawing callback, not by StartDraw, and used as the final point when
        /// a stroke stops.
        /// </summary>
        private ImagePoint _lastDrawnPoint;

        /// <summary>
        /// True once a stroke has started or the model reports a mask; one of the three conditions
        /// for Reset being enabled.
        /// </summary>
        private bool _maskExists;

        #endregion

        #region Properties

        /// <summary>
        /// Both buttons call the same mode change, and OnEraseModeChanged sets which of them shows
        /// as checked.
        /// </summary>
        public TripleRadioButtonsViewModel SelectDeselectViewModel { get; set; }


        /// <summary>
        /// Each read of this property builds a new command; the handler resizes the brush only
        /// while Shift is held.
        /// </summary>
        public ICommand MouseWheelCommand
            => new DelegateCommand<MouseWheelEventArgs>(ChangeBrushSize);

        #endregion

        #region Commands

        private DelegateCommand _resetSelectionCommand;

        /// <summary>
        /// Created on first use, so later RaiseCanExecuteChanged calls reach the instance the view
        /// is bound to.
        /// </summary>
        public DelegateCommand ResetSelectionCommand
            => _resetSelectionCommand ?? (_resetSelectionCommand =
                   new DelegateCommand(ResetSelectionCommandExecute, ResetSelectionCommandCanExecute));

        /// <summary>
        /// Built in the constructor around the same erase model; it carries the Erase and ClearMask
        /// commands and the mediator bindings.
        /// </summary>
        private readonly GenerativeEraseControlsViewModel _eraseControlsViewModel;

        /// <summary>
        /// Wraps the erase model for size and mode changes; its BrushSizeChanged event is routed
        /// into the slider.
        /// </summary>
        private readonly GenEraseControlsModel _eraseControlsModel;

        private DelegateCommand _mouseEnterCommand;

        /// <summary>
        /// Shows the mask while the pointer is over the control; MouseLeaveCommand hides it again.
        /// </summary>
        public DelegateCommand MouseEnterCommand
            => _mouseEnterCommand ?? (_mouseEnterCommand = new DelegateCommand(MouseEnterCommandExecute));

        private DelegateCommand _mouseLeaveCommand;

        public DelegateCommand MouseLeaveCommand
            => _mouseLeaveCommand ?? (_mouseLeaveCommand = new DelegateCommand(MouseLeaveCommandExecute));

        #endregion

        #region EventHandlers

        /// <summary>
        /// Raised at the start of each stroke, after the mask flag is set and before the buttons
        /// are refreshed.
        /// </summary>
        public event Action StartDraw;

        #endregion

        #region BrushSize Slider

        /// <summary>
        /// Slider model bounded by EraseControlsModel.MinSize and MaxSize and starting at
        /// DefaultSize.
        /// </summary>
        private readonly InstrumentSliderModel _brushRadiusModel;

        private RadiusSliderViewModel _brushRadiusViewModel;

        public RadiusSliderViewModel RadiusSliderViewModel
        {
            get => _brushRadiusViewModel;
            set => SetProperty(ref _brushRadiusViewModel, value);
        }

        /// <summary>
        /// Puts the hotspot back to the centre whatever the current erase mode is.
        /// </summary>
        public void SetHotspot()
        {
            _roundCursor.SetHotspot(HotspotType.MiddleCenter);
        }

        #endregion

        #region ctor

        /// <summary>
        /// The erase model's events are subscribed first, then the controls model and view model
        /// are built on it, then the slider. This order lets the slider send input to the controls
        /// model's SelectBrushSize while the controls model's size changes move the slider back.
        /// </summary>
        public GenerativeBrushPanelViewModel(
            IGenerativeProcessorCreator processorStorage,
            MainContainer mainContainer,
            IEventAggregator eventAggregator,
            IGenerativeRenderManager renderManager,
            GenEraseModel eraseModel,
            IGenerativeBrushViewModel generativeBrushViewModel,
            IDescriptionInfoProvider descriptionInfoProvider,
            IAnalyticsHelper analyticsHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(
                processorStorage,
                mainContainer,
                eventAggregator,
                renderManager,
                generativeBrushViewModel,
                descriptionInfoProvider,
                analyticsHelper,
                freemiumFeatureHelper)
        {
            _eraseModel = eraseModel;
            _eraseModel.EraseModeChanged += OnEraseModeChanged;
            _eraseModel.BrushSizeChanged += OnBrushSizeChanged;
            _roundCursor = new DynamicRoundCursor();

            _eraseControlsModel = new GenEraseControlsModel(eraseModel);
            _eraseControlsViewModel = new GenerativeEraseControlsViewModel(_eraseControlsModel);

            SelectDeselectViewModel = new TripleRadioButtonsViewModel(
                @"Select".Translate(),
                @"Deselect".Translate(),
                SetSelectEraseMode,
                SetDeselectEraseMode);

            // Sizes changed through the controls model, for example by the mediator shortcuts,
            // move the slider thumb.
            _eraseControlsModel.BrushSizeChanged += BrushSizeChanged;

            var brushRadiusDataModel = new InstrumentControlDataModel(
                EraseControlsModel.MinSize,
                EraseControlsModel.MaxSize,
                EraseControlsModel.DefaultSize,
                string.Empty,
                _eraseControlsModel.SelectBrushSize,
                _eraseControlsModel.SelectBrushSize);

            _brushRadiusModel = new InstrumentSliderModel(brushRadiusDataModel);

            RadiusSliderViewModel = new RadiusSliderViewModel(_brushRadiusModel);
        }

        #endregion

        #region ImageParent functions

        /// <summary>
        /// The mediator bindings and size events are added before the base navigation runs; the
        /// mask flag starts false for each visit.
        /// </summary>
        public override void OnNavigateTo()
        {
            _eraseControlsViewModel.Subscribe();
            _eraseControlsModel.SubscribeToBrushSizeEvents();

            _maskExists = false;

            // Added on every navigation in and removed in OnNavigateFrom, so an unmatched second
            // OnNavigateTo would handle each mask change twice.
            _eraseModel.MaskChanged += OnMaskChanged;

            base.OnNavigateTo();
        }

        /// <summary>
        /// The base is torn down first, then the bindings and model. The brush mode, the Select
        /// button and the centred hotspot are then reset, so the next visit starts in select mode.
        /// </summary>
        public override void OnNavigateFrom()
        {
            base.OnNavigateFrom();

            _eraseControlsViewModel.Unsubscribe();

            _eraseModel.OnNavigateFrom();

            _eraseControlsModel.UnsubscribeFromBrushSizeEvents();

            _eraseModel.UnLoadModel();
            _eraseControlsModel.SetBrushMode();

            SelectDeselectViewModel.FirstButtonChecked = true;

            _roundCursor.SetHotspot(HotspotType.MiddleCenter);

            _eraseModel.MaskChanged -= OnMaskChanged;
        }

        /// <summary>
        /// Called by the erase model whenever the mask appears or disappears; it refreshes Reset
        /// and the undo/redo state.
        /// </summary>
        private void OnMaskChanged(bool maskExists)
        {
            _maskExists = maskExists;
            UpdateButtonsState();
            UpdateUndoRedo();
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// The flag is cleared at once rather than waiting for MaskChanged, so Reset disables even
        /// before the model reports.
        /// </summary>
        protected virtual void ResetSelectionCommandExecute()
        {
            _eraseControlsViewModel.ClearMaskCommand?.Execute();
            _maskExists = false;
            UpdateButtonsState();
            SendAnalytics(AnalyticsEventsEnum.GenRemoveClickedReset);
        }

        /// <summary>
        /// Detect that command can be executed
        /// </summary>
        private bool ResetSelectionCommandCanExecute()
        {
            // Reset needs a mask and is blocked while an apply or a removal is running.
            return _maskExists &&
                   !_isApplying &&
                   !_isRemoving;
        }

        /// <summary>
        /// Both buttons make the same argument-free call, so the resulting mode comes from the
        /// model's current mode, not from which button was pressed.
        /// </summary>
        private void SetSelectEraseMode()
        {
            _eraseControlsViewModel.ChangeEraseMode();
        }

        private void SetDeselectEraseMode()
        {
            _eraseControlsViewModel.ChangeEraseMode();
        }

        private void BrushSizeChanged(int brushSize)
        {
            _brushRadiusModel.SetValueModel(brushSize);
        }

        /// <summary>
        /// Include puts the hotspot in the middle and Exclude puts it bottom-left; any other mode
        /// falls back to the middle. The first button is checked only for Include. Any mode other
        /// than Include reports the Deselect analytics event.
        /// </summary>
        private void OnEraseModeChanged(BrushModesEnum mode)
        {
            var hotSpotType = mode switch
            {
                BrushModesEnum.Include => HotspotType.MiddleCenter,
                BrushModesEnum.Exclude => HotspotType.BottomLeft,
                _ => HotspotType.MiddleCenter
            };

            _roundCursor.SetHotspot(hotSpotType);

            SelectDeselectViewModel?.SetButtonsState(mode == BrushModesEnum.Include);
            SendAnalytics(mode == BrushModesEnum.Include
                ? AnalyticsEventsEnum.GenRemoveClickedSelect
                : AnalyticsEventsEnum.GenRemoveClickedDeselect);
        }

        /// <summary>
        /// The cursor radius takes the brush size value as given.
        /// </summary>
        private void OnBrushSizeChanged(int size)
        {
            _roundCursor.SetRadius(size);
        }

        public override IControlSettings CreateControlSettings()
        {
            return new ControlSettings(_roundCursor)
            {
                ControlType = NavigationToViewEnum.GenAdd,
                IsCanQuickCompare = true,
                IsCanSplitCompare = false,
                // The control settings' callbacks take points and end a stroke without them: the
                // stroke's last point is the last one drawn.
                StartDraw = point => OnStartDraw(point),
                StopDraw = () => OnStopDraw(new[] { _lastDrawnPoint }),
                Drawing = point => OnDrawing(_lastDrawnPoint = point)
            };
        }

        /// <summary>
        /// Delta is an int, so the division truncates: one standard notch of 120 gives 12, -120
        /// gives -12, and deltas smaller than 10 in magnitude give 0.
        /// </summary>
        private void ChangeBrushSize(MouseWheelEventArgs mouseWheelEventArgs)
        {
            if (InputCaptureHelper.IsShiftKeyPressed())
            {
                _eraseModel.SizeChangeWithDelta(mouseWheelEventArgs.Delta / 10);
            }
        }

        /// <summary>
        /// With Shift held, the previous stroke's end point is fed before the new point, so the
        /// model receives both and the new stroke starts from where the last one ended.
        /// </summary>
        private void OnStartDraw(ImagePoint point)
        {
            _eraseModel.StartStroke();
            if (InputCaptureHelper.IsShiftKeyPressed() && !_lastPoint.IsEmpty)
            {
                _eraseModel.Stroke(_lastPoint);
            }

            _eraseModel.Stroke(point);
            _maskExists = true;
            StartDraw?.Invoke();
            UpdateButtonsState();
        }

        private void OnDrawing(ImagePoint point)
        {
            _eraseModel.Stroke(point);
        }

        /// <summary>
        /// When called from ControlSettings, the collection holds only _lastDrawnPoint, which
        /// becomes the anchor for the next Shift-click.
        /// </summary>
        protected virtual void OnStopDraw(IReadOnlyCollection<ImagePoint> points)
        {
            _lastPoint = points.OrEmptyIfNull().Last();
            _eraseModel.StopStroke();
            UndoCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Adds the Reset command to the base's refresh, so any state change that updates buttons
        /// also re-checks _maskExists.
        /// </summary>
        public override void UpdateButtonsState()
        {
            base.UpdateButtonsState();
            ResetSelectionCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Passes the prompt to the controls view model's Erase command, which hands it to the
        /// model.
        /// </summary>
        public void ExecuteErase(string prompt)
        {
            _eraseControlsViewModel.EraseCommand?.Execute(prompt);
        }

        public void SetLastBrushMode()
        {
            _eraseControlsModel.SetLastBrushMode();
        }

        public void UpdateResetSelectionCommand()
        {
            ResetSelectionCommand?.RaiseCanExecuteChanged();
        }

        public bool IsMaskExist()
        {
            return _maskExists;
        }

        private void MouseEnterCommandExecute()
        {
            _eraseModel.SetShowMask(true);
        }

        private void MouseLeaveCommandExecute()
        {
            _eraseModel.SetShowMask(false);
        }

        #endregion
    }
}
