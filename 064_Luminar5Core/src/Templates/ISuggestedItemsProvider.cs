/*
 * Supplies suggested and default template collections, and TryGetSuggestedItems reports success.
 * The properties are fixed to collection models, while the event carries items of type T.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates;

public interface ISuggestedItemsProvider<T> where T : ISuggestedItem
{
    IReadOnlyCollection<INewTemplateCollectionModel> SuggestedItems { get; }

    event Action<IReadOnlyCollection<T>> SuggestedItemsChanged;

    IReadOnlyCollection<INewTemplateCollectionModel> GetDefaultItems();

    bool TryGetSuggestedItems();
}
