/*
 * Builds collection models, handing each one the navigation manager injected at construction and a
 * translator that is created once and shared by every collection this factory makes. The presets
 * storage and reporter are passed in on each call rather than at construction, so collections
 * built by the same factory can use different ones.
 */
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Models;
using Common.Infrastructure.Images;
using System.Collections.Generic;
using System.IO.Abstractions;
using Common.Infrastructure.Interfaces.Managers;
using Luminar5.Core.Templates.Translator;
using Common.Core.Interfaces;

namespace Luminar5.Core.Templates.Factories
{
    internal class NewTemplateCollectionFactory
    {
        private readonly INavigationManager _navigationManager;
        private readonly ITemplateTranslator _templateTranslator = new TemplateTranslator();

        public NewTemplateCollectionFactory(INavigationManager navigationManager)
        {
            _navigationManager = navigationManager;
        }

        public INewTemplateCollectionModel CreateCollection(List<INewTemplateModel> templates, IDirectoryInfo directory, 
            ICollectionConfig config, LazyImageControl bigImage, LazyImageControl smallImage, IPresetsStorage presetsStorage,
            ITemplateReporter templateReporter) => 
            new NewTemplateCollectionModel(templates, directory, config, bigImage, smallImage, _navigationManager,
                _templateTranslator, presetsStorage, templateReporter);
    }
}
