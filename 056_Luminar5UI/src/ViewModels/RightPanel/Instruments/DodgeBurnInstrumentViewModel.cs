/*
 * Right-panel instrument for dodge and burn that turns the shared dodge/burn view model into a
 * stack of controls: mode buttons, size, softness and strength sliders, and an amount control,
 * separated by margins. Slider and button changes call setters on the shared model. Its change
 * events push values back into the slider models and button state, so edits made elsewhere show
 * here. Filter updates refresh the enabled and changed flags on the dispatcher, and the state id
 * taken on expand is compared on collapse to choose the analytics event.
 */
using System;
using Common.Brush.ViewModels;
using Common.Core.DataModels.Layers;
using Common.DodgeBurn.ViewModels;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Instruments.ViewModels;
using Luminar.Instruments.ViewModels.DodgeBurn;
using Luminar5.UI.DataModels;
using MiplWrapper;
using Prism.Commands;
using Unity;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments
{
    public class DodgeBurnInstrumentViewModel : InstrumentViewModel
    {
        /// <summary>
        /// Slider labels, passed untranslated to the control data models.
        /// </summary>
        private const string _sizeText = "Brush Size";
        private const string _strengthText = "Strength";
        private const string _softnessText = "Softness";

        private readonly IDispatcher _dispatcher;
        private readonly DodgeBurnViewModel _dodgeBurnViewModel;
        private InstrumentRadioButtonsViewModel _modeButtons;
        private Models.RightPanel.Instruments.InstrumentSliderModel _strengthModel;
        private Models.RightPanel.Instruments.InstrumentSliderModel _softnessModel;
        private Models.RightPanel.Instruments.InstrumentSliderModel _brushRadiusModel;
        /// <summary>
        /// State id recorded when the panel finishes expanding; CollapseFinished compares it with
        /// the id at collapse.
        /// </summary>
        private Guid _stateOnExpand;

        public override FilterType FilterType { get; } = FilterType.DodgeBurn;
        public override bool IsMenuVisible => true;
        public override bool IsLensIconVisible => false;

        /// <summary>
        /// Highlighted only when the filter both has changes and is enabled; IsAccessible follows
        /// the enabled flag alone.
        /// </summary>
        public override bool IsHighlighted => IsFilterChanged && IsFilterEnabled;
        public override bool IsAccessible => IsFilterEnabled;

        public override string Name => "Dodge & Burn".Translate();
        public override string NameOriginal => "Dodge & Burn";

        public InstrumentBrushPresetViewModel SelectedOption => _dodgeBurnViewModel.SelectedOption;

        /// <summary>
        /// Unity builds the panel through this constructor, and all controls and subscriptions are
        /// set up before it returns.
        /// </summary>
        [InjectionConstructor]
        public DodgeBurnInstrumentViewModel(DodgeBurnViewModel dodgeBurnViewModel, ICollapser collapser, IDispatcher dispatcher)
            :base(NavigationToViewEnum.ImageView, collapser)
        {
            _dispatcher = dispatcher;
            _dodgeBurnViewModel = dodgeBurnViewModel.OrThrowIfNull("dodgeBurnViewModel");

            Init();
        }

        private void Init()
        {
            InitItems();
            // Subscribes after the controls exist, because the handlers write into the slider
            // models and mode buttons.
            _dodgeBurnViewModel.BrushModeChanged += OnBrushModeChanged;
            _dodgeBurnViewModel.DodgeBurnUpdated += OnFilterUpdated;
            _dodgeBurnViewModel.BrushSizeChanged += OnBrushSizeChanged;
            _dodgeBurnViewModel.SoftnessChanged += OnSoftnessChanged;
            _dodgeBurnViewModel.StrengthChanged += OnStrengthChanged;
        }

        private void InitItems()
        {
            // Size uses the preset's min, max and default, and the same setter is passed for both
            // callbacks of the control data.
            var sizeData = new InstrumentControlDataModel(
                  InstrumentBrushPresetViewModel.MinSize,
                  InstrumentBrushPresetViewModel.MaxSize,
                  InstrumentBrushPresetViewModel.DefaultSize,
                  _sizeText,
                  _dodgeBurnViewModel.SetBrushSize,
                  _dodgeBurnViewModel.SetBrushSize);

            _brushRadiusModel = new Models.RightPanel.Instruments.InstrumentSliderModel(sizeData);

            InstrumentSliderViewModel sizeSliderViewModel = new InstrumentSliderViewModel(_brushRadiusModel);

            var softnessData = new InstrumentControlDataModel(
                InstrumentBrushPresetViewModel.MinSoftness,
                InstrumentBrushPresetViewModel.MaxSoftness,
                InstrumentBrushPresetViewModel.DefaultSoftness,
                _softnessText,
                _dodgeBurnViewModel.SetSoftness,
                _dodgeBurnViewModel.SetSoftness);

            _softnessModel = new Models.RightPanel.Instruments.InstrumentSliderModel(softnessData);

            InstrumentSliderViewModel feathersViewModel = new InstrumentSliderViewModel(_softnessModel);

            // Strength reuses the preset's opacity range and default.
            var strengthData = new InstrumentControlDataModel(
                InstrumentBrushPresetViewModel.MinOpacity,
                InstrumentBrushPresetViewModel.MaxOpacity,
                InstrumentBrushPresetViewModel.DefaultOpacity,
                _strengthText,
                _dodgeBurnViewModel.SetStrength,
                _dodgeBurnViewModel.SetStrength);

            _strengthModel = new Models.RightPanel.Instruments.InstrumentSliderModel(strengthData);

            // Amount control built on the shared dodge/burn model.
            DodgeBurnAmountViewModel colorViewModel = new DodgeBurnAmountViewModel(_dodgeBurnViewModel);

            // Button order matters: first is Lighten, second Darken, third Erase, matching the
            // flags set in OnBrushModeChanged.
            _modeButtons = new InstrumentRadioButtonsViewModel(
                "Lighten".Translate(),
                "Darken".Translate(),
                "Erase".Translate(),
                Lighten,
                Darken,
                Erase);

            Items.Add(_modeButtons);

            // Margin items add fixed gaps between the controls in Items.
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Space12));
            Items.Add(sizeSliderViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Space12));
            Items.Add(feathersViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Space12));

            // Strength is wrapped in SliderViewModel, unlike the size and softness sliders.
            Items.Add(new SliderViewModel(_strengthModel));

            Items.Add(new MarginItemViewModel(MarginItemsEnum.Space20));
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Space20));

            Items.Add(colorViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Space26));
        }

        /// <summary>
        /// Keeps the size slider in step when the size changes on the model side.
        /// </summary>
        private void OnBrushSizeChanged(int value)
        {
            _brushRadiusModel.SetValueModel(value);
        }

        private void OnSoftnessChanged(int value)
        {
            _softnessModel.SetValueModel(value);
        }

        private void OnStrengthChanged(int value)
        {
            _strengthModel.SetValueModel(value);
        }

        /// <summary>
        /// Each filter update queues one refresh of the panel flags.
        /// </summary>
        private void OnFilterUpdated()
        {
            RaiseFilterChanged();
        }

        private void RaiseFilterChanged()
        {
            // Queued on the dispatcher, so the flags are read and property changes raised there
            // rather than inside the event handler.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                IsFilterEnabled = _dodgeBurnViewModel.IsFilterEnabled;
                RaisePropertyChanged(nameof(IsAccessible));

                SetChanged(_dodgeBurnViewModel.IsFilterChanged);
                RaiseHighlightedChanged();
            }));
        }

        /// <summary>
        /// Only Darken and Lighten check a button; Erase and any other mode leave the buttons as
        /// they are. For example, a model switch to Erase does not check the third button.
        /// </summary>
        private void OnBrushModeChanged(BrushModeEnum mode)
        {
            switch (mode)
            {
                case BrushModeEnum.Darken:
                    _modeButtons.SecondButtonChecked = true;
                    break;
                case BrushModeEnum.Lighten:
                    _modeButtons.FirstButtonChecked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Delete clears the dodge and burn work by resetting the shared model.
        /// </summary>
        protected override void DeleteCommandExecute()
        {
            _dodgeBurnViewModel.Reset();
        }

        /// <summary>
        /// All three mode handlers send the same analytics event and tell the modes apart only by
        /// its parameter.
        /// </summary>
        private void Erase()
        {
            SetBrushMode(BrushModeEnum.Erase);
            Analytics.Send(AnalyticsEventsEnum.DODGE_AND_BURN_ERASER_TOOL_USED, parameter: "Erase");
        }

        private void Lighten()
        {
            SetBrushMode(BrushModeEnum.Lighten);
            Analytics.Send(AnalyticsEventsEnum.DODGE_AND_BURN_ERASER_TOOL_USED, parameter: "Lighten");
        }

        private void Darken()
        {
            SetBrushMode(BrushModeEnum.Darken);
            Analytics.Send(AnalyticsEventsEnum.DODGE_AND_BURN_ERASER_TOOL_USED, parameter: "Darken");
        }

        private void SetBrushMode(BrushModeEnum brushMode)
        {
            _dodgeBurnViewModel.SetBrushMode(brushMode);
        }

        /// <summary>
        /// Null is passed through unchanged to the shared model.
        /// </summary>
        protected override void IsUseCommandExecute(bool? isEnabled)
        {
            _dodgeBurnViewModel.SetFilterIsUse(isEnabled);
        }

        /// <summary>
        /// Base handling runs first. Then an unchanged state id since expand sends StepCollapsed,
        /// and any change sends StepCollapsedWithModifications.
        /// </summary>
        protected override void CollapseFinished()
        {
            // send analytics events
            base.CollapseFinished();
            if (_dodgeBurnViewModel.GetCurrentState() == _stateOnExpand)
            {
                Analytics.Send(AnalyticsEventsEnum.StepCollapsed);
            }
            else
            {
                Analytics.Send(AnalyticsEventsEnum.StepCollapsedWithModifications);
            }
        }

        /// <summary>
        /// Captures the state id after base expand handling, as the baseline for the next collapse.
        /// </summary>
        protected override void ExpandFinished()
        {
            base.ExpandFinished();
            _stateOnExpand = _dodgeBurnViewModel.GetCurrentState();
        }
    }
}
