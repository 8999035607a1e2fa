using Common.Core.DataModels.Layers;
using Common.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.BaseEffects
{
    /// <summary>
    /// A filter's slider (an EffectSlider in the view): shows the effect's range and value and
    /// hands the slider's moves and releases to the effect model. With a layer given, it shows only
    /// for that layer.
    /// </summary>
    public class SliderViewModel : BaseFilterItem
    {
        private readonly LayerInfo? _layerInfo;
        private bool _isShowed = true;

        private DelegateCommand<double?> _previewValueChangedCommand;
        private DelegateCommand<double?> _changeValueCommand;
        private DelegateCommand<double?> _setValueUICommand;
        private DelegateCommand<double?> _setValueModelCommand;
        private DelegateCommand _setDefaultValueCommand;

        public ISliderEffectModel Effect { get; }

        public string Caption => Effect.Name;

        public double MinValue => Effect.MinValue;

        public double MaxValue => Effect.MaxValue;

        public double Default => Effect.DefaultValue;

        public double Value => Effect.Value;

        public double ValueUI => Effect.ValueUI;

        public double ValueModel => Effect.ValueModel;

        public bool IsValueChanged => Effect.IsValueChanged;

        public virtual string ValueFormatString => Effect.ValueFormatString;

        public virtual bool IsSelectionRangeEnabled => true;

        public bool IsShowed
        {
            get => _isShowed;
            set => SetProperty(ref _isShowed, value);
        }

        /// <summary>
        /// The slider is moving: the value is shown but not stored.
        /// </summary>
        public DelegateCommand<double?> PreviewValueChangedCommand => _previewValueChangedCommand ??=
            new DelegateCommand<double?>(value => { if (value.HasValue) Effect.PreviewUpdateValue(value.Value); });

        /// <summary>
        /// The slider is released or a value typed: the value is stored, with a history step.
        /// </summary>
        public DelegateCommand<double?> ChangeValueCommand => _changeValueCommand ??=
            new DelegateCommand<double?>(value => { if (value.HasValue) Effect.UpdateValue(value.Value); });

        public DelegateCommand<double?> SetValueUICommand => _setValueUICommand ??=
            new DelegateCommand<double?>(value => { if (value.HasValue) Effect.SetValueUI(value.Value); });

        public DelegateCommand<double?> SetValueModelCommand => _setValueModelCommand ??=
            new DelegateCommand<double?>(value => { if (value.HasValue) Effect.SetValueModel(value.Value); });

        public DelegateCommand SetDefaultValueCommand => _setDefaultValueCommand ??=
            new DelegateCommand(() => Effect.SetDefaultValue());

        public SliderViewModel(ISliderEffectModel effect, LayerInfo? layerInfo = null)
        {
            Effect = effect;
            _layerInfo = layerInfo;

            effect.ValueChanged += OnValueChanged;
            effect.ValueUIChanged += () => RaisePropertyChanged(nameof(ValueUI));
            effect.ValueModelChanged += () => RaisePropertyChanged(nameof(ValueModel));
        }

        public override string GetParamName()
        {
            return Effect.ParamName;
        }

        public override bool GetIsVisible(LayerInfo layerInfo)
        {
            return _layerInfo == null || _layerInfo == layerInfo;
        }

        /// <summary>
        /// A slider made for raw layers.
        /// </summary>
        public override bool IsRaw => _layerInfo == DefaultLayerInfo.RawLayerInfo;

        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }

        private void OnValueChanged()
        {
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(IsValueChanged));
        }
    }
}
