/*
 * Builds collection models from templates that were already created, sharing one navigation
 * manager, document state reporter, preview cache and TemplateTranslator across all collections.
 * Before each collection model is constructed, a preview generator is built for the same template
 * list and labelled with the collection config's name. The presets storage and template reporter
 * come per call rather than from the constructor.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Images;
using Common.PresetsList.Models.PresetPreview.Cache;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Previews;
using Luminar5.Core.Templates.Translator;


namespace Luminar5.Core.Templates.Factories
{
    internal class TemplateCollectionFactory
    {
        private readonly INavigationManager _navigationManager;
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly ITemplateTranslator _templateTranslator = new TemplateTranslator();
        private readonly IPresetPreviewManager _presetPreviewCache;

        public TemplateCollectionFactory(INavigationManager navigationManager, IDocumentStateReporter documentStateReporter, IPresetPreviewManager presetPreviewCache)
        {
            _navigationManager = navigationManager;
            _documentStateReporter = documentStateReporter;
            _presetPreviewCache = presetPreviewCache;
        }

        public INewTemplateCollectionModel CreateCollection(List<INewTemplateModel> templates, IDirectoryInfo directory, ICollectionConfig config,
            LazyImageControl bigImage, LazyImageControl smallImage, IPresetsStorage presetsStorage, ITemplateReporter templateReporter)
        {
            // The returned generator is not stored by this factory. It is built from the same
            // templates list that is then handed to the collection model, so both refer to one
            // list instance.
            CreatePreviewGenerator(templates, config);

            return new NewTemplateCollectionModel(templates, directory, config, bigImage, smallImage, _navigationManager, _templateTranslator, presetsStorage, templateReporter);
        }

        private TemplateCollectionPreviewGenerator CreatePreviewGenerator(List<INewTemplateModel> templates, ICollectionConfig config)
        {
            // config must be non-null by this point, because config.Name is read here before the
            // collection model is created.
            return new TemplateCollectionPreviewGenerator(_documentStateReporter, templates, _presetPreviewCache, config.Name);
        }
    }
}
