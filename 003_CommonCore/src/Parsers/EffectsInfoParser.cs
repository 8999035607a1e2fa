namespace Common.Core.Parsers
{
    /// <summary>
    /// Reads the description of the engine's effects.
    /// </summary>
    public class EffectsInfoParser : IEffectsInfoParser
    {
    }
}
