/*
 * Supplies the effects layout definition as one raw JSON string.
 */
namespace Luminar5.Core.Effects.EffectsLayout;

public interface IEffectsLayoutProvider
{
    string GetEffectsLayoutJson();
}
