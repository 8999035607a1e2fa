using System;

namespace Luminar5.UI.DataModels
{
    /// <summary>
    /// A tool's slider: its range, default and name, and where a moved value goes, while it moves
    /// (a preview) and once it is set.
    /// </summary>
    public class InstrumentControlDataModel
    {
        public InstrumentControlDataModel(double minValue, double maxValue, double defaultValue, string name,
            Action<double> previewValueUpdated, Action<double> valueUpdated)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
            Name = name;
            PreviewValueUpdated = previewValueUpdated;
            ValueUpdated = valueUpdated;
        }

        public double MinValue { get; }

        public double MaxValue { get; }

        public double DefaultValue { get; }

        public string Name { get; }

        public Action<double> PreviewValueUpdated { get; }

        public Action<double> ValueUpdated { get; }
    }
}
