/*
 * Combo box effect model with no members of its own; the constructor only forwards its arguments
 * to ComboBoxModel.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;

namespace Luminar.Filters.Models.Effects;

public class TitledComboBoxModel : ComboBoxModel
{
    public TitledComboBoxModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager) 
        : base(filter, effect, brushHistoryManager)
    {
    }
}
