/*
 * Category node in the template tree that takes its name, tags and description from a category
 * config and holds a list of collection models. The display name is the translated config name,
 * while AnalyticsName keeps the untranslated one. Children added later are merged with the
 * existing ones and the whole list is re-sorted, and removing a child reports the deletion through
 * the template reporter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Navigation;
using Luminar5.Core.Templates.Translator;

namespace Luminar5.Core.Templates.Models
{
    internal class NewTemplateCategoryModel : INewTemplateCategoryModel
    {
        private readonly SortedItemComparer _comparer = new SortedItemComparer();
        private readonly ITemplateReporter _templateReporter;
        private List<INewTemplateCollectionModel> _children;

        public int Order { get; }
        public string Name { get; }
        public string AnalyticsName { get; }
        /// <summary>
        /// Categories carry no creation date of their own, so this is always MinValue.
        /// </summary>
        public DateTime CreationDate => DateTime.MinValue;
        public DateTime AddToFavoritesDate { get; }
        public double FavoritesOrder { get; }
        public double PresetOrder { get; }
        public string Description { get; }
        public LazyImageControl LazyImage { get; }
        public IReadOnlyCollection<INewTemplateCollectionModel> Children => _children;
        public IReadOnlyCollection<string> Tags { get; }

        public NewTemplateCategoryModel(IEnumerable<INewTemplateCollectionModel> templateCollectionModels,
            LazyImageControl lazyImage, ICategoryConfig config, ITemplateTranslator templateTranslator,
            ITemplateReporter templateReporter, int order)
        {
            _templateReporter = templateReporter;
            AnalyticsName = config.Name;
            // With no translator, or when Translate returns null, the raw config name is shown.
            Name = templateTranslator?.Translate(config.Name) ?? config.Name;
            Order = order;
            Tags = config.Tags;
            Description = config.Description;
            _children = templateCollectionModels.ToList();
            LazyImage = lazyImage;
        }

        public void OnNavigateTo() { }
        public void OnNavigateFrom() { }

        public void AddChildren(IEnumerable<INewTemplateCollectionModel> children)
        {
            // A new list replaces the old one rather than being changed in place, so a list
            // obtained from Children earlier stays as it was. Null entries are dropped, and old
            // and new items are sorted together with SortedItemComparer.
            _children = _children
                .Concat(children.WhereNotNull())
                .OrderBy(x => x, _comparer)
                .ToList();
        }

        public void RemoveChild(INewTemplateCollectionModel child)
        {
            // The reporter is told only when the child was actually in the list.
            if (_children.Remove(child)) _templateReporter.RaiseCollectionDeleted(child);
        }
    }
}
