/*
 * A template category: a navigable, sortable container of template collections with a description,
 * image and analytics name.
 */
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.Core.Templates.Models;

public interface INewTemplateCategoryModel : ISuggestedItem, IChildContainer<INewTemplateCollectionModel>, ISortedItem, INavigationItem
    {
        string Description { get; }

        LazyImageControl LazyImage { get; }

        string AnalyticsName { get; }
    }
