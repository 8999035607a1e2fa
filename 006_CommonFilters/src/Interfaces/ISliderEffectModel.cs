using System;
using System.Windows.Media;
using MiplWrapper;

namespace Common.Filters.Interfaces
{
    /// <summary>
    /// One effect setting shown as a slider: its range, default, value and how a change is made.
    /// </summary>
    public interface ISliderEffectModel
    {
        string Name { get; }
        string ParamName { get; }
        double MinValue { get; }
        double MaxValue { get; }
        double DefaultValue { get; }
        double Value { get; }
        double ValueUI { get; }
        double ValueModel { get; }
        bool IsValueChanged { get; }
        Brush SliderBackground { get; }
        string ValueFormatString { get; }

        event Action ValueChanged;
        event Action ValueUIChanged;
        event Action ValueModelChanged;

        /// <summary>
        /// Shows the value while the slider moves; nothing is stored.
        /// </summary>
        void PreviewUpdateValue(double nextValue, OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.Empty);
        void UpdateValue(double value, bool saveToHistory = true, bool clearCache = false);
        void SetDefaultValue();
        void SetValueUI(double value);
        void SetValueModel(double value);
    }
}
