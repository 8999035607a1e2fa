/*
 * Answers parameter and optional-data queries for effects, either from a given MiplEffect or from
 * an effect name. The name-based overloads build a temporary effect through makeEffectWithID with
 * id 0 and pass it to the effect-based overloads. A null or empty name therefore becomes a null
 * effect, which gives null parameters and null data. The data-type query then classifies whatever
 * value came back.
 */
using MiplWrapper;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MiplWrapper
{
    public partial class MiplEffectFactory
    {
        public List<IMiplParameter> GetEffectParameters(MiplEffect effect)
        {
          if (effect == null)
          {
            return null;
          }
          List<IMiplParameter> parameters = effect.GetParameters();
          // Keeps this factory reachable until GetParameters has returned.
          System.GC.KeepAlive(this);
          return parameters;
        }

        public List<IMiplParameter> GetEffectParameters(string nameEffect)
        {
          // Id 0 is enough because the effect is built only to read its parameters and is then
          // dropped.
          MiplEffect effectWithID = this.makeEffectWithID(nameEffect, 0);
          if (effectWithID != null)
          {
            List<IMiplParameter> parameters = effectWithID.GetParameters();
            System.GC.KeepAlive(this);
            return parameters;
          }
          return null;
        }

        /// <summary>
        /// The engine stand-in has no effect catalogue: any named effect is made, with no
        /// parameters until values are set on it; an empty name makes none.
        /// </summary>
        private MiplEffect makeEffectWithID(string nameEffect, uint id)
        {
          return string.IsNullOrEmpty(nameEffect) ? null : new MiplEffect(nameEffect, id);
        }

        public object GetOptionalData(MiplEffect effect, string nameParameter)
        {
          // A null effect gives null without any call into it.
          return effect?.GetOptionalData(nameParameter);
        }

        public OptionalDataEnum GetOptionalDataType(MiplEffect effect, string nameParameter)
        {
          // With a null effect or an empty name, the value classified here is null.
          return Module1.GetOptionalDataKind(GetOptionalData(effect, nameParameter));
        }

        public object GetOptionalData(string nameEffect, string nameParameter)
        {
          MiplEffect effectWithID = this.makeEffectWithID(nameEffect, 0);
          return this.GetOptionalData(effectWithID, nameParameter);
        }

        public OptionalDataEnum GetOptionalDataType(string nameEffect, string nameParameter)
        {
          MiplEffect effectWithID = this.makeEffectWithID(nameEffect, 0);
          return this.GetOptionalDataType(effectWithID, nameParameter);
        }
    }
}
