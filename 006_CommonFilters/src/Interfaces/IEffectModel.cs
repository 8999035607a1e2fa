/*
 * Contract for one adjustable effect parameter: its current value, range, default and original
 * values, separate UI and model copies of the value, a slider brush, and a change event for each
 * copy. Implementations are refreshed from an IEffectDTO and can preview a value, commit it, or
 * reset.
 */
using System;
using System.Windows.Media;
using Common.Core.Interfaces.Filters;
using MiplWrapper;

namespace Common.Filters.Interfaces
{
    public interface IEffectModel
    {
        string Name { get; }
        double Value { get; set; }
        double MinValue { get; }
        double MaxValue { get; }
        double Default { get; }
        double OriginalValue { get; }
        double ValueUI { get; }
        double ValueModel { get; }
        Brush SliderBackground { get; }
        string ParamName { get; }
        string EffectName { get; }
        bool IsValueChanged { get; }

        void SetVisualValue(double value);
        void PreviewUpdateValue(double nextValue, OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.Empty);
        event Action ValueChanged;
        event Action ValueUIChanged;
        event Action ValueModelChanged;
        /// <summary>
        /// saveToHistory defaults to true, so a caller must pass false to commit without saving to
        /// history.
        /// </summary>
        void UpdateValue(bool saveToHistory = true);
        void SetValueUI(double value);
        void SetValueModel(double value);
        void UpdateModel(IEffectDTO effect);
        void Reset();
    }
}
