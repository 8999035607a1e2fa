using Common.Core.Interfaces.Filters;

namespace Common.Filters.Interfaces
{
    /// <summary>
    /// Makes the control model (slider, button, combo box ...) that matches an effect's type.
    /// </summary>
    public interface IEffectsFactory
    {
        IEffectModel CreateEffect(IEffectDTO effect, IFilterModel parent);
    }
}
