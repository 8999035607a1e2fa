/*
 * Subscription side of template events. It covers selection, renaming and favorite changes for
 * templates and collections, deletions, purchased and membership collections finishing loading,
 * and a preset being added.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories
{
    public interface ITemplateNotifier
    {
        event Action<INewTemplateModel> SelectionChanged;

        event Action<INewTemplateModel> NameChanged;

        event Action<INewTemplateModel> IsFavoriteChanged;

        event Action<INewTemplateModel> FavoriteTempalatesItemChanged;

        event Action<INewTemplateCollectionModel> IsFavoriteCollectionChanged;

        event Action<INewTemplateCollectionModel> TemplateCollectionsItemChanged;

        event Action<INewTemplateModel> TemplateDeleted;

        event Action<INewTemplateCollectionModel> TemplateCollectionDeleted;

        /// <summary>
        /// The loaded events hand over the whole set of collections at once as a read-only
        /// collection, not one event per collection.
        /// </summary>
        event Action<IReadOnlyCollection<INewTemplateCollectionModel>> PurchasedCategoryLoaded;

        event Action<IReadOnlyCollection<INewTemplateCollectionModel>> XMembershipCategoryLoaded;

        event Action PresetAdded;
    }
}
