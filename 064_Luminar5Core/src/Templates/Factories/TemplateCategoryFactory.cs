/*
 * Creates category models that all share one TemplateTranslator and the reporter given at
 * construction. The shorter overload builds a category with no collections by passing an empty
 * sequence to the full overload.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Images;
using Common.Localizer;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Translator;

namespace Luminar5.Core.Templates.Factories
{
    internal class TemplateCategoryFactory
    {
        private readonly ITemplateTranslator _templateTranslator;
        private readonly ITemplateReporter _templateReporter;
        
        public TemplateCategoryFactory(ITemplateReporter templateReporter)
        {
            _templateReporter = templateReporter;
            _templateTranslator = new TemplateTranslator();
        }

        public NewTemplateCategoryModel CreateCategory(LazyImageControl image, ICategoryConfig config, int order)
        {
            // Enumerable.Empty gives a non-null empty sequence, so this overload never hands the
            // model a null collection list.
            return CreateCategory(Enumerable.Empty<INewTemplateCollectionModel>(), image, config, order);
        }

        public NewTemplateCategoryModel CreateCategory(IEnumerable<INewTemplateCollectionModel> templateCollectionModels, LazyImageControl image, ICategoryConfig config, int order)
        {
            // The order and config are passed through unchanged; sorting by order happens wherever
            // the model's order is consumed.
            var template = new NewTemplateCategoryModel(templateCollectionModels, image, config, _templateTranslator, _templateReporter, order);

            return template;
        }
    }
}
