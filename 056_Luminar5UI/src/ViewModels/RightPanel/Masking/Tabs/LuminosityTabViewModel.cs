/*
 * Drives the luminosity masking tab. On navigation it asks the current image composer to
 * initialise luminosity masking, shows progress until the composer reports completion, and then
 * switches to the luminosity view. Four slider values in the 0 to 1 range describe the mask as two
 * falloff bounds around a luminance range. Slider drags are forwarded to the injected Model, and
 * changes the Model reports are copied back into the sliders. Subscriptions made on navigation are
 * removed on leaving or unloading, and an image history step re-runs initialisation.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Luminosity.Models;
using Common.Luminosity.ViewModels;
using Common.MVVM.Commands;
using Common.Web.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Prism.Commands;
using Prism.Events;
using Unity;
using Analytics = Common.Web.Helpers.Analytics;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class LuminosityTabViewModel: BaseAiTabViewModel
    {
        private bool _isInProgress;
        private bool _isInitialized;
        private bool _isResetEnabled;
        private readonly INavigationManager _navigationManager;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IBrushHistoryManager _brushHistoryManager;

        private DelegateCommand _beginParametersChangingCommand;
        private DelegateCommand _parametersChangedCommand;
        private DelegateCommand _endParametersChangingCommand;
        private DelegateCommand _resetCommand;

        public override string ProgressText => TranslatorExtension.Translate("Analyzing your photo");

        /// <summary>
        /// Backed by a plain field, so every place that changes _isInProgress raises
        /// PropertyChanged for IsInProgress itself.
        /// </summary>
        public override bool IsInProgress => _isInProgress;

        /// <summary>
        /// Filled by container property injection; OnNavigateTo and UnsubscribeFromEvents use it,
        /// so it must be set before either runs.
        /// </summary>
        [Dependency]
        public ILuminosityModel Model { get; init; }

        /// <summary>
        /// Bounds of every slider value, and the values that Reset and InitLuminosity restore.
        /// </summary>
        public double Minimum => 0.0;
        public double Maximum => 1.0;

        private double _lowerFalloff;
        public double LowerFalloff
        {
            get => _lowerFalloff;
            set => SetProperty(ref _lowerFalloff, value);
        }

        private double _upperFalloff = 1;
        public double UpperFalloff
        {
            get => _upperFalloff;
            set => SetProperty(ref _upperFalloff, value);
        }

        private double _luminanceRangeStart;
        public double LuminanceRangeStart
        {
            get => _luminanceRangeStart;
            set => SetProperty(ref _luminanceRangeStart, value);
        }

        private double _luminanceRangeEnd = 1;
        public double LuminanceRangeEnd
        {
            get => _luminanceRangeEnd;
            set => SetProperty(ref _luminanceRangeEnd, value);
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            private set => SetProperty(ref _isInitialized, value);
        }

        public bool IsResetEnabled
        {
            get => _isResetEnabled;
            private set => SetProperty(ref _isResetEnabled, value);
        }

        public DelegateCommand EndParametersChangingCommand => _endParametersChangingCommand ??= new DelegateCommand(EndParametersChangingExecute);

        public DelegateCommand ParametersChangedCommand => _parametersChangedCommand ??= new DelegateCommand(ParametersChangedExecute);

        public DelegateCommand BeginParametersChangingCommand => _beginParametersChangingCommand ??= new DelegateCommand(BeginParametersChangingExecute);

        public DelegateCommand ResetCommand => _resetCommand ??= new DelegateCommand(ResetCommandExecute);

        public LuminosityTabViewModel(INavigationManager navigationManager, IEventAggregator eventAggregator, 
            IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage, IBrushHistoryManager brushHistoryManager)
            : base(MaskingType.Luminosity, composerStorage, navigationManager, eventAggregator, instrumentStorage)
        {
            _navigationManager = navigationManager;
            _composerStorage = composerStorage;
            _brushHistoryManager = brushHistoryManager;
        }

        /// <summary>
        /// Base navigation runs first. Then come the Model and history subscriptions that
        /// OnNavigateFrom and Unload later remove.
        /// </summary>
        public override void OnNavigateTo()
        {
            base.OnNavigateTo();

            Model.Changed += OnMaskChanged;
            Model.ResetEnabledChanged += OnResetEnabledChanged;
            _brushHistoryManager.ImageHistoryStepChanged += OnImageHistoryStepChanged;
            
            InitLuminosity();
        }

        public override void OnNavigateFrom()
        {
            // Cleared before unsubscribing, so the view stops treating the mask as ready once the
            // tab is left.
            IsInitialized = false;
            UnsubscribeFromEvents();
            
            base.OnNavigateFrom();
        }

        /// <summary>
        /// Clears progress and initialisation state, then detaches the same handlers as leaving the
        /// tab.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            CleanPreviousResults();
            UnsubscribeFromEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            
            // The composer handler is attached only while initialisation runs; removing a handler
            // that is not attached has no effect.
            if (_composerStorage.CurrentImageComposer != null)
                _composerStorage.CurrentImageComposer.LuminosityMaskInitialized -= OnLuminosityMaskInitialized;
            Model.Changed -= OnMaskChanged;
            Model.ResetEnabledChanged -= OnResetEnabledChanged;
            _brushHistoryManager.ImageHistoryStepChanged -= OnImageHistoryStepChanged;
        }

        /// <summary>
        /// Does nothing when no composer is current, leaving progress as it was. Otherwise the
        /// completion handler is attached before InitLuminosityMasking is called.
        /// </summary>
        private void InitLuminosity()
        {
            if (_composerStorage.CurrentImageComposer != null)
            {
                _isInProgress = true;
                _composerStorage.CurrentImageComposer.LuminosityMaskInitialized += OnLuminosityMaskInitialized;
                _composerStorage.CurrentImageComposer.InitLuminosityMasking();

                // This sets the properties with change notifications, so bound sliders show the
                // reset positions until OnMaskChanged or Reset sets the properties.
                LowerFalloff = LuminanceRangeStart = Minimum;
                UpperFalloff = LuminanceRangeEnd = Maximum;
                
                RaisePropertyChanged(nameof(IsInProgress));
            }
        }

        /// <summary>
        /// A history step changes the image state, so the Model is prepared for editing and
        /// luminosity masking is initialised again.
        /// </summary>
        private void OnImageHistoryStepChanged()
        {
            Model.PrepareForEditMask();
            
            InitLuminosity();
        }

        private void BeginParametersChangingExecute()
        {
            Model.BeginMasking();
        }

        /// <summary>
        /// Called while a slider moves; the extra true argument separates these interim applies
        /// from the final one in EndParametersChangingExecute.
        /// </summary>
        private void ParametersChangedExecute()
        {
            if (IsSettingsValid())
                Model.ApplyMask(new LuminositySettings(LowerFalloff, LuminanceRangeStart, LuminanceRangeEnd, UpperFalloff), true);
        }

        private void EndParametersChangingExecute()
        {
            if (IsSettingsValid())
                Model.ApplyMask(new LuminositySettings(LowerFalloff, LuminanceRangeStart, LuminanceRangeEnd, UpperFalloff));
        }

        /// <summary>
        /// Restores the sliders to the full 0 to 1 range before asking the Model to reset its mask.
        /// </summary>
        private void ResetCommandExecute()
        {
            LowerFalloff = LuminanceRangeStart = Minimum;
            UpperFalloff = LuminanceRangeEnd = Maximum;
            
            Model.ResetMask();
        }

        /// <summary>
        /// A one-shot handler. It detaches itself, ends progress, records whether initialisation
        /// succeeded, and then opens the luminosity view whatever the result.
        /// </summary>
        private void OnLuminosityMaskInitialized(bool isInitialized)
        {
            if (_composerStorage.CurrentImageComposer != null)
                _composerStorage.CurrentImageComposer.LuminosityMaskInitialized -= OnLuminosityMaskInitialized;
            
            _isInProgress = false;
            IsInitialized = isInitialized;
            
            // The navigation call is not awaited, so IsInProgress is announced without waiting for
            // it to finish.
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Luminosity);
            
            RaisePropertyChanged(nameof(IsInProgress));
        }

        protected override void CleanPreviousResults()
        {
            _isInProgress = false;
            IsInitialized = false;
        }

        /// <summary>
        /// Each assignment raises its own change notification, so bound sliders move to the Model's
        /// values.
        /// </summary>
        private void OnMaskChanged(LuminositySettings e)
        {
            LowerFalloff = e.LowerFalloff;
            UpperFalloff = e.UpperFalloff;
            LuminanceRangeStart = e.LuminanceStart;
            LuminanceRangeEnd = e.LuminanceEnd;
        }
        
        private void OnResetEnabledChanged(bool isEnabled)
        {
            IsResetEnabled = isEnabled;
        }
        
        /// <summary>
        /// Returns to the masking settings view and starts luminosity initialisation again.
        /// </summary>
        protected override void ResetTabState()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.MaskingViewSettings);

            InitLuminosity();
        }
        
        /// <summary>
        /// The falloff bounds must enclose the luminance range. LowerFalloff 0.2, start 0.3, end
        /// 0.7 and UpperFalloff 0.9 pass. A start of 0.1 with LowerFalloff 0.2 fails, and the apply
        /// is skipped.
        /// </summary>
        private bool IsSettingsValid()
        {
            return LuminanceRangeStart >= LowerFalloff && LuminanceRangeEnd <= UpperFalloff;
        }
    }
}
