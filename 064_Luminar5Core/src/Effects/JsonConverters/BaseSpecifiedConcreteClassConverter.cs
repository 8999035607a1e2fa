/*
 * Contract resolver that gives concrete LayoutItem types no converter, so a converter inherited
 * through LayoutItem's attributes is not reapplied to subclasses; those use default contract
 * serialization, and other types resolve normally.
 */
using System;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Luminar5.Core.Effects.JsonConverters
{
    public class BaseSpecifiedConcreteClassConverter : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (typeof(LayoutItem).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                return null;
            return base.ResolveContractConverter(objectType);
        }
    }
}
