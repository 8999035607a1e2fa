/*
 * Runs tutorial feedback actions: saving the current edits as a named preset and turning on split
 * before/after comparison. Saving checks that the current composer has changes, hooks a one-shot
 * handler to the storage's preset-created event, and then asks the templates creator to build the
 * template. The handler registers a user template built from the preset's folder unless a template
 * with that uuid already exists. The split-compare command is taken once from the global mediator
 * container at construction.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Base;
using Common.Infrastructure.Mediators.Content;
using Common.ImageProcessing.Base.Edits;
using Luminar.Core.Interfaces.Tutorial;
using Luminar5.Core.Templates.UserTemplates;

namespace Luminar5.Core.GuidedTutorial
{
    public class GuidedTutorialFeedbackActions : IGuidedTutorialFeedbackActions
    {
        private readonly ITemplatesCreator _templatesCreator;
        private readonly ITemplatesProvider _templatesProvider;
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly ICompareSettingsViewModel _compareSettings;
        private readonly IPathsProvider _pathsProvider;
        private readonly IFileSystem _fileSystem;
        private readonly CommandMediator _splitCompareCommand;

        public GuidedTutorialFeedbackActions(ITemplatesCreator templatesCreator, ITemplatesProvider templatesProvider, IImageComposerStorage imageComposerStorage, ICompareSettingsViewModel compareSettings, IPathsProvider pathsProvider, IFileSystem fileSystem)
        {
            _templatesCreator = templatesCreator;
            _templatesProvider = templatesProvider;
            _imageComposerStorage = imageComposerStorage;
            _compareSettings = compareSettings;
            _pathsProvider = pathsProvider;
            _fileSystem = fileSystem;
            _splitCompareCommand = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ContentCommands.SplitCompare;
        }
        
        public bool CanSaveAsPreset()
        {
            // A null composer yields false, because null == true is false.
            return _imageComposerStorage.CurrentImageComposer?.IsAnyChangesExist() == true;
        }
        
        public void SaveAsPreset(string name)
        {
            if (CanSaveAsPreset())
            {
                // Removing before adding leaves at most one subscription of this handler, even if
                // SaveAsPreset is called again before the event fires.
                _imageComposerStorage.PresetCreated -= OnPresetCreated;
                _imageComposerStorage.PresetCreated += OnPresetCreated;
                _templatesCreator.CreateTemplate(name);
            }
        }

        /// <summary>
        /// Because the method is async void, exceptions after the await would not reach any caller,
        /// so the try/catch logs them here.
        /// </summary>
        private async void OnPresetCreated(PresetInfo info)
        {
            // Unsubscribing first makes the handler run once per save.
            _imageComposerStorage.PresetCreated -= OnPresetCreated;
            try
            {
                if (_templatesProvider.GetTemplateByGuid(info.Uuid) == null)
                {
                    var presetFolderInfo = new DirectoryInfoWrapper(_fileSystem, new DirectoryInfo(Path.Combine(_pathsProvider.GetUserTemplatesFolderPath(), info.Folder)));
                    var newPresetModel = await _templatesProvider.CreateUserTemplateModel(presetFolderInfo);
                    // The uuid is checked again after the await because a template with it may
                    // have been registered while the model was being built, which would otherwise
                    // add a duplicate.
                    if (newPresetModel != null && _templatesProvider.GetTemplateByGuid(info.Uuid) == null)
                    {
                        newPresetModel.AddUserPresetToStorage();
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }
        
        public void EnableBeforeAfterCompare()
        {
            // This only turns split compare on: if it is already on, nothing happens, and it never
            // switches it off.
            if (!_compareSettings.IsSplitCompare && _splitCompareCommand.CanExecute())
                _splitCompareCommand.Execute();
        }
    }
}
