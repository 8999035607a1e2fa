/*
 * Contract for a template category: a navigable, sorted container of template collections with a
 * description, image and analytics name.
 */
using System.IO.Abstractions;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.Core.Templates.Models
{
	public interface ITemplateCategoryModel : ISuggestedItem, IChildContainer<ITemplateCollectionModel>, ISortedItem, INavigationItem
	{
		string Description { get; }
		LazyImageControl LazyImage { get; }
		
		string AnalyticsName { get; }
	}
}
