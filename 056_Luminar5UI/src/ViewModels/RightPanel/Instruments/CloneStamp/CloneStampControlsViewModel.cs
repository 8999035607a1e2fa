/*
 * Holds the clone-stamp brush state in a single InstrumentBrushPresetViewModel and pushes it to
 * L5CloneStampModel. This state is size, softness and opacity, plus draw or erase mode. A
 * PropertyChanged handler on the selected option routes changes to UpdateBrushSettings. That
 * method sends the settings to the model and raises the three value events that slider owners use
 * to stay in sync. Init binds the shared mediator's size, softness and Done commands to this
 * instance. Leaving the view snapshots the values into _savedPreset, and entering it hands that
 * snapshot to the model.
 */
using System;
using Common.Brush.Models;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Base;
using Common.Cursors.DynamicCursors;
using Common.Erase.Models;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Modes;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar5.UI.Models.Modes.CloneStamp;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments.CloneStamp
{
    public class CloneStampControlsViewModel: ObservableItem
    {
        /// <summary>
        /// Step handed to BrushSizeHelper for the size shortcuts; the helper applies its own
        /// bounds.
        /// </summary>
        private const int DefaultSizeStep = 12;
        /// <summary>
        /// Softness change per shortcut press, clamped to 0 and MaxSoftness in the two softness
        /// methods.
        /// </summary>
        private const int DefaultSoftnessStep = 10;

        private readonly L5CloneStampModel _model;
        /// <summary>
        /// Starts in draw mode through the field, so the constructor sends no mode to the model.
        /// </summary>
        private bool _isDrawMode = true;
        private InstrumentBrushPresetViewModel _selectedOption;
        /// <summary>
        /// Snapshot taken in Init and on each OnNavigateFrom; LoadPreset reads it.
        /// </summary>
        private BrushPresetModel _savedPreset;
        private string _selectedLayoutName;
        private NavigationToViewEnum _currentMaskMode;
        private BrushSizeHelper _helper;
        private DelegateCommand _doneCommand;
        
        public event Action<int> BrushSizeChanged;
        public event Action<int> SoftnessChanged;
        public event Action<int> OpacityChanged;
        public DynamicRoundCursor RoundCursor { get; } = new DynamicRoundCursor();
       
        public CloneStampControlsViewModel(L5CloneStampModel model)
        {
            _model = model.OrThrowIfNull(nameof(model));
            Init();
        }

        public InstrumentBrushPresetViewModel SelectedOption
        {
            get => _selectedOption;
            private set
            {
                // Reference comparison, so assigning the same instance again does not resend
                // settings.
                if (_selectedOption != value)
                {
                    _selectedOption = value;
                    RaisePropertyChanged();
                    UpdateBrushSettings();
                }
            }
        }
       
        public NavigationToViewEnum CurrentMaskMode
        {
            get => _currentMaskMode;
            set => SetProperty(ref _currentMaskMode, value);
        }

        public string SelectedLayoutName
        {
            get => _selectedLayoutName;
            set => SetProperty(ref _selectedLayoutName, value);
        }

        /// <summary>
        /// No equality check: every assignment calls the model, moves the cursor hotspot and raises
        /// the change, even with an unchanged value.
        /// </summary>
        public bool IsDrawMode
        {
            get => _isDrawMode;
            set
            {
                _isDrawMode = value;
                _model.SetBrushMode(_isDrawMode ? BrushModesEnum.DrawMode : BrushModesEnum.EraseMode);
                RoundCursor.SetHotspot(_isDrawMode ? HotspotType.CenterBottom : HotspotType.CenterTop );
                
                RaisePropertyChanged();
            }
        }
        
        public DelegateCommand DoneCommand => _doneCommand ??= new DelegateCommand(DoneCommandExecute);
       
        public void ChangeSize(double value)
        {
            // The slider's double is truncated toward zero (12.9 becomes 12). Any PropertyChanged
            // the option raises reaches UpdateBrushSettings through the handler added in
            // SelectBrushPreset.
            SelectedOption.Size = (int)value;
        }
        public void ChangeOpacity(double value)
        {
            SelectedOption.Opacity = (int)value;
        }
        public void ChangeSoftness(double value)
        {
            SelectedOption.Softness = (int)value;
        }
      
        /// <summary>
        /// Always sends the whole option model and raises all three events, so every slider
        /// re-syncs even if only one value changed.
        /// </summary>
        public void UpdateBrushSettings()
        {
            _model.SetBrushSettings(SelectedOption.Model);

            BrushSizeChanged?.Invoke(SelectedOption.Size);
            SoftnessChanged?.Invoke(SelectedOption.Softness);
            OpacityChanged?.Invoke(SelectedOption.Opacity);
        }

        public void SetDefaults()
        {
            SelectedOption.Opacity = InstrumentBrushPresetViewModel.DefaultOpacity;
            SelectedOption.Size = InstrumentBrushPresetViewModel.DefaultSize;
            SelectedOption.Softness = InstrumentBrushPresetViewModel.DefaultSoftness;

            // Raised explicitly so the sliders show the defaults.
            BrushSizeChanged?.Invoke(SelectedOption.Size);
            SoftnessChanged?.Invoke(SelectedOption.Softness);
            OpacityChanged?.Invoke(SelectedOption.Opacity);
        }

        public void Reset()
        {
            _model.Reset();
        }
        
        private void Init()
        {
            // The helper supplies the size bounds and stepping that the size commands and
            // can-execute checks rely on.
            _helper = new BrushSizeHelper();

            // SelectBrushPreset stores a clone, so this template instance is not the one that gets
            // edited. Its values become the first SelectedOption.
            SelectBrushPreset(new InstrumentBrushPresetViewModel(RoundCursor)
            {
                Image = null,
                Opacity = InstrumentBrushPresetViewModel.DefaultOpacity,
                Size = InstrumentBrushPresetViewModel.DefaultSize,
                Softness = InstrumentBrushPresetViewModel.DefaultSoftness
            });
            // Snapshots the defaults so LoadPreset has values even before the first
            // OnNavigateFrom.
            SavePreset();

            // The mediator container is a process-wide singleton. These assignments replace any
            // earlier handlers, so the most recently constructed instance receives the commands.
            var commonMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            commonMediator.ModesCommands.IncreaseBrushSizeCnS.ActionExecute = IncreaseBrushSize;
            commonMediator.ModesCommands.DecreaseBrushSizeCnS.ActionExecute = DecreaseBrushSize;
            // Size commands report they cannot run once the size reaches the helper's minimum or
            // maximum.
            commonMediator.ModesCommands.IncreaseBrushSizeCnS.FunctionCanExecute = CanIncreaseBrushSize;
            commonMediator.ModesCommands.DecreaseBrushSizeCnS.FunctionCanExecute = CanDecreaseBrushSize;
            // No can-execute is set for softness; the methods clamp instead.
            commonMediator.ModesCommands.IncreaseBrushSoftnessCnS.ActionExecute = IncreaseBrushSoftness;
            commonMediator.ModesCommands.DecreaseBrushSoftnessCnS.ActionExecute = DecreaseBrushSoftness;
            commonMediator.ModesCommands.CloneStampDone.ActionExecute = DoneCommandExecute;
        }

        private void DecreaseBrushSize()
        {
            SelectedOption.Size = _helper.DecreaseBrushSize(SelectedOption.Size, DefaultSizeStep);
            BrushSizeChanged?.Invoke(SelectedOption.Size);
        }
        
        private void IncreaseBrushSize()
        {
            SelectedOption.Size = _helper.IncreaseBrushSize(SelectedOption.Size, DefaultSizeStep);
            BrushSizeChanged?.Invoke(SelectedOption.Size);
        }

        private bool CanDecreaseBrushSize()
        {
            return SelectedOption.Size > _helper.MinBrushSize;
        }

        private bool CanIncreaseBrushSize()
        {
            return SelectedOption.Size < _helper.MaxBrushSize;
        }
        
        private void DecreaseBrushSoftness()
        {
            // Clamps at zero: softness 7 becomes 0 rather than -3, while 25 becomes 15.
            if (SelectedOption.Softness <= DefaultSoftnessStep)
                SelectedOption.Softness = 0;
            else
                SelectedOption.Softness -= DefaultSoftnessStep;

            SoftnessChanged?.Invoke(SelectedOption.Softness);
        }

        private void IncreaseBrushSoftness()
        {
            // Within one step of MaxSoftness the value snaps to the maximum instead of passing it;
            // otherwise it rises by 10.
            if (SelectedOption.Softness >= InstrumentBrushPresetViewModel.MaxSoftness - DefaultSoftnessStep)
                SelectedOption.Softness = InstrumentBrushPresetViewModel.MaxSoftness;
            else
                SelectedOption.Softness += DefaultSoftnessStep;

            SoftnessChanged?.Invoke(SelectedOption.Softness);
        }
        
        internal void OnNavigateTo()
        {
            // Sets the mask mode first, then re-applies the saved brush snapshot to the model.
            CurrentMaskMode = NavigationToViewEnum.CloneMask;
            LoadPreset();
        }

        internal void OnNavigateFrom()
        {
            SavePreset();
        }

        /// <summary>
        /// Applies an arbitrary delta through the helper, which decides the resulting size.
        /// </summary>
        internal void ChangeBrushSize(int delta)
        {
            SelectedOption.Size = _helper.ChangeBrushSize(SelectedOption.Size, delta);
            BrushSizeChanged?.Invoke(SelectedOption.Size);
        }
        
        private void SavePreset()
        {
            // A new model with only the three numeric values; draw or erase mode is not part of
            // the snapshot.
            _savedPreset = new BrushPresetModel
            {
                Opacity = SelectedOption.Opacity,
                Size = SelectedOption.Size,
                Softness = SelectedOption.Softness
            };
        }
        
        private void SelectBrushPreset(InstrumentBrushPresetViewModel newSelection)
        {
            // The handler is attached to the clone, and it ignores sender and arguments, so any
            // property change resends all settings.
            SelectedOption = newSelection.Clone() as InstrumentBrushPresetViewModel;

            SelectedOption.PropertyChanged += (s, a) =>
            {
                UpdateBrushSettings();
            };
        }

        private void LoadPreset()
        {
            // The model gets the snapshot, but the events report SelectedOption's current values.
            _model.SetBrushSettings(_savedPreset);
            BrushSizeChanged?.Invoke(SelectedOption.Size);
            SoftnessChanged?.Invoke(SelectedOption.Softness);
            OpacityChanged?.Invoke(SelectedOption.Opacity);
        }
        
        private void DoneCommandExecute()
        {
            // The navigation task is not awaited, so this returns without waiting for navigation
            // to finish.
            NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Edit);
        }
    }
}
