namespace Common.Core.Models.Instruments.Settings
{
    /// <summary>
    /// The neon glow tool's brush: it paints either the mask of the object refined (0) or the mask
    /// of the freeform neon, and starts on the freeform one.
    /// </summary>
    public class NewNeonGlowBrushSettings : InstrumentBrushSettings
    {
        public NewNeonGlowBrushSettings()
        {
            EffectMaskID = FreeNeonMaskEffectID;
        }

        public int FreeNeonMaskEffectID => 1;

        /// <summary>
        /// The id of the mask the brush paints.
        /// </summary>
        public int EffectMaskID { get; private set; }

        public void SetEffectMaskID(int effectMaskId)
        {
            EffectMaskID = effectMaskId;
        }
    }
}
