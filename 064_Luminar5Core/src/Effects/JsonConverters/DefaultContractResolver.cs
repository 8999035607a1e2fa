/*
 * Contract resolver that decides which converter Newtonsoft uses for each type during the nested
 * parses in BaseJsonConverter.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Luminar5.Core.Effects.JsonConverters
{
    /// <summary>
    /// Resolver created to mitigate <see cref="JsonSerializationException"/>
    /// Can also be used to provide additional converter for derived classes
    /// </summary>
    internal class DefaultContractResolver<T> : DefaultContractResolver
    {
        private readonly JsonConverter[] _subConverters;

        public DefaultContractResolver(params JsonConverter[] subConverters)
        {
            _subConverters = subConverters;
        }

        /// <summary>
        /// For a concrete subtype of T, only a matching sub-converter is used, or none at all, so a
        /// converter the default lookup would find for that type is skipped. For any other type, a
        /// sub-converter wins and the default lookup is the fallback.
        /// </summary>
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (typeof(T).IsAssignableFrom(objectType) && !objectType.IsAbstract)
            {
                return GetSubConverter(objectType);
            }

            return GetSubConverter(objectType) ?? base.ResolveContractConverter(objectType);
        }

        private JsonConverter GetSubConverter(Type objectType)
        {
            // The first converter whose CanConvert accepts the type wins, so the order of the
            // array matters. A null array yields null.
            return _subConverters?.FirstOrDefault(x => x.CanConvert(objectType));
        }
    }
}
