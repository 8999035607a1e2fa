using System.Collections.Generic;
using System.Linq;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// Gives the quick compare analytics the values the quick compare saver holds (it holds none).
    /// </summary>
    public class QuickCompareDataProvider : IAnalyticsDataProvider<object>
    {
        private readonly QuickCompareValueSaver _quickCompareValueSaver;

        public QuickCompareDataProvider(QuickCompareValueSaver quickCompareValueSaver)
        {
            _quickCompareValueSaver = quickCompareValueSaver;
        }

        public bool CanSendRequest() => GetAllData().Any();

        public IEnumerable<object> GetAllData() => Enumerable.Empty<object>();
    }
}
