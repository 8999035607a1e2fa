/*
 * A slider model whose only change is its display format, two decimals, so 1.5 shows as "1.50";
 * EffectsFactory uses it for the exposure effect.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Luminar.Filters.Models.Effects;

namespace Luminar4.Filters.Models.Effects
{
    public class ToneEffectModel : SliderModel
    {
        private const string DefaultValueFormat = "{0:0.00}";

        #region Properties

        public override string ValueFormatString => DefaultValueFormat;

        #endregion

        #region Ctor
        public ToneEffectModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager) 
            : base(filter, effect, brushHistoryManager)
        {
        }

        #endregion
    }
}
