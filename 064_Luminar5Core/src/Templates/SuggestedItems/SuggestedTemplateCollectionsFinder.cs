/*
 * Picks template collections to suggest from an image's classification weights. TagsMatcher groups
 * the collections whose tags match by their tag-weight sum, largest sum first.
 * GetRandomSuggestedItems then draws from those groups with a Random seeded from the selected
 * model's size and the classification sum, and the three default collections fill any slots left.
 * The defaults are looked up on first use and cached. The marketplace variant runs the same
 * matching over one category and keeps only the first pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Containers;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.SuggestedItems.Comparators;
using Luminar5.Core.Templates.SuggestedItems.DataModels;
using Luminar5.Core.Templates.SuggestedItems.Extensions;
using Luminar5.Core.Templates.SuggestedItems.Loggers;
using Luminar5.Core.Templates.UserTemplates;

namespace Luminar5.Core.Templates.SuggestedItems
{
    public class SuggestedTemplateCollectionsFinder : ISuggestedItemsFinder<INewTemplateCollectionModel>
    {
        private static readonly TagComparer TagComparer = new TagComparer();
        private static readonly IReadOnlyDictionary<string, float> EmptyClassifications = new Dictionary<string, float>();

        public IReadOnlyCollection<INewTemplateCollectionModel>? DefaultItems => _defaultTemplates ?? (_defaultTemplates = GetDefaultTemplates());

        private const string PeopleGuid = "42E6EBBB-C96C-4356-A9BA-B6DE25176B31";
        private const string LandscapeGuid = "84EA1D86-72D9-4E5B-9399-5BEE57CAD76D";
        private const string LifestyleGuid = "DE1D764B-F1F5-4482-80EF-AA37BF085FCB";

        private const int MatchedByFirstTagCount = 2;
        /// <summary>
        /// GetSuggestedItems returns exactly this many entries, because three defaults always
        /// follow the matched picks.
        /// </summary>
        private const int TotalSuggestedItems = 3;
        private const int DefaultSelectedModelSize = 1000;
        private const int DefaultRandomSeed = 33_333;

        private readonly MainContainer _mainContainer;
        private readonly ITemplatesProvider _templatesProvider;

        private IReadOnlyCollection<INewTemplateCollectionModel>? _defaultTemplates;

        public SuggestedTemplateCollectionsFinder(MainContainer mainContainer, ITemplatesProvider templatesProvider)
        {
            _mainContainer = mainContainer;
            _templatesProvider = templatesProvider;
        }

        public IReadOnlyCollection<INewTemplateCollectionModel> GetSuggestedItems(IEnumerable<INewTemplateCategoryModel>? categories, IReadOnlyDictionary<string, float>? classifications)
        {
            // A null classifications map is replaced by an empty one, which matches no collection.
            var tagsMatcher = new TagsMatcher(classifications ?? EmptyClassifications);
            var matchedTemplates = tagsMatcher.GetMatchedData(categories);
            var classificationValue = tagsMatcher.GetClassificationValue();
            // Matched picks come first and the defaults after, and Take ends the lazy draw at
            // three. With a single matched template, the result is that template followed by the
            // first two defaults.
            var suggestedItems = GetRandomSuggestedItems(CreateRandom(classificationValue), matchedTemplates)
                .Concat(DefaultItems!)
                .Take(TotalSuggestedItems)
                .ToArray();

            return suggestedItems;
        }

        public INewTemplateCollectionModel? GetMarketplaceSuggestedItem(INewTemplateCategoryModel category, IReadOnlyDictionary<string, float> classifications)
        {
            var tagsMatcher = new TagsMatcher(classifications ?? EmptyClassifications);
            var matchedTemplates = tagsMatcher.GetMatchedData(category.ToSingleItemArray());
            var classificationValue = tagsMatcher.GetClassificationValue();
            // FirstOrDefault gives null when the draw yields nothing.
            var suggestedMarketplaceItem = GetRandomSuggestedItems(CreateRandom(classificationValue), matchedTemplates)
                .FirstOrDefault();

            return suggestedMarketplaceItem;
        }

        private IReadOnlyCollection<INewTemplateCollectionModel> GetDefaultTemplates()
        {
            // The defaults fill the remaining slots in this order: people, landscape, lifestyle.
            var suggestedCollections = new List<INewTemplateCollectionModel>
            {
                _templatesProvider.GetCollectionByGuid(PeopleGuid),
                _templatesProvider.GetCollectionByGuid(LandscapeGuid),
                _templatesProvider.GetCollectionByGuid(LifestyleGuid)
            };

            return suggestedCollections;
        }

        /// <summary>
        /// Yields up to two random templates and then one more. The random picks walk the groups
        /// from the largest tag sum down, taking up to two from each group. The extra pick is
        /// chosen by TryGetMax with TagComparer among the templates still in the lists. Drawing
        /// removes templates from the caller's lists, so the extra pick is taken from what the
        /// draws left.
        /// </summary>
        private static IEnumerable<INewTemplateCollectionModel> GetRandomSuggestedItems(Random random, IDictionary<float, List<MatchedTemplate>> matchedTemplates)
        {
            var count = 0;
            Log.Info(() => $"Total matched templates count = {matchedTemplates.Sum(x => x.Value.Count)}");
            foreach (var categorizedTemplate in matchedTemplates)
            {
                // Stops before opening a further group once two picks are made, since drawing from
                // it would remove items from its list.
                if (count >= 2)
                {
                    break;
                }

                var values = categorizedTemplate.Value.GetRandomItems(random, MatchedByFirstTagCount);
                foreach (var value in values)
                {
                    if (count >= 2)
                    {
                        break;
                    }

                    LogModel(value, count);
                    yield return value.Collection;
                    count++;
                }
            }

            // Runs only after the loop, so it sees the lists with the drawn templates already
            // removed.
            if (matchedTemplates.OrEmptyIfNull().Where(x => x.Value.HasItems()).SelectMany(x => x.Value).TryGetMax(TagComparer, out var maxMatchedTemplate))
            {
                LogModel(maxMatchedTemplate, count);
                yield return maxMatchedTemplate.Collection;
            }
        }

        private Random CreateRandom(float classificationValue)
        {
            // The same model size and classification sum always give the same seed, and so the
            // same picks. With no selected model and a classification sum of 2, the seed is 1000 /
            // 2 + 33333 = 33833.
            return new Random((int)((_mainContainer.SelectedModel?.Size ?? DefaultSelectedModelSize) / classificationValue + DefaultRandomSeed));
        }

        private static void LogModel(MatchedTemplate matchedTemplate, int index)
        {
            Log.Info(() => $"{index} Matched - {matchedTemplate.Collection.Name}; " +
                           $"Max tag : {matchedTemplate.MaxWeightTag.Key} - {matchedTemplate.MaxWeightTag.Value}; " +
                           $"Tags sum : {matchedTemplate.TagsSum}; " +
                           $"Matched Tags : [{string.Join(", ", matchedTemplate.Tags)}]; ");
        }
    }
}
