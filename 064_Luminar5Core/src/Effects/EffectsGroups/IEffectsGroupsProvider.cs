/*
 * Supplies the effects groups definition as one raw JSON string.
 */
namespace Luminar5.Core.Effects.EffectsGroups;

public interface IEffectsGroupsProvider
{
    string GetEffectsGroupsJson();
}
