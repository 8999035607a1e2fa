using System.Collections.Generic;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// The values of the tools applied to the image, kept for the apply analytics: for each tool its
    /// name and its values by parameter.
    /// </summary>
    public class FilterValuesSaver
    {
        private readonly List<(string, Dictionary<string, string>)?> _values = new List<(string, Dictionary<string, string>)?>();

        public IReadOnlyList<(string, Dictionary<string, string>)?> Values => _values;
    }
}
