/*
 * Reads the effects layout JSON from a provider and parses it into an EffectsLayoutInfo with
 * Newtonsoft's default settings, so the converters attached to the model types do the type
 * selection.
 */
using Luminar5.Core.Effects.EffectsLayout.DataModels;
using Newtonsoft.Json;

namespace Luminar5.Core.Effects.EffectsLayout
{
    internal class EffectsLayoutDeserializer : IEffectsLayoutDeserializer
    {
        private readonly IEffectsLayoutProvider _effectsLayoutProvider;

        public EffectsLayoutDeserializer(IEffectsLayoutProvider effectsLayoutProvider)
        {
            _effectsLayoutProvider = effectsLayoutProvider;
        }

        public EffectsLayoutInfo GetEffectsLayout()
        {
            // Each call fetches and parses the JSON again. L5FiltersFactory caches the result so
            // that this happens only once per factory.
            return JsonConvert.DeserializeObject<EffectsLayoutInfo>(_effectsLayoutProvider.GetEffectsLayoutJson());
        }
    }
}
