/*
 * Subclasses assign each mediator, and the parametric ones fix their argument type. The preset and
 * group commands take an int, creation takes a name with an isCurrentGroup flag, and next and
 * previous take none.
 */
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The preset command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class PresetsCommandManager
    {
        public abstract ParametricCommandMediator<int> SetPreset { get; protected set; }
        public abstract ParametricCommandMediator<int> SelectGroup { get; protected set; }
        public abstract CommandMediator SelectNext { get; protected set; }
        public abstract CommandMediator SelectPrevious { get; protected set; }
        public abstract ParametricCommandMediator<(string name, bool isCurrentGroup)> CreatePreset { get; protected set; }
    }
}
