/*
 * Only fixes OptionalDataModel's value type to a list of floats and passes its three constructor
 * arguments on to the base.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using System.Collections.Generic;

namespace Luminar.Filters.DataModels;

public class CurvesDataModel : OptionalDataModel<List<float>>
{
    public CurvesDataModel(IFilterModel filter, IEffectDTO effect, IBrushHistoryManager brushHistoryManager)
        : base(filter, effect, brushHistoryManager)
    {
    }
}
