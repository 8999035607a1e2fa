/*
 * Raising side of template events. Each Raise method names one change and takes the affected
 * template, the affected collection, or an array of collections.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories
{
    public interface ITemplateReporter
    {
        void RaiseSelectionChanged(INewTemplateModel templateModel);

        void RaiseIsFavoriteChanged(INewTemplateModel templateModel);

        void RaiseNameChanged(INewTemplateModel templateModel);

        void RaiseFavoriteTemplatesItemChanged(INewTemplateModel templateModel);

        void RaiseIsFavoriteCollectionChanged(INewTemplateCollectionModel templateModel);

        void RaiseTemplateCollectionsItemChanged(INewTemplateCollectionModel templateModel);

        void RaiseDeleted(INewTemplateModel templateModel);

        void RaiseCollectionDeleted(INewTemplateCollectionModel collectionModel);

        /// <summary>
        /// An array also implements IReadOnlyCollection, so it can be passed on as is to handlers
        /// that expect a read-only collection.
        /// </summary>
        void RaisePurchasedCategoryLoaded(INewTemplateCollectionModel[] templateCollections);

        void RaiseXMembershipCategoryLoaded(INewTemplateCollectionModel[] templateCollections);

        /// <summary>
        /// Takes no argument; only the fact that a preset was added is reported.
        /// </summary>
        void RaisePresetAdded();
    }
}
