using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Filters
{
    /// <summary>
    /// Makes a new filter, with its effects and sub-filters, from the filters' descriptions.
    /// </summary>
    public interface IFiltersDTOFactory
    {
        IFilterDTO CreateFilter(FilterType filterType);

        string GetFilterNameOriginal(FilterType filterType);
    }
}
