/*
 * Picks suggested items of type T from categories, given a map of string keys to float scores;
 * because T is covariant, a finder of derived items can stand in for a finder of base items.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.SuggestedItems
{
    public interface ISuggestedItemsFinder<out T> where T : ISuggestedItem
    {
        IReadOnlyCollection<INewTemplateCollectionModel> DefaultItems { get; }

        IReadOnlyCollection<T> GetSuggestedItems(IEnumerable<INewTemplateCategoryModel> categories,
            IReadOnlyDictionary<string, float> classifications);

        T GetMarketplaceSuggestedItem(INewTemplateCategoryModel categories, IReadOnlyDictionary<string, float> classifications);
    }
}
