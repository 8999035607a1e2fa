/*
 * Immutable pair of an effect id and a name, both fixed by the primary constructor.
 */
namespace Common.ImageProcessing.Base.Edits;

public class PrettyName(string effectId, string name)
{
    public string EffectID { get; } = effectId;

    public string Name { get; } = name;
}
