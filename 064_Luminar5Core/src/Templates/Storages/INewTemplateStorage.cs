/*
 * Declares a store of the template hierarchy: categories hold collections, and collections hold
 * templates. The factory methods build each level from its children, a config and an order value,
 * and the lookups return items by guid or all at once. Categories are built asynchronously, while
 * collections and templates are built synchronously. Three named categories can be fetched
 * directly.
 */
using System.IO.Abstractions;

using Common.Infrastructure.Images;

using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Storages
{
    public interface INewTemplateStorage
    {
        Task<INewTemplateCategoryModel> CreateCategoryAsync(IEnumerable<INewTemplateCollectionModel> templateGroupModels,
            Deserializing.Configs.DataModels.CategoriesConfig.ICategoryConfig config,
            int order);

        /// <summary>
        /// Unlike the overload above, this one takes a concrete CategoryConfig and no collections.
        /// </summary>
        Task<INewTemplateCategoryModel> CreateCategoryAsync(Deserializing.Configs.DataModels.CategoriesConfig.CategoryConfig config,
            int order);

        /// <summary>
        /// Alongside the templates and config, a collection takes its folder and two images, named
        /// big and small.
        /// </summary>
        INewTemplateCollectionModel CreateCollection(
            List<INewTemplateModel> templates,
            IDirectoryInfo directory,
            Deserializing.Configs.DataModels.ICollectionConfig config,
            LazyImageControl bigImage,
            LazyImageControl smallImage,
            int order
        );

        INewTemplateModel CreateTemplate(
            string name,
            string uuid,
            LazyImageControl image,
            IDirectoryInfo directoryInfo,
            int order);

        IEnumerable<INewTemplateModel> GetAllTemplates();

        /// <summary>
        /// Метод намеренно не называется GetTemplateCollectionByGuid, так как под этим guid-ом
        /// в каждом Asset-конфиге может существовать неограниченное кол-во коллекций шаблонов.
        /// </summary>
        INewTemplateModel GetTemplateByGuid(string guid);

        /// <summary>
        /// Follows the Try pattern: the bool says whether the guid matched, and the found category
        /// comes back in the out parameter.
        /// </summary>
        bool TryGetCategory(string guid, out INewTemplateCategoryModel categoryModel);

        bool TryGetCollection(string guid, out INewTemplateCollectionModel collection);

        IEnumerable<INewTemplateCollectionModel> GetAllCollections();

        IEnumerable<INewTemplateCategoryModel> GetAllCategories();

        void RemoveCollection(INewTemplateCollectionModel collectionModel);

        INewTemplateCategoryModel GetPurchasedCategory();

        INewTemplateCategoryModel GetXMembershipCategory();

        INewTemplateCategoryModel GetMarketplaceCategory();
    }
}
