/*
 * Builds a mask by picking a color and adjusting a range around it. Opening the tab starts color
 * selection on the current composer and marks the tab as in progress. Once the composer reports
 * the mask initialized, the tab moves to the Color module and resets the range to its default. The
 * injected model reports the picked pixel, range changes and whether reset is available. Range
 * edits go back to the model as previews while dragging and as a final value at the end, but only
 * after initialization and once a valid color is picked. An undo or redo step prepares the model
 * again and repeats initialization.
 */
using Common.ColorSelection.Models;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Presets;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.Localizer.Helpers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Prism.Commands;
using Prism.Events;
using System.Windows.Media;
using Unity;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class ColorSelectionTabViewModel : BaseAiTabViewModel
    {
        /// <summary>
        /// The range restored after the mask initializes and after a reset.
        /// </summary>
        private const int DefaultRange = 50;
        private readonly IImageComposerStorage _composerStorage;
        private readonly INavigationManager _navigationManager;
        private readonly IBrushHistoryManager _brushHistoryManager;

        private bool _isInProgress;
        private bool _isColorSelected;
        private int _range;
        private bool _isResetEnabled;

        private DelegateCommand _resetCommand;
        private SolidColorBrush _pixelColor;
        private DelegateCommand _endParameterChangingCommand;
        private DelegateCommand _parameterChangedommand;

        public override string ProgressText => "Analyzing your photo".Translate();
        public override bool IsInProgress => _isInProgress;

        /// <summary>
        /// Set by the Unity container through property injection rather than through the
        /// constructor.
        /// </summary>
        [Dependency]
        public IColorSelectionModel Model { get; init; }
        public bool IsColorSelected
        {
            get => _isColorSelected;
            set => SetProperty(ref _isColorSelected, value);
        }
        public SolidColorBrush PixelColor
        {
            get => _pixelColor;
            set => SetProperty(ref _pixelColor, value);
        }
        public int Range
        {
            get => _range;
            set => SetProperty(ref _range, value);
        }
        public bool IsResetEnabled
        {
            get => _isResetEnabled;
            private set => SetProperty(ref _isResetEnabled, value);
        }
        public DelegateCommand ParameterChangedCommand => _parameterChangedommand ?? (_parameterChangedommand = new DelegateCommand(ParameterChangedCommandExecute));
        public DelegateCommand EndParameterChangingCommand => _endParameterChangingCommand ?? (_endParameterChangingCommand = new DelegateCommand(EndParameterChangingCommandExecute));
        public DelegateCommand ResetCommand => _resetCommand ?? (_resetCommand = new DelegateCommand(ResetCommandExecute));

        public ColorSelectionTabViewModel(IImageComposerStorage composerStorage,
            INavigationManager navigationManager,
            IEventAggregator eventAggregator,
            ICurrentInstrumentStorage instrumentStorage,
            IBrushHistoryManager brushHistoryManager)
            : base(MaskingType.ColorSelection, composerStorage, navigationManager, eventAggregator, instrumentStorage)
        {
            _composerStorage = composerStorage;
            _navigationManager = navigationManager;
            _brushHistoryManager = brushHistoryManager;
        }

        public override void OnNavigateTo()
        {
            IsColorSelected = false;
            // Removing before adding keeps a single handler when the tab is opened more than once.
            _brushHistoryManager.ImageHistoryStepChanged -= OnImageHistoryStepChanged;
            _brushHistoryManager.ImageHistoryStepChanged += OnImageHistoryStepChanged;
            base.OnNavigateTo();
            InitColorSelection();
        }

        private void OnResetEnabledChanged(bool isEnabled)
        {
            IsResetEnabled = isEnabled;
        }

        private void OnColorRangeSelectionChanged(int range)
        {
            Range = range;
        }

        /// <summary>
        /// Detaches the model handlers and the history handler, so model events are not processed
        /// while the tab is not shown.
        /// </summary>
        public override void OnNavigateFrom()
        {
            UnsubscribeFromEvents();
            _brushHistoryManager.ImageHistoryStepChanged -= OnImageHistoryStepChanged;
            base.OnNavigateFrom();
        }

        public override void Unload()
        {
            base.Unload();
            CleanPreviousResults();
            UnsubscribeFromEvents();
            _brushHistoryManager.ImageHistoryStepChanged -= OnImageHistoryStepChanged;
        }

        private void InitColorSelection()
        {
            // With no composer, nothing is initialized and IsInProgress keeps its previous value.
            if (_composerStorage.CurrentImageComposer != null)
            {
                _composerStorage.CurrentImageComposer.InitColorSelection();
                _composerStorage.CurrentImageComposer.ColorSelctionMaskInitialized -= OnColorSelectionMaskInitialized;
                _composerStorage.CurrentImageComposer.ColorSelctionMaskInitialized += OnColorSelectionMaskInitialized;
                Model.ColorSelectionChanged -= OnColorSelectionChanged;
                Model.ColorSelectionChanged += OnColorSelectionChanged;
                Model.ColorSelectionRangeChanged -= OnColorRangeSelectionChanged;
                Model.ColorSelectionRangeChanged += OnColorRangeSelectionChanged;
                Model.ResetEnabledChanged -= OnResetEnabledChanged;
                Model.ResetEnabledChanged += OnResetEnabledChanged;
                // While this is true, RaiseRangeChanged sends nothing.
                // OnColorSelectionMaskInitialized clears it.
                _isInProgress = true;
                RaisePropertyChanged(nameof(IsInProgress));
            }
        }

        /// <summary>
        /// After an undo or redo step, the model is re-prepared and selection is initialised again.
        /// InitColorSelection removes each handler before adding it, so the model events stay
        /// attached once.
        /// </summary>
        private void OnImageHistoryStepChanged() 
        {
            Model.PrepareForEditMask();
            InitColorSelection();
        }

        /// <summary>
        /// During a range drag the model receives preview updates. EndParameterChangingCommand then
        /// sends the final, non-preview value.
        /// </summary>
        private void ParameterChangedCommandExecute()
        {
            RaiseRangeChanged(true);
        }

        private void EndParameterChangingCommandExecute()
        {
            RaiseRangeChanged(false);
        }

        private void OnColorSelectionChanged(SelectedPixel pixel)
        {
            // An invalid pixel sets IsColorSelected to false, which stops range changes from
            // reaching the model.
            IsColorSelected = pixel.IsValid;
            PixelColor = GetSolidColorBrush(pixel.Color);
            RaiseRangeChanged(false);
        }

        /// <summary>
        /// Channels in 0–1 are scaled to 0–255, and the cast to byte truncates. Example: 0.5 gives
        /// 127.5, which becomes 127.
        /// </summary>
        private SolidColorBrush GetSolidColorBrush(PixelRGBFloat pixelRGB)
        {
            return new SolidColorBrush(Color.FromRgb((byte)(pixelRGB.R * 255d),
                (byte)(pixelRGB.G * 255d), (byte)(pixelRGB.B * 255d)));
        }

        /// <summary>
        /// Sends nothing before the mask has initialized or before a valid color is picked.
        /// </summary>
        private void RaiseRangeChanged(bool isPreview)
        {
            if (!_isInProgress && IsColorSelected)
            {
                Model.SetColorSelectionRange(Range, isPreview);
            }
        }

        private void OnColorSelectionMaskInitialized(bool isInitialized)
        {
            if (isInitialized)
            {
                if (_composerStorage.CurrentImageComposer != null)
                {
                    // The handler is used once per initialization and detached here.
                    // InitColorSelection attaches it again next time.
                    _composerStorage.CurrentImageComposer.ColorSelctionMaskInitialized -= OnColorSelectionMaskInitialized;
                }
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Color);
                IsColorSelected = false;
                Range = DefaultRange;
                _isInProgress = false;
                RaisePropertyChanged(nameof(IsInProgress));
            }
        }

        /// <summary>
        /// Clears the model's selection and restores the tab's own picked-color state and range to
        /// their defaults.
        /// </summary>
        private void ResetCommandExecute()
        {
            Model.ResetColorSelection();
            IsColorSelected = false;
            Range = DefaultRange;
        }
        /// <summary>
        /// Returns to the ColorSelection module and starts initialization again, which puts the tab
        /// back in progress.
        /// </summary>
        protected override void ResetTabState()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.ColorSelection);
            InitColorSelection();
        }
    }
}
