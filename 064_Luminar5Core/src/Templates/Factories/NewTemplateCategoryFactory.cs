/*
 * Builds category models for the template browser, giving each one the reporter passed in at
 * construction and a translator that this factory creates for itself. The shorter overload starts
 * a category with no collections, so they can be added later through the model's AddChildren. The
 * longer overload passes the given collections straight to the model constructor, which copies
 * them into its own list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Translator;

namespace Luminar5.Core.Templates.Factories
{
    internal class NewTemplateCategoryFactory
    {
        private readonly ITemplateReporter _templateReporter;
        private readonly ITemplateTranslator _templateTranslator;

        public NewTemplateCategoryFactory(ITemplateReporter templateReporter)
        {
            _templateReporter = templateReporter;
            _templateTranslator = new TemplateTranslator();
        }

        public NewTemplateCategoryModel CreateCategory(LazyImageControl image, ICategoryConfig config, int order) =>    
            CreateCategory(Enumerable.Empty<INewTemplateCollectionModel>(), image, config, order);

        public NewTemplateCategoryModel CreateCategory(IEnumerable<INewTemplateCollectionModel> templateCollectionModels, LazyImageControl image, ICategoryConfig config, int order) =>
            new NewTemplateCategoryModel(templateCollectionModels, image, config, _templateTranslator, _templateReporter, order);
    }
}
