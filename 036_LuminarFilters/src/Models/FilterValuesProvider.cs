using System.Collections.Generic;
using System.Linq;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// Gives the apply analytics the tools' values the saver holds.
    /// </summary>
    public class FilterValuesProvider : IAnalyticsDataProvider<(string, Dictionary<string, string>)?>
    {
        private readonly FilterValuesSaver _filterValuesSaver;

        public FilterValuesProvider(FilterValuesSaver filterValuesSaver)
        {
            _filterValuesSaver = filterValuesSaver;
        }

        /// <summary>
        /// A request is sent only when there are values to send.
        /// </summary>
        public bool CanSendRequest()
        {
            return GetAllData().Any();
        }

        public IEnumerable<(string, Dictionary<string, string>)?> GetAllData()
        {
            return _filterValuesSaver?.Values ?? Enumerable.Empty<(string, Dictionary<string, string>)?>();
        }
    }
}
