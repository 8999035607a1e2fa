/*
 * Turns tool description data into DescriptionInfo entries keyed by string.
 */
using Luminar5.Core.Effects.EffectsDescription.DataModels;

namespace Luminar5.Core.Effects.EffectsDescription;

public interface IToolDescriptionDeserializer
{
	Dictionary<string, DescriptionInfo> GetDescriptionsInfoJson();
}
