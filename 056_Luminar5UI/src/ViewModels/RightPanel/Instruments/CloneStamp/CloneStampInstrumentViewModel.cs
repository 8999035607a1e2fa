/*
 * Provides the right-panel clone stamp instrument. It builds the size, softness and strength
 * sliders, whose callbacks write into CloneStampControlsViewModel, and keeps them in sync through
 * that view model's value events. Expanding hooks the model's EditUpdated, starts the model
 * against the edits manager and recomputes the changed flag. Collapsing unhooks the event and
 * clears the current edit. The changed flag comes from CloneParamsModel. It is reloaded from the
 * current edit on expand, reset and each edit update, and notified of each clone made while
 * expanded. Quick compare hides or restores the current edit through the edits manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Brush.Models;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar5.UI.DataModels;
using Luminar5.UI.Models.Modes.CloneStamp;
using Luminar5.UI.Models.RightPanel.Instruments;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments.CloneStamp
{
    public class CloneStampInstrumentViewModel : InstrumentViewModel, IDisposable
    {
        /// <summary>
        /// Slider labels; the opacity slider is shown as "Strength".
        /// </summary>
        private const string _sizeText = "Size";
        private const string _softnessText = "Softness";
        private const string _opacityText = "Strength";

        private readonly CloneStampControlsViewModel _controlsViewModel;
        private readonly IEditsManager _editsManager;
        private readonly L5CloneStampModel _model;
        /// <summary>
        /// Compares the loaded edit parameters with executed clones to decide the instrument's
        /// changed state.
        /// </summary>
        private readonly CloneParamsModel _cloneParamsModel;
        private InstrumentSliderModel _radiusModel;
        private InstrumentSliderModel _softnessModel;
        private InstrumentSliderModel _opacityModel;
        private bool _isMouseOver;
        private bool _isQuickCompare;

        public InstrumentBrushPresetViewModel SelectedOption => _controlsViewModel.SelectedOption;
        
        public bool IsMouseOver
        {
            get => _isMouseOver;
            set => SetProperty(ref _isMouseOver, value);
        }
        
        public override bool IsQuickCompare
        {
            get => _isQuickCompare;
            set => SetProperty(ref _isQuickCompare, value);
        }

        public CloneStampInstrumentViewModel(L5CloneStampModel model, CloneStampControlsViewModel controlsViewModel, IInstrumentCollapser collapser, IEditsManager editsManager,
            ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo) : base(NavigationToViewEnum.CloneStampInstrument, collapser, model, editsManager, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _controlsViewModel = controlsViewModel;
            _editsManager = editsManager;
            // Subscribed for the instance's whole life; OnStartClone ignores the event while the
            // instrument is collapsed.
            model.StartClone += OnStartClone;
            _model = model;
            _cloneParamsModel = new CloneParamsModel();
            InitItems();
        }
        
        protected override void StartExpand()
        {
            // Subscribing before StartExpand and SetCurrentEdit means any EditUpdated they raise
            // also refreshes the params model.
            _model.EditUpdated += OnEditUpdated;
            _model.StartExpand(_editsManager);
            _model.SetCurrentEdit();
            InitCloneParamsModel();
        }

        protected override void StartCollapse()
        {
            // Unhooks first, so clearing the current edit below does not trigger OnEditUpdated.
            _model.EditUpdated -= OnEditUpdated;
            _model.StartCollapse();
            _editsManager.CleanCurrentEdit();
        }

        protected override void DeleteCommandExecute()
        {
            // Resets the model, then reloads the params so the changed flag reflects the reset
            // state.
            _controlsViewModel.Reset();
            InitCloneParamsModel();
            Analytics.Send(AnalyticsEventsEnum.CloneReset, null);
        }

        protected override Task FinishCollapseAsync()
        {
            // Clears the changed flag before the base collapse completes.
            SetChanged(false);
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.CloneOnDone);
            return base.FinishCollapseAsync();
        }

        private void InitItems()
        {
            // Both callbacks route to ChangeSize, so either slider notification sets the brush
            // size. Softness and strength follow the same pattern.
            var sizeSlider = new InstrumentControlDataModel(InstrumentBrushPresetViewModel.MinSize, InstrumentBrushPresetViewModel.MaxSize,
                InstrumentBrushPresetViewModel.DefaultSize, _sizeText, _controlsViewModel.ChangeSize, _controlsViewModel.ChangeSize);
            _radiusModel = new InstrumentSliderModel(sizeSlider);
            Items.Add(new InstrumentSliderViewModel(_radiusModel));
            Items.Add(new MarginItemViewModel(MarginItemsEnum.BaseInstrumentParameter));

            var softnessSlider = new InstrumentControlDataModel(InstrumentBrushPresetViewModel.MinSoftness, InstrumentBrushPresetViewModel.MaxSoftness,
                InstrumentBrushPresetViewModel.DefaultSoftness, _softnessText, _controlsViewModel.ChangeSoftness, _controlsViewModel.ChangeSoftness);
            _softnessModel = new InstrumentSliderModel(softnessSlider);
            Items.Add(new InstrumentSliderViewModel(_softnessModel));
            Items.Add(new MarginItemViewModel(MarginItemsEnum.BaseInstrumentParameter));
            
            var intensitySlider = new InstrumentControlDataModel(InstrumentBrushPresetViewModel.MinOpacity, InstrumentBrushPresetViewModel.MaxOpacity,
                InstrumentBrushPresetViewModel.DefaultOpacity, _opacityText, _controlsViewModel.ChangeOpacity, _controlsViewModel.ChangeOpacity);
            _opacityModel = new InstrumentSliderModel(intensitySlider);
            Items.Add(new SliderViewModel(_opacityModel));
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Item));
            
            // Keeps the sliders matched when values change from shortcuts, defaults or preset
            // loading rather than from the sliders themselves.
            _controlsViewModel.BrushSizeChanged += OnRadiusChanged;
            _controlsViewModel.SoftnessChanged += OnSoftnessChanged;
            _controlsViewModel.OpacityChanged += OnOpacityChanged;
        }

        private void OnRadiusChanged(int value)
        {
            // Writes the value into the slider model without going back through ChangeSize.
            _radiusModel.SetValueModel(value);
        }
        
        private void OnSoftnessChanged(int value)
        {
            _softnessModel.SetValueModel(value);
        }
        
        private void OnOpacityChanged(int value)
        {
            _opacityModel.SetValueModel(value);
        }

        public void Dispose()
        {
            // Only suppresses finalization; no events are unhooked here.
            GC.SuppressFinalize(this);
        }

        protected override void RemoveEditCommandExecute()
        {
            _model.RemoveEdit();
            _editsManager.SendAnalyticsEvent(AnalyticsEventsEnum.CloneRemove, NameOriginal);
        }
        
        /// <summary>
        /// Null, or a repeat of an active compare, always ends compare mode. That early exit shows
        /// the current edit again if compare was active. Otherwise true hides the current edit and
        /// false shows it again.
        /// </summary>
        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
            if (isQuickCompare == null || (IsQuickCompare && IsQuickCompare == isQuickCompare))
            {
                if (IsQuickCompare)
                {
                    _editsManager.EnableCurrentEdit();
                }
                IsQuickCompare = false;
                return;
            }

            // Null was handled above, so GetValueOrDefault just unwraps here. Example: with
            // compare inactive, true disables the edit; a later false re-enables it.
            IsQuickCompare = isQuickCompare.GetValueOrDefault();
            if (IsQuickCompare)
            {
                _editsManager.DisableCurrentEdit();
            }
            else
            {
                _editsManager.EnableCurrentEdit();
            }
        }

        private void OnStartClone()
        {
            // Clones started while collapsed are ignored, so no edit or changed flag is touched.
            if (!IsCollapsed)
            {
                // Creates the clone on the edits manager, records it in the params model, then
                // recomputes the changed flag.
                _model.InitClone(_editsManager);
                _cloneParamsModel.CloneExecuted();
                RaiseIsChanged();
            }
        }

        private void InitCloneParamsModel()
        {
            // Loads the current edit's parameters as the new baseline, then refreshes the changed
            // flag.
            _cloneParamsModel.SetMiplParams(_model.GetModeCurrentEdit(_editsManager));
            RaiseIsChanged();
        }
        
        private void RaiseIsChanged()
        {
            // The instrument's changed state mirrors CloneParamsModel.IsParamsChanged.
            SetChanged(_cloneParamsModel.IsParamsChanged());
        }

        private void OnEditUpdated()
        {
            InitCloneParamsModel();
        }
    }
}
