/*
 * Holds the template currently selected for the document and keeps it in step with two sources.
 * The first is the selection and deletion notices from the template notifier. The second, after
 * StartUpdateTemplate, is each user history step, which looks the template up from the current
 * layer's filters group. A lock guards the selected field, the model's IsSelected flag is kept in
 * line with it, and every change raises SelectedTemplateChanged with the new and old templates.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Document;
using Common.Core.Events.HistoryEvents;
using Common.Infrastructure.Common.Extensions;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Prism.Events;

namespace Luminar5.Core.Templates
{
    internal class SelectedTemplateStorage : ISelectedTemplateGetter
    {
        private readonly IDocumentStateReporter _documentStateReporter;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly object _sync = new object();

        private INewTemplateModel _selectedTemplateModel;
        private readonly ITemplateImageCreator _templateImageCreator;
        private SubscriptionToken _subscriptionToken;

        public SelectedTemplateStorage(IDocumentStateReporter documentStateReporter,
                                       ITemplatesProvider templatesProvider,
                                       IEventAggregator eventAggregator,
                                       INewTemplateModelFactory templateFactory,
                                       ITemplateImageCreator templateImageCreator,
                                       ITemplateNotifier templateNotifier)
        {
            _documentStateReporter = documentStateReporter;
            _templatesProvider = templatesProvider;
            _eventAggregator = eventAggregator;
            _templateImageCreator = templateImageCreator;

            templateNotifier.SelectionChanged += SetSelected;
            templateNotifier.TemplateDeleted += OnTemplateDeleted;
        }

        public INewTemplateModel GetSelectedTemplate()
        {
            lock (_sync)
            {
                return _selectedTemplateModel;
            }
        }

        public void StartUpdateTemplate()
        {
            // Skipping an existing token avoids subscribing twice, while the refresh below runs on
            // every call so the selection matches the document right away.
            if (_subscriptionToken == null)
            {
                _subscriptionToken =
                    _eventAggregator.GetEvent<UserChangedStep>().Subscribe(HistoryStepChanged);
            }

            UpdateSelectedTemplateAsync().DontAwaitLogError();
        }

        /// <summary>
        /// Expects a prior StartUpdateTemplate to have set the token; clearing it lets a later
        /// start subscribe again.
        /// </summary>
        public void StopUpdateTemplate()
        {
            _subscriptionToken.Dispose();
            _subscriptionToken = null;
        }

        private void HistoryStepChanged(bool canUpdate)
        {
            // The canUpdate flag is not used; every user step triggers a lookup.
            UpdateSelectedTemplateAsync().DontAwaitLogError();
        }

        private async Task UpdateSelectedTemplateAsync()
        {
            var document = await _documentStateReporter.GetDocumentAsync().FreeContext();
            var layer = document?.CurrentLayer;
            var templateGuid = GetTemplateGuid(layer);

            // Only a template found by that id replaces the selection; no document, no layer or no
            // match leaves the current one in place.
            var model = _templatesProvider.GetTemplateByGuid(templateGuid);
            if (model != null)
            {
                SetSelected(model);
            }
        }

        public event Action<TemplateChangedEventArgs> SelectedTemplateChanged;

        private void SetSelected(INewTemplateModel newTemplate)
        {
            lock (_sync)
            {
                var oldTemplate = _selectedTemplateModel;

                // This is a reference comparison. For a different template, the old one is
                // deselected before the field is overwritten, because SetSelectionForCurrent acts
                // on the field; then the new one is selected and the event is raised.
                if (_selectedTemplateModel != newTemplate)
                {
                    SetSelectionForCurrent(false);

                    _selectedTemplateModel = newTemplate;

                    SetSelectionForCurrent(true);

                    RaiseEvent(_selectedTemplateModel, oldTemplate);
                }
                else
                {
                	// If the same template is reported again but is no longer flagged selected,
                	// the selection is cleared and (null, old) is raised. Otherwise its changed
                	// state is just refreshed, and when both are null nothing happens.
                	if (newTemplate != null && !newTemplate.IsSelected)
                	{
                	    _selectedTemplateModel = null;
                	    RaiseEvent(_selectedTemplateModel, oldTemplate);
                	}
                	else
                	{
                	    _selectedTemplateModel?.UpdateIsChangedAsync();
                	}
                }
            }
        }

        private void RaiseEvent(INewTemplateModel newTemplate, INewTemplateModel oldTemplate)
        {
            var args = new TemplateChangedEventArgs(newTemplate, oldTemplate);
            SelectedTemplateChanged?.Invoke(args);
        }

        private void SetSelectionForCurrent(bool isSelected)
        {
            if (_selectedTemplateModel != null)
            {
                _selectedTemplateModel.IsSelected = isSelected;
            }
        }

        private static string GetTemplateGuid(Common.Core.Interfaces.ILayer layer)
        {
            var filtersGroup = layer?.FiltersGroup;
            var guid = filtersGroup?.LastAppliedPresetUuid;
            // The last applied preset id wins; when it is null, empty or whitespace, the group's
            // own Uuid is used instead, and a null layer gives null.
            if (string.IsNullOrWhiteSpace(guid))
            {
                guid = filtersGroup?.Uuid;
            }

            return guid;
        }

        private void OnTemplateDeleted(INewTemplateModel deletedTemplate)
        {
            lock (_sync)
            {
                if (_selectedTemplateModel == deletedTemplate)
                {
                    // SetSelected re-enters the lock already held here, which Monitor allows on
                    // the same thread; it deselects the template and raises (null, deleted). The
                    // preset clear and the re-lookup then start without being awaited.
                    SetSelected(null);
                    ClearPresetAsync().DontAwaitLogError();
                    UpdateSelectedTemplateAsync().DontAwaitLogError();
                }
            }
        }

        private async Task ClearPresetAsync()
        {
            var documentState = await _documentStateReporter.GetDocumentAsync().FreeContext();

            documentState?.CurrentLayer?.ClearPreset();
        }
    }
}
