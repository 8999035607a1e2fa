using Common.Filters.Interfaces;

namespace Common.Filters.Events
{
    /// <summary>
    /// The filter whose placement on the image (a centre, a horizon, a subject) is concerned.
    /// </summary>
    public class FilterChangedParameters
    {
        public FilterChangedParameters(IFilterModel filterModel)
        {
            FilterModel = filterModel;
        }

        public IFilterModel FilterModel { get; }
    }
}
