namespace Common.Core.Models.Instruments.Settings
{
    /// <summary>
    /// The brush settings of the layer tool's mask, kept apart from the other tools' brushes.
    /// </summary>
    public class LayerBrushSettings : InstrumentBrushSettings
    {
    }
}
