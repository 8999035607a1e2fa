/*
 * Provides a right-panel erase instrument. It builds the panel items: a select/deselect toggle, a
 * brush-size slider, an Erase button, a Clear/Restore pair, and an expandable group with powerline
 * and dust removal. Their actions go to an L5EraseModel, either directly or through an owned
 * EraseControlsViewModel. Expanding subscribes to the model's events, starts the model and
 * refreshes button and parameter state, while collapsing unsubscribes and resets buttons and brush
 * size. Completion events from the model end the matching button's erase state, record the
 * operation in EraseParamsModel and recompute the changed flag. A per-expansion flag ensures that
 * cancel analytics are sent only when nothing was modified.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Extensions;
using Common.Infrastructure;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Settings.FeaturesDiscoverability;
using Common.Settings;
using Common.Web.Interfaces;
using ImageOperations.Wrapper;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Buttons;
using Luminar.Filters.ViewModels;
using Luminar.Instruments.ViewModels;
using Luminar.Instruments;
using Luminar5.UI.DataModels;
using Luminar5.UI.Models.Modes.Erase;
using Luminar5.UI.Models.RightPanel.Instruments;
using System;
using System.Collections.Generic;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments.Erase
{
    public class EraseInstrumentViewModel : InstrumentViewModel
    {
        private const string _brushSizeText = "Size";
        private const string _selectText = "Select";
        private const string _deselectText = "Deselect";
        private const string _eraseText = "Erase";
        private const string _clearText = "Clear";
        private const string _restoreText = "Restore";
        private const string _removeWiresText = "Remove Powerlines";
        private const string _removeDustText = "Remove Dust Spots";
        private const string _applyAutomationId = "erase_apply_btn";
        private const string _clearAutomationId = "erase_clear_btn";
        private const string _wiresAutomationId = "erase_wires_btn";
        private const string _dustAutomationId = "erase_dust_btn";
        private const string _restoreAutomationId = "erase_restore_btn";
        private const string _logPowerlinesRemoval = "PowerlinesRemoval";
        private const string _logDustSpotsRemoval = "DustSpotsRemoval";

        private readonly L5EraseModel _model;
        private readonly EraseControlsModel _eraseControlsModel;
        private readonly EraseControlsViewModel _eraseControlsViewModel;
        private readonly TripleRadioButtonsViewModel _tripleRadioButtonsViewModel;
        private readonly IImageComposerStorage _composerStorage;
        private readonly EraseParamsModel _eraseParamsModel;
        private readonly IDialogCreator _dialogCreator;
        private readonly IDispatcher _dispatcher;
        private readonly IEditsManager _editsManager;
        private readonly IPerformanceLogger _performanceLogger;

        /// <summary>
        /// Created in InitItems, so it is null until the constructor finishes; BrushSizeChanged and
        /// FinishCollapseAsync both dereference it.
        /// </summary>
        private InstrumentSliderModel _brushRadiusModel;
        private bool _isMouseOver;
        private EraseButtonViewModel _eraseButtonViewModel;
        private RemoveDustButtonViewModel _removeDustViewModel;
        private RemoveWiresButtonViewModel _removeWiresViewModel;
        private bool _isQuickCompare;
        /// <summary>
        /// Set by any action that may alter the image during the current expansion and cleared in
        /// ExpandFinished; SendCancelAnalytics reads it.
        /// </summary>
        private bool _modifiedDuringLastExpand;

        public override bool IsQuickCompare
        {
            get
            {
                return _isQuickCompare;
            }
            set
            {
                SetProperty(ref _isQuickCompare, value);
            }
        }

        public bool IsMouseOver
        {
            get
            {
                return _isMouseOver;
            }
            set
            {
                SetProperty(ref _isMouseOver, value);
            }
        }

        public EraseInstrumentViewModel(L5EraseModel eraseModel, IImageComposerStorage composerStorage, IInstrumentCollapser collapser, IEditsManager editsManager, ICommonSettings commonSettings, IDialogCreator dialogCreator, IDispatcher dispatcher, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo)
            : base(Common.Infrastructure.Enums.NavigationToViewEnum.Erase, collapser, eraseModel, editsManager, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo, true)
        {
            _dialogCreator = dialogCreator;
            _dispatcher = dispatcher;
            _editsManager = editsManager;
            _composerStorage = composerStorage;
            _eraseParamsModel = new EraseParamsModel();

            // Throws on a null model before any of the helper models below are built from it.
            _model = eraseModel.OrThrowIfNull(nameof(eraseModel));
            // The controls model and its view model are owned by this instance and wrap the same
            // erase model.
            _eraseControlsModel = new EraseControlsModel(_model);
            _eraseControlsViewModel = new EraseControlsViewModel(_eraseControlsModel, editsManager);
            // Both callbacks call the same ChangeEraseMode; they differ only in the label sent
            // with the analytics event.
            _tripleRadioButtonsViewModel = new TripleRadioButtonsViewModel(_selectText.Translate(), _deselectText.Translate(), SetSelectEraseMode, SetDeselectEraseMode);

            // Size changes reported by the controls model are mirrored back into the slider so the
            // two stay in step.
            _eraseControlsModel.BrushSizeChanged += BrushSizeChanged;

            _performanceLogger = LoggersFactory.CreatePerformanceLogger();

            InitItems();
        }

        #region Public Methods

        private void SetSelectEraseMode()
        {
            _eraseControlsViewModel.ChangeEraseMode();
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.EraseSide, _selectText);
        }

        private void SetDeselectEraseMode()
        {
            _eraseControlsViewModel.ChangeEraseMode();
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.EraseSide, _deselectText);
        }

        /// <summary>
        /// Defaults cover only the brush size.
        /// </summary>
        public override void SetDefaults()
        {
            _eraseControlsModel.SetDefaultBrushSize();
        }

        #endregion

        #region Protected and Private Methods

        private void InitItems()
        {
            // Items are appended in order, with margin items providing the spacing between
            // controls.
            Items.Add(_tripleRadioButtonsViewModel);

            // Slider bounds and default come from EraseControlsModel constants, and
            // SelectBrushSize is passed as both callbacks of the data model.
            InstrumentControlDataModel brushRadiusDataModel = new InstrumentControlDataModel(EraseControlsModel.MinSize, EraseControlsModel.MaxSize, EraseControlsModel.DefaultSize, _brushSizeText, _eraseControlsModel.SelectBrushSize, _eraseControlsModel.SelectBrushSize);
            _brushRadiusModel = new InstrumentSliderModel(brushRadiusDataModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Double));
            Items.Add(new RadiusSliderViewModel(_brushRadiusModel));
            Items.Add(new MarginItemViewModel(MarginItemsEnum.ButtonBigMargin));

            _eraseButtonViewModel = new EraseButtonViewModel(_eraseText.Translate(), Erase, null, _applyAutomationId);
            InstrumentTwoButtonsViewModel twoButtonsViewModel = new InstrumentTwoButtonsViewModel(_clearText.Translate(), ClearSelection, _clearAutomationId, _restoreText.Translate(), Restore, _restoreAutomationId);
            _removeWiresViewModel = new RemoveWiresButtonViewModel(_removeWiresText.Translate(), RemoveWires, _wiresAutomationId);
            _removeDustViewModel = new RemoveDustButtonViewModel(_removeDustText.Translate(), RemoveDust, _dustAutomationId);
            // The group holds the powerline and dust buttons, separated by one margin item and
            // followed by another.
            ExpandableFilterItemViewModel expandableFilterItemViewModel = new ExpandableFilterItemViewModel(new List<IFilterItem>() { _removeWiresViewModel, new MarginItemViewModel(MarginItemsEnum.Double), _removeDustViewModel, new MarginItemViewModel(MarginItemsEnum.Ultra, null) }, _editsManager, "Objects Removal".Translate(), NameOriginal, true, false);

            Items.Add(_eraseButtonViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.ButtonBigMargin));
            Items.Add(twoButtonsViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.ButtonBigMargin));
            Items.Add(expandableFilterItemViewModel);
        }

        private void InitEraseParamsModel()
        {
            // Params must be loaded from the model's current edit before the buttons are
            // initialized from them.
            _eraseParamsModel.SetMiplParams(_model.GetModeCurrentEdit());
            Common.Infrastructure.ImageProcessing.Layers.ILayerModel currentLayer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            // With no current composer or layer, each in-progress flag falls back to false.
            _removeWiresViewModel.Init(_eraseParamsModel.IsEraseWires, currentLayer?.IsWiresRemoving ?? false);
            _removeDustViewModel.Init(_eraseParamsModel.IsEraseDust, currentLayer?.IsDustRemoving ?? false);
            _eraseButtonViewModel.Init(currentLayer?.IsErasing ?? false);
            RaiseIsChanged();
        }

        private void RaiseIsChanged()
        {
            SetChanged(_eraseParamsModel.IsParamsChanged());
        }

        /// <summary>
        /// A notification that the erase left nothing changed cleans both removal buttons; a true
        /// value does nothing here.
        /// </summary>
        private void OnEraseApplied(bool isChanged)
        {
            if (!isChanged)
            {
                _removeWiresViewModel.Clean();
                _removeDustViewModel.Clean();
            }
        }

        private void BrushSizeChanged(int brushSize)
        {
            _brushRadiusModel.SetValueModel(brushSize);
        }

        /// <summary>
        /// An erase is started only when the mask has changed; with an untouched mask the button is
        /// told the erase finished without running one.
        /// </summary>
        private void Erase()
        {
            if (_model.IsMaskChanged)
            {
                _modifiedDuringLastExpand = true;
                // The session is marked modified before the asynchronous erase starts, so a
                // collapse during it sends no cancel analytics.
                _eraseControlsViewModel.EraseCommand.Execute();
            }
            else
            {
                _eraseButtonViewModel.OnEraseFinished();
            }
        }

        private void ClearSelection()
        {
            _eraseControlsViewModel.ClearMaskCommand.Execute(null);
        }

        /// <summary>
        /// Logging and analytics happen before the removal starts; its completion is handled in
        /// OnWiresErased while expanded.
        /// </summary>
        private void RemoveWires()
        {
            _performanceLogger.WriteEffectLog(_eraseText, _logPowerlinesRemoval);
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.ErasePowerlines);
            _model.EraseWires();
            _modifiedDuringLastExpand = true;
        }

        private void RemoveDust()
        {
            _performanceLogger.WriteEffectLog(_eraseText, _logDustSpotsRemoval);
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.EraseDustSpots);
            _model.EraseDust();
            _modifiedDuringLastExpand = true;
        }

        /// <summary>
        /// Ends the dust button's state, records the run so IsParamsChanged can report it, and
        /// dumps edit state; the status value is not used.
        /// </summary>
        private void OnDustErased(ImageInpaintStatuses status)
        {
            _removeDustViewModel.OnEraseFinished();
            _eraseParamsModel.EraseDustExecuted();
            RaiseIsChanged();
            _editsManager.DumpState();
        }

        private void OnWiresErased(ImageInpaintStatuses status)
        {
            _removeWiresViewModel.OnEraseFinished();
            _eraseParamsModel.EraseWiresExecuted();
            RaiseIsChanged();
            _editsManager.DumpState();
        }

        /// <summary>
        /// A too-large area skips DumpState and shows a message box instead; every other status
        /// dumps state.
        /// </summary>
        private void OnMaskedErased(ImageInpaintStatuses status)
        {
            _eraseButtonViewModel.OnEraseFinished();
            _eraseParamsModel.EraseExecuted();
            RaiseIsChanged();

            if(status == ImageInpaintStatuses.AreaTooLargeStatus)
            {
                // The dialog is shown through the dispatcher rather than directly from the event
                // handler.
                _dispatcher.Invoke(OnTooLargeAreaSelected);
            }
            else
            {
                _editsManager.DumpState();
            }
        }
        
        private void OnTooLargeAreaSelected()
        {
            string infoText = "Sorry, but selected area is too large to be removed. Please select smaller objects.".Translate();
            string caption = "Erase can't be done".Translate();
            _dialogCreator.MessageBox.Show(caption, infoText);
        }

        /// <summary>
        /// Restore counts as a modification only if the mask had changed, but the model restore
        /// runs either way.
        /// </summary>
        private  void Restore()
        {
            if (_model.IsMaskChanged)
            {
                _modifiedDuringLastExpand = true;
            }
            _model.Restore();
        }

        /// <summary>
        /// Handlers are attached before the model starts expanding, so any events it raises during
        /// StartExpand or SetCurrentEdit reach them; InitEraseParamsModel then reads the edit set
        /// just above.
        /// </summary>
        protected override void StartExpand()
        {
            _model.EraseModeChanged += OnEraseModeChanged;
            _model.EraseAppliedChanged += OnEraseApplied;
            _model.WiresErased += OnWiresErased;
            _model.DustErased += OnDustErased;
            _model.MaskedErased += OnMaskedErased;
            _model.EditUpdated += OnEditUpdated;
            _model.StartExpand(_editsManager);
            _tripleRadioButtonsViewModel.UpdateButtonsState();
            _model.SetCurrentEdit();
            _eraseControlsModel.SubscribeToBrushSizeEvents();
            InitEraseParamsModel();
            base.StartExpand();
        }

        private void OnEditUpdated()
        {
            InitEraseParamsModel();
        }

        /// <summary>
        /// Clearing the flag after the base finishes starts a fresh modification record for this
        /// expansion.
        /// </summary>
        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            _modifiedDuringLastExpand = false;
        }

        /// <summary>
        /// After the asynchronous reset completes, the toggle and the params are refreshed from the
        /// reset state.
        /// </summary>
        protected override async void DeleteCommandExecute()
        {
            await _eraseControlsModel.ResetAsync().FreeContext();
            _tripleRadioButtonsViewModel.UpdateButtonsState();
            InitEraseParamsModel();
        }

        /// <summary>
        /// Add checks the Select button; any other mode passes false.
        /// </summary>
        private void OnEraseModeChanged(BrushModesEnum mode)
        {
            bool isSelectButtonChecked = mode == BrushModesEnum.Add;
            _tripleRadioButtonsViewModel.SetButtonsState(isSelectButtonChecked);
        }

        /// <summary>
        /// For example, expanding and collapsing without erasing, removing or restoring sends the
        /// cancel event; any modification suppresses it.
        /// </summary>
        private void SendCancelAnalytics()
        {
            if (!_modifiedDuringLastExpand)
            {
                _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.CancelEraseClick, NameOriginal);
            }
        }
        
        /// <summary>
        /// Undoes what StartExpand set up: every button's erase state is ended, the slider and
        /// controls model return to the slider default, and brush size events are unsubscribed.
        /// </summary>
        protected override System.Threading.Tasks.Task FinishCollapseAsync()
        {
            SendCancelAnalytics();
            _removeWiresViewModel.OnEraseFinished();
            _removeDustViewModel.OnEraseFinished();
            _eraseButtonViewModel.OnEraseFinished();
            _brushRadiusModel.Reset();
            _eraseControlsModel.SelectBrushSize(_brushRadiusModel.DefaultValue);
            _eraseControlsModel.UnsubscribeFromBrushSizeEvents();
            SetChanged(false);
            
            return base.FinishCollapseAsync();
        }

        /// <summary>
        /// Detaches the six handlers attached in StartExpand, so a collapsed instrument no longer
        /// reacts to model events.
        /// </summary>
        protected override void StartCollapse()
        { 
            _model.EraseModeChanged -= OnEraseModeChanged;
            _model.EraseAppliedChanged -= OnEraseApplied;
            _model.WiresErased -= OnWiresErased;
            _model.DustErased -= OnDustErased;
            _model.MaskedErased -= OnMaskedErased;
            _model.EditUpdated -= OnEditUpdated;
            _model.StartCollapse();
        }

        /// <summary>
        /// Removing the edit counts as a modification, so no cancel analytics follow for this
        /// expansion.
        /// </summary>
        protected override void RemoveEditCommandExecute()
        {
            _model.RemoveEdit();
            _modifiedDuringLastExpand = true;
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.CancelAdjustmentClick, NameOriginal);
        }

        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
            // A null value, or a repeated true while already comparing, turns the compare off
            // and enables the edit again if comparing had disabled it.
            if (isQuickCompare is null || (IsQuickCompare && IsQuickCompare == isQuickCompare))
            {
                if (IsQuickCompare)
                {
                    _editsManager.EnableCurrentEdit();
                }

                IsQuickCompare = false;

                return;
            }

            // Otherwise the new value is stored: starting from false, true disables the edit, a
            // second true re-enables it through the branch above, and false enables it.
            IsQuickCompare = isQuickCompare.Value;

            if (IsQuickCompare)
            {
                _editsManager.DisableCurrentEdit();
                return;
            }

            _editsManager.EnableCurrentEdit();
        }

        #endregion
    }
}
