/*
 * Matches template collections to classification weights by tag and groups the matches by the
 * summed weight of their matched tags. It also keeps the total of all classification weights,
 * which the finder uses to seed its random draw.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.SuggestedItems.Comparators;
using Luminar5.Core.Templates.SuggestedItems.DataModels;
using Luminar5.Core.Templates.SuggestedItems.Extensions;

namespace Luminar5.Core.Templates.SuggestedItems
{
    internal class TagsMatcher
    {
        private const int MinimumClassificationsSum = 0;

        private readonly IReadOnlyDictionary<string, float> _classifications;
        private readonly float _classificationsSum;
        private readonly TagComparer _comparer = new TagComparer();

        public TagsMatcher(IReadOnlyDictionary<string, float> classifications)
        {
            _classifications = classifications;
            classifications.VerifyNotNull();
            _classificationsSum = classifications!.Sum(x => x.Value);
        }

        public IDictionary<float, List<MatchedTemplate>> GetMatchedData(IEnumerable<INewTemplateCategoryModel>? categories)
        {
            // The float comparer orders keys descending, so the finder walks the largest tag sums
            // first. Collections with equal sums share one list.
            var matchedData = new SortedDictionary<float, List<MatchedTemplate>>(_comparer);
            foreach (var category in categories.OrEmptyIfNull())
            {
                foreach (var collection in category.Children)
                {
                    // Collection tags and category tags are merged; a tag in both is counted
                    // once.
                    var foundTags = collection.Tags.OrEmptyIfNull()
                        .Concat(category.Tags.OrEmptyIfNull())
                        .Distinct()
                        .Where(x => _classifications.ContainsKey(x))
                        .ToDictionary(tag => tag, tag => _classifications[tag]);

                    // Skips the collection when TryGetMax finds no top tag among its matched
                    // weights.
                    if (!foundTags.TryGetMax(_comparer, out var maxTag))
                    {
                        continue;
                    }

                    var tagsSum = foundTags.Sum(x => x.Value);
                    // Also skips matches whose weights add up to zero or less, such as a single
                    // matched tag weighted 0.
                    if (tagsSum <= MinimumClassificationsSum)
                    {
                        continue;
                    }

                    var matchedTemplate = new MatchedTemplate(collection, foundTags.Keys, tagsSum, maxTag);
                    // Example: with weights sky 0.6 and sea 0.3, a collection tagged sky in a
                    // category tagged sea and sky gets a sum of 0.9 and joins the list under key
                    // 0.9.
                    matchedData.AddOrUpdate(tagsSum, matchedTemplate);
                }
            }

            return matchedData;
        }

        /// <summary>
        /// This is the sum over all classifications, whether they matched a collection or not.
        /// </summary>
        public float GetClassificationValue()
        {
            return _classificationsSum;
        }
    }
}
