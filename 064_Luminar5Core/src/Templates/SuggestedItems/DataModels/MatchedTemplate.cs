/*
 * Immutable record of one template collection that shares tags with the detected classifications:
 * the matched tag names, their weight sum and its top-weighted tag. TagsMatcher builds it, and the
 * finder draws, ranks and logs it.
 */
using System.Collections.Generic;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.SuggestedItems.DataModels
{
    internal readonly struct MatchedTemplate
    {
        public INewTemplateCollectionModel Collection { get; }

        public IEnumerable<string> Tags { get; }

        public float TagsSum { get; }

        public KeyValuePair<string, float> MaxWeightTag { get; }

        public MatchedTemplate(INewTemplateCollectionModel collection, IEnumerable<string> tags, float tagsSum, KeyValuePair<string, float> maxWeightTag)
        {
            Collection = collection;
            Tags = tags;
            TagsSum = tagsSum;
            MaxWeightTag = maxWeightTag;
        }
    }
}
