/*
 * Produces the parsed effects layout as one EffectsLayoutInfo object.
 */
using Luminar5.Core.Effects.EffectsLayout.DataModels;

namespace Luminar5.Core.Effects.EffectsLayout;

public interface IEffectsLayoutDeserializer
{
    EffectsLayoutInfo GetEffectsLayout();
}
