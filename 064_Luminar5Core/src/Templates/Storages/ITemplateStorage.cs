/*
 * Contract for building and looking up the template hierarchy of categories, collections and
 * templates. Creation methods take configs, directories, images and a sort order. Lookups find
 * items by GUID string or list all of a kind. The TryGet methods report success as a bool and hand
 * back the item through an out parameter. Purchased and marketplace categories have their own
 * getters.
 */
using System.Collections.Generic;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Models;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Images;
using CategoriesConfig = Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;

namespace Luminar5.Core.Templates.Storages
{
	public interface ITemplateStorage
	{
		/// <summary>
		/// One overload builds a category from collections already made; the other builds it from
		/// the config alone.
		/// </summary>
		Task<ITemplateCategoryModel> CreateCategoryAsync(IEnumerable<ITemplateCollectionModel> templateGroupModels,
			CategoriesConfig.ICategoryConfig config, int order);
		
		Task<ITemplateCategoryModel> CreateCategoryAsync(CategoriesConfig.CategoryConfig config,
			int order);

		ITemplateCollectionModel CreateCollection(List<ITemplateModel> templates, IDirectoryInfo directory,
			ICollectionConfig config, LazyImageControl bigImage, LazyImageControl smallImage, int order);

		ITemplateModel CreateTemplate(IFiltersGroupDTO filtersGroup, LazyImageControl image,
			IDirectoryInfo directoryInfo, int order);

		IEnumerable<ITemplateModel> GetAllTemplates();

		ITemplateModel GetTemplateByGuid(string guid);

		bool TryGetCategory(string guid, out ITemplateCategoryModel categoryModel);

		bool TryGetCollection(string guid, out ITemplateCollectionModel collection);

		IEnumerable<ITemplateCollectionModel> GetAllCollections();

		IEnumerable<ITemplateCategoryModel> GetAllCategories();
		
		ITemplateCategoryModel GetPurchasedCategory();
		
		ITemplateCategoryModel GetMarketplaceCategory();
	}
}
