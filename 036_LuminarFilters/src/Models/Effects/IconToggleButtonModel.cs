/*
 * Abstract EffectModel base for icon toggle buttons; each subclass must provide the icon data and
 * its width and height.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

public abstract class IconToggleButtonModel : EffectModel
{
    public abstract string IconData { get; }
    
    public abstract double IconWidth { get; }
    
    public abstract double IconHeight { get; }
    
    public IconToggleButtonModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager) 
        : base(filter, effect, brushHistoryManager)
    {
    }
}
