/*
 * Builds template models for the template browser. Each create call first asks the preset item
 * factory for a preset for the directory. It then resolves the template type from that directory,
 * picks a translator for the type, and constructs either a regular or an AI assistant model. All
 * models receive the same notifier, dialog, dispatcher, image creator and other services held
 * here, so events from any of them reach the same TemplateNotifier. The temporary template uses a
 * fixed translated name and a directory named after TemplateType.Temporary, created once in the
 * constructor.
 */
using System.IO.Abstractions;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.TemplatesConfig;
using Common.Web.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Translator;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Providers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.PresetsList.Models.Interfaces;
using static Common.Localizer.Helpers.TranslatorExtension;

namespace Luminar5.Core.Templates.Factories
{
    internal class NewTemplateModelFactory : INewTemplateModelFactory
    {
        private readonly INewPresetItemModelFactory _presetItemModelFactory;
        private readonly TemplateNotifier _templateNotifier;
        private readonly ITemplateDialog _templateDialog;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        /// <summary>
        /// Two translator instances are shared across every model built here: this one for Default
        /// and Purchased templates, and _originalTranslator for every other type (see
        /// GetTranslator).
        /// </summary>
        private readonly ITemplateTranslator _templateTranslator = new TemplateTranslator();
        private readonly OriginalStringToOriginalTranslator _originalTranslator = new ();
        private readonly ITemplateTypeResolver _templateTypeResolver;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IDirectoryInfo _temporaryDirectory;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplateImageCreator _templateImageCreator;
        private readonly IPresetPreviewComposerCreator _presetPreviewComposerCreator;
        private readonly IAssistantTemplateSelectionManager _selectionManager;
        /// <summary>
        /// Translated once, when the factory is constructed, and reused for every temporary preset
        /// afterwards.
        /// </summary>
        private readonly string _temporaryTemplateName = Translate("My Preset");

        public NewTemplateModelFactory(INewPresetItemModelFactory presetItemModelFactory, TemplateNotifier templateNotifier,
            ITemplateDialog templateDialog, IFileSystem fileSystemApi, IRightPanelNavigationModel rightPanelNavigationModel,
            ITemplateTypeResolver templateTypeResolver, IExtensionsManager extensionsManager, IDispatcher dispatcher,
            ITemplateImageCreator templateImageCreator, IPresetPreviewComposerCreator presetPreviewComposerCreator, IAssistantTemplateSelectionManager selectionManager)
        {
            _presetItemModelFactory = presetItemModelFactory;
            _templateNotifier = templateNotifier;
            _templateDialog = templateDialog;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _templateTypeResolver = templateTypeResolver;
            _extensionsManager = extensionsManager;
            _presetPreviewComposerCreator = presetPreviewComposerCreator;
            _selectionManager = selectionManager;
            _dispatcher = dispatcher;
            _templateImageCreator = templateImageCreator;

            // This is the same relative directory that TemplateTypeResolver resolves for the
            // Temporary type. GetTypeByDirectory therefore maps the temporary template to
            // TemplateType.Temporary, unless an earlier folder prefix in its check order matches
            // first.
            _temporaryDirectory = fileSystemApi.DirectoryInfo.New(TemplateType.Temporary.ToString());
        }

        /// <summary>
        /// Creates the preset for the directory, then wraps it with the given preview image and
        /// order in a NewTemplateModel.
        /// </summary>
        public INewTemplateModel CreateTemplate(string name, string uuid, LazyImageControl image, IDirectoryInfo directoryInfo, int order)
        {
            var preset = _presetItemModelFactory.CreatePresetItem(name, uuid, directoryInfo);

            return CreateTemplateModel(preset, image, directoryInfo, order);
        }

        /// <summary>
        /// AI assistant templates take no preview image. They are wrapped in
        /// AiAssistantTemplateModel, which also receives the selection manager that the regular
        /// model does not get.
        /// </summary>
        public INewTemplateModel CreateAiAssistantTemplate(string name, string uuid, IDirectoryInfo directoryInfo, int order)
        {
            var preset = _presetItemModelFactory.CreateAiAssistantPresetItem(name, uuid, directoryInfo);

            return CreateAiAssistantTemplateModel(preset, directoryInfo, order);
        }

        /// <summary>
        /// Explicit interface implementation, so it can only be called through
        /// INewTemplateModelFactory. The temporary model has a null image and order 0.
        /// </summary>
        INewTemplateModel INewTemplateModelFactory.CreateTemporaryTemplate()
        {
            var preset = _presetItemModelFactory.CreateTemporaryPreset(_temporaryTemplateName, _temporaryDirectory);

            return CreateTemplateModel(preset, null, _temporaryDirectory, 0);
        }

        /// <summary>
        /// Passes straight through to the preview composer creator and returns its result
        /// unchanged.
        /// </summary>
        public bool AdjustPresetToInternalReference(string initialPresetFile, string adjustedPresetFile, string imageId)
        {
            return _presetPreviewComposerCreator.AdjustPresetToInternalReference(initialPresetFile, adjustedPresetFile, imageId);
        }

        private AiAssistantTemplateModel CreateAiAssistantTemplateModel(INewPresetItemModel preset, IDirectoryInfo directoryInfo, int order)
        {
            // The type is resolved from the directory's path prefix, and it also decides which
            // translator the model receives.
            var type = _templateTypeResolver.GetTypeByDirectory(directoryInfo);

            var translator = GetTranslator(type);
            
            return new AiAssistantTemplateModel(preset, _templateNotifier, directoryInfo, _templateDialog, order, type,
                _rightPanelNavigationModel, translator, _extensionsManager, _dispatcher, _templateImageCreator, _presetPreviewComposerCreator, _selectionManager);
        }

        private NewTemplateModel CreateTemplateModel(INewPresetItemModel preset, LazyImageControl image, IDirectoryInfo directoryInfo, int order)
        {
            var type = _templateTypeResolver.GetTypeByDirectory(directoryInfo);

            var translator = GetTranslator(type);
            
            return new NewTemplateModel(preset, image, _templateNotifier, directoryInfo, _templateDialog, order, type,
                _rightPanelNavigationModel, translator, _extensionsManager, _dispatcher, _templateImageCreator, _presetPreviewComposerCreator);
        }

        /// <summary>
        /// Default and Purchased map to the TemplateTranslator instance. Every other type, for
        /// example User, Legacy or AIAssistant, gets the OriginalStringToOriginalTranslator
        /// instance.
        /// </summary>
        private ITemplateTranslator GetTranslator(TemplateType templateType)
        {
            return templateType == TemplateType.Default || templateType == TemplateType.Purchased
                ? _templateTranslator
                : _originalTranslator;
        }
    }
}
