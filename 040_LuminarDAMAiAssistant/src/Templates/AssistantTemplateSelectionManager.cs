/*
 * Tracks the one template currently chosen from assistant answers and drops that selection when
 * the image history changes in ways not tied to it. The image-operation, local-operation,
 * undo/redo and selected-image events all lead to DeselectCurrentTemplate. A flag set when
 * switching between templates keeps recorded steps from deselecting the new template while it is
 * being applied. The composer's Finished status for the current template clears that flag.
 */
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Luminar.DAM.Core.DAMEvents;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Prism.Events;

namespace Luminar.DAM.AiAssistant.Templates;

public class AssistantTemplateSelectionManager : IAssistantTemplateSelectionManager
{
    private readonly IImageOperationManager _imageOperationManager;
    private readonly ILocalOperationManager _localOperationManager;
    private readonly ITemplateReporter _templateReporter;

    private INewTemplateModel? _currentTemplate;
    /// <summary>
    /// Set when switching to a different template, and cleared once the composer reports Finished
    /// for the current template's Guid.
    /// </summary>
    private bool _isCurrentApplying;

    public AssistantTemplateSelectionManager(IImageOperationManager imageOperationManager,
        ILocalOperationManager localOperationManager, ITemplateReporter templateReporter,
        IEventAggregator eventAggregator, IImageComposerStorage composerStorage)
    {
        _imageOperationManager = imageOperationManager;
        _localOperationManager = localOperationManager;
        _templateReporter = templateReporter;
        composerStorage.PresetApplyingStatusChanged += OnPresetApplyingStatusChanged;

        InitializeEventSubscriptions(eventAggregator);
    }

    private void InitializeEventSubscriptions(IEventAggregator eventAggregator)
    {
        _imageOperationManager.StepRecorded += OnOperationStepAdded;
        _imageOperationManager.ImageHistoryStepChanged += DeselectCurrentTemplate;
        _localOperationManager.StepRecorded += DeselectCurrentTemplate;
        _localOperationManager.UndoRedoExecuted += DeselectCurrentTemplate;
        eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged);
    }

    private void OnSelectedImageModelChanged(Luminar.DAM.Core.DataModels.SelectedImageChangedParameters parameters)
    {
        DeselectCurrentTemplate();
    }

    private void OnOperationStepAdded(object data)
    {
        // Only a string payload is compared with the template Guid. Any other payload, or having
        // no current template, goes straight to deselect, which does nothing when nothing is
        // selected.
        if (data is string imageGuid && _currentTemplate != null)
        {
            // Example: with B current and the flag set, a step whose string differs from B's Guid
            // keeps B selected. A string equal to B's Guid keeps B whatever the flag is.
            if (!string.Equals(_currentTemplate.Guid, imageGuid, StringComparison.OrdinalIgnoreCase) && !_isCurrentApplying)
                DeselectCurrentTemplate();
        }
        else
            DeselectCurrentTemplate();
    }

    private void OnPresetApplyingStatusChanged(ProcessingStatusEnum status, string guid)
    {
        if (status == ProcessingStatusEnum.Finished && _currentTemplate != null &&
            string.Equals(_currentTemplate.Guid, guid, StringComparison.OrdinalIgnoreCase))
        {
            _isCurrentApplying = false;
        }
    }

    public void SelectCurrentTemplate(INewTemplateModel template)
    {
        // Picking a first template, or the same instance again, leaves the flag as it was.
        // Switching from A to B unselects A, reports A, and sets the flag that then protects B.
        if (_currentTemplate != null && _currentTemplate != template)
        {
            _currentTemplate.IsSelected = false;
            _isCurrentApplying = true;
            _templateReporter.RaiseSelectionChanged(_currentTemplate);
        }

        _currentTemplate = template;
    }

    private void DeselectCurrentTemplate()
    {
        if (_currentTemplate != null)
        {
            _currentTemplate.IsSelected = false;
            _currentTemplate = null;
        }
    }
}
