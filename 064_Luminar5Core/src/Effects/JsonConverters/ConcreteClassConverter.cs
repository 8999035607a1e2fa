/*
 * Converter for values declared as TBase that always builds the single concrete class TClass,
 * parsing the object through the base helper with any sub-converters given.
 */
using System;
using Luminar5.Core.Effects.JsonConverters.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luminar5.Core.Effects.JsonConverters
{
    internal class ConcreteClassConverter<TClass, TBase> : BaseJsonConverter<TBase>
        where TClass : TBase
    {
        public ConcreteClassConverter(params JsonConverter[] derivedClassConverters)
            : base(derivedClassConverters)
        {
        }

        /// <summary>
        /// Matches only TBase itself, exactly as the base does.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return base.CanConvert(objectType);
        }

        protected override TBase DeserializeObject(JObject jObject)
        {
            return DeserializeObject<TClass>(jObject);
        }
    }
}
