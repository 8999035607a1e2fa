/*
 * Turns the description JSON text from the provider into a dictionary of DescriptionInfo entries
 * keyed by name, parsing it again on each call.
 */
using Luminar5.Core.Effects.EffectsDescription.DataModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Luminar5.Core.Effects.EffectsDescription
{
    public class ToolDescriptionDeserializer : IToolDescriptionDeserializer
    {
        private IToolDescriptionProvider _provider;

        public ToolDescriptionDeserializer(IToolDescriptionProvider provider)
        {
            _provider = provider;
        }

        public Dictionary<string, DescriptionInfo> GetDescriptionsInfoJson()
        {
            // With TypeNameHandling.Auto, a $type property in the JSON can choose a concrete type
            // where it differs from the declared one.
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
            };
            return JsonConvert.DeserializeObject
                <Dictionary<string, DescriptionInfo>>
                (_provider.GetDescriptionJson(), settings);
        }
    }
}
