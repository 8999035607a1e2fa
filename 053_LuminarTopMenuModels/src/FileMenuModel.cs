/*
 * Backs the File menu. Most actions run commands from the shared common command mediator, while
 * preset-pack loading and export are requested by publishing aggregator events and plugin
 * installation goes to the plugin manager. The constructor first computes flags for the module
 * that is current at startup, then subscribes to new-document and navigation events on the UI
 * thread. After that, the flags are recomputed and their callbacks raised on every module change.
 * Init also makes this instance the handler for the mediator's Export and Print commands, so their
 * execute and can-execute calls run Export, Print and GetCanExecuteDocumentCommand here.
 */
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Mediators;
using Common.Plugin;
using Prism.Events;
using System;

namespace Luminar.TopMenu.Models
{
    public class FileMenuModel
    {
        protected readonly IEventAggregator _eventAggregator;
        private readonly IPluginManager _pluginManager;

        private Boolean _canOpenFiles;
        private Boolean _canSaveDocument;
        /// <summary>
        /// Set only by navigation events and not by InitCanExecutes, so it stays false until the
        /// first module change; export and print availability reads it through the mediator.
        /// </summary>
        private Boolean _canExecuteDocumentCommand;
        private Boolean _canShowPluginInstallView;
        /// <summary>
        /// Holds the last document announced by NewDocumentCreated; Print does nothing while it is
        /// null.
        /// </summary>
        private IImageDocument _document;
        private ICommonCommandMediatorContainer _mediatorContainer;

        /// <summary>
        /// A true event, unlike the Action fields below; it is raised when a new document arrives
        /// and each time document-command availability is recomputed.
        /// </summary>
        public event Action CanExecuteDocumentCommand;

        /// <summary>
        /// Delegate fields that the view assigns; each is invoked right after its flag is
        /// recomputed, and an unset field is skipped.
        /// </summary>
        public Action CanOpenFilesChanged;
        public Action CanSaveFilesChanged;
        public Action CanShowPluginInstallViewChanged;

        public FileMenuModel()
        {
            _eventAggregator = EventInstance.EventAggregator;
            _pluginManager = PluginManager.Instance;
            Init();
        }

        public void OpenFiles()
        {
            // _mediatorContainer is assigned in the constructor through Init, so the
            // mediator-backed methods can run on any constructed instance.
            _mediatorContainer.FilesCommands.Open.Execute();
        }

        public void SaveDocument()
        {
            _mediatorContainer.FilesCommands.SaveAsync.Execute();
        }

        public Boolean GetCanOpenFiles()
        {
            return _mediatorContainer.FilesCommands.Open.CanExecute();
        }

        public Boolean GetCanSaveDocument()
        {
            return _mediatorContainer.FilesCommands.SaveAsync.CanExecute();
        }

        public void AddCustomPresetPack()
        {
            // Publishes a parameterless LoadNewGroup event; the actual handling is left to
            // whatever subscribes to it.
            _eventAggregator.GetEvent<LoadNewGroup>().Publish();
        }

        public void ShowPluginInstallView()
        {
            _pluginManager.ShowInstallWindow();
        }

        public Boolean GetCanShowPluginInstallView()
        {
            // SetCanShowPluginInstallView sets this flag to true on every call, and
            // InitCanExecutes calls it during construction, so this returns true from then on.
            return _canShowPluginInstallView;
        }

        public void Exit()
        {
            _mediatorContainer.FilesCommands.Close.Execute();
        }

        public void Export()
        {
            // Because Init assigns this method as the mediator's Export action, executing that
            // mediator command also ends here and publishes OpenExportDialog.
            _eventAggregator.GetEvent<OpenExportDialog>().Publish();
        }

        public void BatchProcessing()
        {
            _mediatorContainer.BatchCommands.ShowBatch.Execute();
        }

        public Boolean GetCanBatchProcessing()
        {
            return _mediatorContainer.BatchCommands.ShowBatch.CanExecute();
        }

        public void Print()
        {
            // Returns silently until a NewDocumentCreated event has delivered a non-null document.
            if (_document == null) return;
            _mediatorContainer.FilesCommands.Print.Execute();
        }

        public Boolean GetCanExecuteDocumentCommand()
        {
            return _canExecuteDocumentCommand;
        }

        public void ShowWorkspacesFolder()
        {
            _mediatorContainer.FilesCommands.OpenWorkspacesFolder.Execute();
        }

        public void ShowPresetsFolder()
        {
            _mediatorContainer.FilesCommands.OpenPresetsFolder.Execute();
        }

        private void Init()
        {
            // Runs before the subscriptions and uses the module that NavigationManager reports
            // now, so the flags are valid before any navigation event arrives; the callbacks it
            // raises are still unset inside the constructor and are skipped.
            InitCanExecutes();
            _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);

            // The mediator is a shared singleton, so assigning ActionExecute and
            // FunctionCanExecute below replaces any handlers already set there; another
            // FileMenuModel instance would replace these in turn.
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _mediatorContainer.FilesCommands.Export.ActionExecute = Export;
            _mediatorContainer.FilesCommands.Export.FunctionCanExecute = GetCanExecuteDocumentCommand;
            _mediatorContainer.FilesCommands.Print.ActionExecute = Print;
            _mediatorContainer.FilesCommands.Print.FunctionCanExecute = GetCanExecuteDocumentCommand;
        }

        private void OnNewDocumentCreated(IImageDocument document)
        {
            // Stores the document for Print and raises CanExecuteDocumentCommand so the view
            // re-queries the document items.
            _document = document;
            CanExecuteDocumentCommand?.Invoke();
        }

        private void InitCanExecutes()
        {
            // The module active at construction time seeds the open, save and plugin flags.
            var mode = NavigationManager.Instance.GetCurrentModule();
            SetCanOpenFiles(mode);
            SetCanSaveFiles(mode);
            SetCanShowPluginInstallView(mode);
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum mode)
        {
            SetCanOpenFiles(mode);
            SetCanSaveFiles(mode);
            SetCanShowPluginInstallView(mode);
            SetCanExecuteDocumentCommand(mode);
        }

        private void SetCanExecuteDocumentCommand(NavigationToViewEnum mode)
        {
            // Starts false so unlisted modules disable document commands. For example, Export
            // enables opening and saving in the methods below but is absent here, so Export mode
            // leaves document commands disabled.
            _canExecuteDocumentCommand = false;
            switch (mode)
            {
                case NavigationToViewEnum.Edit1:
                case NavigationToViewEnum.Edit2:
                case NavigationToViewEnum.Edit3:
                case NavigationToViewEnum.Edit4:
                case NavigationToViewEnum.Preloader:
                case NavigationToViewEnum.Preset:
                case NavigationToViewEnum.SaveAndExport:
                case NavigationToViewEnum.Enhance:
                case NavigationToViewEnum.Portrait:
                case NavigationToViewEnum.Watermarking:
                case NavigationToViewEnum.Topaz:
                    _canExecuteDocumentCommand = true;
                    break;
            }

            RaiseCanExecuteDocumentCommand();
        }

        private void SetCanOpenFiles(NavigationToViewEnum mode)
        {
            // Starts false; only the modules listed below switch opening on, and the change
            // callback fires whatever the result is.
            _canOpenFiles = false;
            switch (mode)
            {
                case NavigationToViewEnum.Export:
                case NavigationToViewEnum.Edit1:
                case NavigationToViewEnum.Edit2:
                case NavigationToViewEnum.Edit3:
                case NavigationToViewEnum.Edit4:
                case NavigationToViewEnum.Preloader:
                case NavigationToViewEnum.Preset:
                case NavigationToViewEnum.SaveAndExport:
                case NavigationToViewEnum.Enhance:
                case NavigationToViewEnum.Portrait:
                case NavigationToViewEnum.Watermarking:
                case NavigationToViewEnum.Topaz:
                    _canOpenFiles = true;
                    break;
            }

            CanOpenFilesChanged?.Invoke();
        }

        private void SetCanSaveFiles(NavigationToViewEnum mode)
        {
            _canSaveDocument = false;
            switch (mode)
            {
                case NavigationToViewEnum.Export:
                case NavigationToViewEnum.Edit1:
                case NavigationToViewEnum.Edit2:
                case NavigationToViewEnum.Edit3:
                case NavigationToViewEnum.Edit4:
                case NavigationToViewEnum.Preloader:
                case NavigationToViewEnum.Preset:
                // CustomPresets appears only in the save list, so that module allows saving but
                // not opening or document commands.
                case NavigationToViewEnum.CustomPresets:
                case NavigationToViewEnum.SaveAndExport:
                case NavigationToViewEnum.Enhance:
                case NavigationToViewEnum.Portrait:
                case NavigationToViewEnum.Watermarking:
                case NavigationToViewEnum.Topaz:
                    // In a listed module, the ShowSaveAndExport permission still decides; if it is
                    // not enabled, saving stays false.
                    _canSaveDocument = ApplicationHelper.Instance.IsEnabled(PermissionEnum.ShowSaveAndExport);
                    break;
            }

            CanSaveFilesChanged?.Invoke();
        }

        private void SetCanShowPluginInstallView(NavigationToViewEnum mode)
        {
            // Plugin installation is allowed in every module. For Weclomescreen and Loading this
            // method also clears _canOpenFiles; both callers run it after SetCanOpenFiles, so
            // those modes end with opening off, and no open-changed callback is raised here.
            _canShowPluginInstallView = true;
            if (mode == NavigationToViewEnum.Weclomescreen || mode == NavigationToViewEnum.Loading)
            {
                _canOpenFiles = false;
            }

            CanShowPluginInstallViewChanged?.Invoke();
        }

        /// <summary>
        /// Funnels every raise of the CanExecuteDocumentCommand event through one place.
        /// </summary>
        private void RaiseCanExecuteDocumentCommand()
        {
            CanExecuteDocumentCommand?.Invoke();
        }
    }
}
