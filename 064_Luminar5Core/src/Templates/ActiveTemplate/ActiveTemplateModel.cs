/*
 * Answers questions about the template selected for the current document: whether it has unsaved
 * changes, which header name and preview image to show, and how to save it as a new template.
 * Every query reads the selection from ISelectedTemplateGetter at call time, so results follow
 * that holder's state. The image creator renders previews from the current document. A
 * subscription to FiltersAmountChanged also pushes the filters amount onto the selected template
 * as a percentage.
 */
using System;
using System.Threading.Tasks;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Prism.Events;

namespace Luminar5.Core.Templates.ActiveTemplate
{
    public interface IActiveTemplateModel
    {
        Task<bool> SaveCurrentTemplateAsNewAsync(string name = null);
        Task<bool> HasChanges();
        Task<string> GetHeaderNameAsync();
        Task<IImageControl> GetImageAsync();
    }

    public class ActiveTemplateModel:IActiveTemplateModel
    {
        private readonly ISelectedTemplateGetter _selectedTemplateGetter;
        private readonly ITemplatesCreator _templatesCreator;
        private readonly ITemplateImageCreator _templateImageCreator;
        /// <summary>
        /// Localized suffix added to the header name of a changed template; it is translated once,
        /// when the model is built.
        /// </summary>
        private readonly string _editedText = "edited".Translate();

        public ActiveTemplateModel(IEventAggregator eventAggregator,
                                   ISelectedTemplateGetter selectedTemplateGetter,
                                   ITemplatesCreator templatesCreator,
                                   ITemplateImageCreator templateImageCreator)
        {
            _selectedTemplateGetter = selectedTemplateGetter;
            _templatesCreator = templatesCreator;
            _templateImageCreator = templateImageCreator;

            // The true argument asks Prism to hold a strong reference, so the handler stays
            // subscribed for as long as the aggregator lives instead of being dropped along with a
            // weak reference.
            eventAggregator
                .OrThrowIfNull(nameof(eventAggregator))
                .GetEvent<FiltersAmountChanged>()
                .Subscribe(OnFiltersAmountChanged, true);
        }

        /// <summary>
        /// Returns false when nothing is selected, when creation yields no template, or when any
        /// step throws, in which case the exception is logged. Otherwise it returns the result of
        /// selecting the new template.
        /// </summary>
        public async Task<bool> SaveCurrentTemplateAsNewAsync(string name = null)
        {
            var activeTemplate = GetCurrentTemplate();

            if (activeTemplate != null)
            {
                try
                {
                    var imagePreviewAsync = await _templateImageCreator
                                                  .GetTemplateImageFromCurrentDocumentAsync().FreeContext();
                    // The new template takes the given name (else the selected template's) and a
                    // preview rendered from the current document.
                    var createdTemplate = await _templatesCreator
                                                .CreateNewTemplateAsync(name ?? activeTemplate.Name, imagePreviewAsync)
                                                .KeepContext();
                    if (createdTemplate != null)
                    {
                        return createdTemplate.Select();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

            return false;
        }

        public async Task<bool> HasChanges()
        {
            var currentTemplate = GetCurrentTemplate();

            return currentTemplate != null && await currentTemplate.GetIsChangedAsync();
        }

        public async Task<IImageControl> GetImageAsync()
        {
            var template = GetCurrentTemplate();
            // A missing template counts as changed, which also keeps the next condition from
            // reading TemplateType on null.
            var isChanged = template == null || await template.GetIsChangedAsync().FreeContext();
            // Only an unchanged built-in (non-user) template reuses its stored image; user
            // templates and edited ones get a fresh render of the current document.
            if (!isChanged && template.TemplateType != TemplateType.User)
            {
                return await template.LazyImage.GetAsync().FreeContext();
            }
            else
            {
                return await GetTemplateImageAsync().FreeContext();
            }
        }

        public async Task<string> GetHeaderNameAsync()
        {
            var template = GetCurrentTemplate();
            // Null when nothing is selected. For example, a changed template named Vivid yields
            // "Vivid (edited)", with the suffix translated.
            string name = template?.Name;
            if (template != null)
            {
	            if (await template.GetIsChangedAsync().FreeContext())
	            {
		            name = GetEditedName(template.Name);
	            }
            }

            return name;
        }

        public void StartUpdateTemplate()
        {
            _selectedTemplateGetter.StartUpdateTemplate();
        }

        private INewTemplateModel GetCurrentTemplate()
        {
            return _selectedTemplateGetter.GetSelectedTemplate();
        }

        private async Task<IImageControl> GetTemplateImageAsync()
        {
            var previewImage = await _templateImageCreator.GetTemplateImageFromCurrentDocumentAsync().FreeContext();
            return await previewImage.GetAsync().FreeContext();
        }

        private void OnFiltersAmountChanged(FiltersAmountChangedParameters parameters)
        {
            if (parameters != null)
            {
                var template = GetCurrentTemplate();

                if (GetCurrentTemplate() != null)
                {
                    // Scales the fraction to a whole percent, truncating toward zero: 0.5 gives 50
                    // and 0.999 gives 99.
                    var newAmount = (int)(parameters.Amount * 100);
                    template.UpdateAmount(newAmount);
                }
            }
        }

        private string GetEditedName(string templateName) => $"{templateName} ({_editedText})";
    }
}
