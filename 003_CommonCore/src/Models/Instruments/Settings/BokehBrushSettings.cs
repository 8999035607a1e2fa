namespace Common.Core.Models.Instruments.Settings
{
    /// <summary>
    /// The brush settings of the tools that paint where their effect applies (the bokeh's focus,
    /// the water colour, the magic light), kept apart from the mask brush's.
    /// </summary>
    public class BokehBrushSettings : InstrumentBrushSettings
    {
    }
}
