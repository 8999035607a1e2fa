/*
 * Orders tag weights: tag pairs and matched templates compare ascending by weight, while bare
 * floats compare descending, so a SortedDictionary keyed by tag sum lists the largest sum first.
 */
using System.Collections.Generic;
using Luminar5.Core.Templates.SuggestedItems.DataModels;

namespace Luminar5.Core.Templates.SuggestedItems.Comparators
{
    internal class TagComparer : IComparer<KeyValuePair<string, float>>, IComparer<MatchedTemplate>, IComparer<float>
    {
        public int Compare(KeyValuePair<string, float> x, KeyValuePair<string, float> y)
        {
            return x.Value.CompareTo(y.Value);
        }

        public int Compare(MatchedTemplate x, MatchedTemplate y)
        {
            return x.MaxWeightTag.Value.CompareTo(y.MaxWeightTag.Value);
        }

        public int Compare(float x, float y)
        {
            // Negating flips the order, so Compare(0.9f, 0.4f) returns -1.
            return x.CompareTo(y) * -1;
        }
    }
}
