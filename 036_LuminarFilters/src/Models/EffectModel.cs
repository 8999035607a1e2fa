using System;
using System.Linq;
using System.Windows.Media;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using MiplWrapper;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// One setting of a filter (a slider's, a button's or a box's value). A move of its control is
    /// previewed through the filter; a release stores the value through the filter, which records
    /// one history step for it.
    /// </summary>
    public class EffectModel : IEffectModel
    {
        private const string DefaultValueFormat = "{0:0}";

        /// <summary>
        /// The value last stored: a preview does not change it, so the release is stored against it.
        /// </summary>
        private double _originalValue;

        public event Action ValueChanged;
        public event Action ValueUIChanged;
        public event Action ValueModelChanged;
        public event Action<bool> IsEnabledChanged;
        public event Action<string> ValueChangedByUser;

        public EffectModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        {
            Filter = filter;
            EffectData = effect;
            BrushHistoryManager = brushHistoryManager;
            _originalValue = effect.Value;
        }

        protected IFilterModel Filter { get; }

        protected IBrushHistoryManager BrushHistoryManager { get; }

        public IEffectDTO EffectData { get; private set; }

        public string Name => EffectData.Name;

        public string ParamName => EffectData.ParamName;

        public string EffectName => EffectData.EffectName;

        public double MinValue => EffectData.MinValue;

        public double MaxValue => EffectData.MaxValue;

        public double Default => EffectData.Default;

        public double DefaultValue => EffectData.Default;

        public double OriginalValue => _originalValue;

        public double Value
        {
            get => EffectData.Value;
            set => SetVisualValue(value);
        }

        public double ValueUI => EffectData.ConverterToUI?.Invoke(Value, EffectData) ?? Value;

        public double ValueModel => EffectData.ConverterToMipl?.Invoke(EffectData) ?? Value;

        public bool IsValueChanged => EffectData.IsEffectChanged();

        public virtual string ValueFormatString => DefaultValueFormat;

        /// <summary>
        /// The colours listed for the effect, left to right; none gives no background.
        /// </summary>
        public Brush SliderBackground
        {
            get
            {
                var colors = EffectData.SliderBackgroundList;
                if (colors == null || colors.Count == 0)
                    return null;

                if (colors.Count == 1)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colors[0]));

                var stops = colors.Select((color, i) => new GradientStop((Color)ColorConverter.ConvertFromString(color), (double)i / (colors.Count - 1)));
                return new LinearGradientBrush(new GradientStopCollection(stops), 0d);
            }
        }

        /// <summary>
        /// The title of the panel section the effect's control sits in.
        /// </summary>
        public string TitleOfExpander { get; private set; }

        public string GetParentFilterName() => Filter?.NameOriginal;

        public void SetTitleOfExpander(string titleOfExpander)
        {
            TitleOfExpander = titleOfExpander;
        }

        /// <summary>
        /// Shows the value while the control moves; nothing is stored and no history step made.
        /// </summary>
        public void PreviewUpdateValue(double nextValue, OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.Empty)
        {
            Filter.PreviewEffectParameter(EffectData, nextValue, pixelsType);
        }

        public void UpdateValue(bool saveToHistory = true)
        {
            UpdateValue(Value, saveToHistory);
        }

        /// <summary>
        /// Stores the value through the filter, against the value stored before, with one history
        /// step unless saveToHistory is false.
        /// </summary>
        public virtual void UpdateValue(double value, bool saveToHistory = true, bool clearCache = false)
        {
            var oldValue = _originalValue;
            Filter.SetEffectParameter(EffectData, value, oldValue, saveToHistory, clearCache);
            _originalValue = Value;

            RaiseValueChanged();
            RaiseUserChangedValue();
        }

        public void SetDefaultValue()
        {
            UpdateValue(Default);
        }

        public void SetValueUI(double value)
        {
            var modelValue = EffectData.ConverterFromUIToModel?.Invoke(value, EffectData) ?? value;
            UpdateValue(modelValue);
        }

        public void SetValueModel(double value)
        {
            UpdateValue(value);
        }

        /// <summary>
        /// Shows a value that is already stored (history, a preset), without storing it again.
        /// </summary>
        public void SetVisualValue(double value)
        {
            SetDtoValue(value);
            _originalValue = value;
            RaiseValueChanged();
        }

        public virtual void UpdateModel(IEffectDTO effect, double? customDefault = null)
        {
            EffectData = effect;
            if (customDefault.HasValue && effect is EffectDTO dto)
            {
                dto.Default = customDefault.Value;
            }

            _originalValue = effect.Value;
            RaiseValueChanged();
        }

        void IEffectModel.UpdateModel(IEffectDTO effect)
        {
            UpdateModel(effect);
        }

        /// <summary>
        /// The control shows the default again; the filter resets what the image holds.
        /// </summary>
        public virtual void Reset()
        {
            SetVisualValue(Default);
        }

        /// <summary>
        /// Whether the effect's control can be used; true until the filter says otherwise.
        /// </summary>
        public bool IsEnabled { get; private set; } = true;

        public void RaiseIsEnabledChanged(bool isEnabled)
        {
            IsEnabled = isEnabled;
            IsEnabledChanged?.Invoke(isEnabled);
        }

        protected void RaiseUserChangedValue()
        {
            ValueChangedByUser?.Invoke(ParamName);
        }

        protected void RaiseValueChanged()
        {
            ValueChanged?.Invoke();
            ValueUIChanged?.Invoke();
            ValueModelChanged?.Invoke();
        }

        private void SetDtoValue(double value)
        {
            if (EffectData is EffectDTO dto)
            {
                dto.Value = value;
            }
        }
    }
}
