using System.Collections.Generic;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// Gives an analytics aggregator the values it sends.
    /// </summary>
    public interface IAnalyticsDataProvider<out T>
    {
        bool CanSendRequest();

        IEnumerable<T> GetAllData();
    }
}
