/*
 * Template model for the AI assistant list whose selection state is kept on the wrapped preset
 * item rather than in the base model. Selecting it also tells a selection manager to make it the
 * current assistant template. The base constructor receives null for its second argument, and all
 * other behaviour is inherited from NewTemplateModel.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Files.Interfaces;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Models;
using Common.PresetsList.Models;
using Common.PresetsList.Models.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.Core.Templates.Navigation;
using Luminar5.Core.Templates.Photos.Interfaces;
using Luminar5.Core.Templates.Photos;
using Luminar5.Core.Templates.Translator;
using Common.Web.Interfaces;
using System.IO.Abstractions;
using Common.Infrastructure.ApplicationEnvironment;

namespace Luminar5.Core.Templates.Models
{
    internal class AiAssistantTemplateModel : NewTemplateModel
    {
        private readonly INewPresetItemModel _presetItemModel;
        private readonly IAssistantTemplateSelectionManager _selectionManager;

        public override bool IsSelected
        {
            // A missing preset item reads as not selected.
            get => _presetItemModel?.IsSelected == true;
            set
            {
                // Assigning the value it already has does nothing, so the manager and listeners
                // are told only about real changes.
                if (_presetItemModel?.IsSelected != value)
                {
                    _presetItemModel.IsSelected = value;

                    // Only selecting is forwarded to the manager; deselecting just raises the
                    // selection event.
                    if (value == true) _selectionManager.SelectCurrentTemplate(this);

                    RaiseSelectionChanged(value);
                }
            }
        }

        public AiAssistantTemplateModel(INewPresetItemModel presetItemModel, ITemplateReporter templateReporter, 
            IDirectoryInfo directory, ITemplateDialog templateDialog,
            int order, TemplateType templateType, 
            IRightPanelNavigationModel rightPanelNavigationModel,
            ITemplateTranslator templateTranslator, IExtensionsManager extensionsManager,
            IDispatcher dispatcher, ITemplateImageCreator templateImageCreator, IPresetPreviewComposerCreator presetPreviewComposerCreator,
            IAssistantTemplateSelectionManager selectionManager)
            : base(presetItemModel, null, templateReporter, directory, templateDialog, order, templateType, 
            rightPanelNavigationModel, templateTranslator, extensionsManager, dispatcher, 
            templateImageCreator, presetPreviewComposerCreator)
        {
            // The item is stored here as well as passed to the base, so that the IsSelected
            // override can read and write it.
            _presetItemModel = presetItemModel;
            _selectionManager = selectionManager;
        }
    }
}
