/*
 * Maps an effect DTO's EffectType to the model that wraps it: Slider to SliderModel, ComboBox to
 * ComboBoxModel and OnOff to OptionalDataModel, each built from the owning FilterModel and the
 * DTO.
 */
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.Filters.Common;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.Models.Effects.Common;
using System;
using EffectTypes = Common.Infrastructure.Enums.Effects;

namespace Luminar.Filters.Models.Factories
{
    internal static class FactoryEffects
    {
        internal static IEffectModel GetEffect(FilterModel parent, IEffectDTO effect)
        {
            switch (effect.EffectType)
            {
                case EffectTypes.Slider:
                    return new SliderModel(parent, effect);
                case EffectTypes.ComboBox:
                    return new ComboBoxModel(parent, effect);
                case EffectTypes.OnOff:
                    return new OptionalDataModel(parent, effect);
            }

            // Any other EffectType falls out of the switch and ends here, so callers get an
            // exception rather than null.
            throw new NotImplementedException("Type effect not implemented.");
        }
    }
}
