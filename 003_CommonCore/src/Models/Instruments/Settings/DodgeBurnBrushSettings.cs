namespace Common.Core.Models.Instruments.Settings
{
    /// <summary>
    /// The brush settings of the dodge and burn tool, kept apart from the mask brush's.
    /// </summary>
    public class DodgeBurnBrushSettings : InstrumentBrushSettings
    {
    }
}
