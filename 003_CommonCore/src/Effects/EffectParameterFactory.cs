using System.Collections.Generic;
using Common.Core.Interfaces.Filters;
using MiplWrapper;

namespace Common.Core.Effects
{
    /// <summary>
    /// The engine's default parameters of an effect, by the effect's name.
    /// </summary>
    public class EffectParameterFactory : IEffectParameterFactory
    {
        private readonly MiplEffectFactory _effectFactory = new MiplEffectFactory();

        public List<IMiplParameter> GetEffectParameters(string identifierEffect)
        {
            return _effectFactory.GetEffectParameters(identifierEffect);
        }
    }
}
