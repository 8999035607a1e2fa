/*
 * Backs the import-images dialog by holding the source folder path, the list of target folders,
 * the chosen import action, the organize mode and the subfolder flag, and turning them into one
 * call to the folder importer. Construction fills the option lists from enum descriptions and
 * picks defaults. The folder command fills FolderPath through a system folder picker and requeries
 * the import command, whose can-execute check requires both a path and a target. Import closes the
 * window passed as the command parameter, then starts the importer without awaiting it.
 */
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Infrastructure.Helpers;
using System;
using Common.MVVM;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Luminar.DAM.Infrastructure.Enums.Import;
using Prism.Commands;
using System.Windows.Forms;
using Common.MVVM.Extensions;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;

namespace Luminar.DAM.ImportImagesDialog.ViewModels
{
    public class ImportImagesViewModel : ObservableItem
    {
        /// <summary>
        /// Receives the final import request; the constructor throws if it is null.
        /// </summary>
        private readonly IFolderImporter _folderImporter;

        private string _folderPath;
        private ObservableCollection<KeyValuePair<ImportImageActionType, string>> _importImageActions;
        private ObservableCollection<KeyValuePair<OrganizeFoldersType, string>> _organizeFoldersTypes;
        private ObservableCollection<NodeItemViewModel> _referenceFolders;

        private ImportImageActionType _selectedImportImageActionType;
        private OrganizeFoldersType _selectedOrganizeFoldersType;
        private NodeItemViewModel _selectedFolder;
        /// <summary>
        /// Set only by the single-node constructor, so it is true only when the dialog was opened
        /// for one given node.
        /// </summary>
        private bool _isImportToSpecificNode;
        private bool _isIncludeSubfolders;

        private DelegateCommand _selectFolderCommand;
        private DelegateCommand<Window> _cancelCommand;
        private DelegateCommand<Window> _importCommand;        

        public string FolderPath
        {
            get => _folderPath;
            set
            {
                _folderPath = value;
                RaisePropertyChanged(() => FolderPath);
            }
        }
        public ObservableCollection<NodeItemViewModel> ReferenceFolders
        {
            get => _referenceFolders;
            set
            {
                _referenceFolders = value;
                RaisePropertyChanged(() => ReferenceFolders);
            }
        }
        public NodeItemViewModel SelectedFolder 
        { 
            get => _selectedFolder;
            set
            {
                _selectedFolder = value;
                RaisePropertyChanged(() => SelectedFolder);
            }
        }
        public ObservableCollection<KeyValuePair<ImportImageActionType, string>> ImportImageActions
        {
            get => _importImageActions;
            set
            {
                _importImageActions = value;
                RaisePropertyChanged(() => ImportImageActions);
            }
        }
        public ImportImageActionType SelectedImportImageActionType
        {
            get => _selectedImportImageActionType;
            set
            {
                _selectedImportImageActionType = value;
                RaisePropertyChanged(() => SelectedImportImageActionType);
            }
        }
        public ObservableCollection<KeyValuePair<OrganizeFoldersType, string>> OrganizeFoldersTypes
        {
            get => _organizeFoldersTypes;
            set
            {
                _organizeFoldersTypes = value;
                RaisePropertyChanged(() => OrganizeFoldersTypes);
            }
        }
        public OrganizeFoldersType SelectedOrganizeFoldersType
        {
            get => _selectedOrganizeFoldersType;
            set
            {
                _selectedOrganizeFoldersType = value;
                RaisePropertyChanged(() => SelectedOrganizeFoldersType);
            }
        }
        public bool IsImportToSpecificNode
        {
            get => _isImportToSpecificNode;
            private set
            {
                _isImportToSpecificNode = value;
                RaisePropertyChanged(() => IsImportToSpecificNode);
            }
        }
        public bool IsIncludeSubfolders
        {
            get => _isIncludeSubfolders; 
            set
            {
                _isIncludeSubfolders = value;
                RaisePropertyChanged(() => IsIncludeSubfolders);
            }
        }

        public DelegateCommand SelectFolderCommand => _selectFolderCommand ?? (_selectFolderCommand = new DelegateCommand(SelectFolderCommandExecute));
        public DelegateCommand<Window> CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand<Window>(CancelCommandExecute));
        /// <summary>
        /// Each command is created on first access and then reused. Only Import has a can-execute
        /// predicate, so it is the one that needs RaiseCanExecuteChanged after FolderPath changes.
        /// </summary>
        public DelegateCommand<Window> ImportCommand => _importCommand ?? (_importCommand = new DelegateCommand<Window>(ImportCommandExecute, ImportCommandCanExecute));

        public ImportImagesViewModel(List<NodeItemViewModel> nodeItemsList, IFolderImporter folderImporter, INodeManager nodeManager)
        {
            _folderImporter = folderImporter ?? throw new ArgumentNullException(nameof(folderImporter));
            nodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));

            ImportImageActions = EnumDescriptionHelper<ImportImageActionType>.ToObservable();
            OrganizeFoldersTypes = EnumDescriptionHelper<OrganizeFoldersType>.ToObservable();
            ReferenceFolders = new ObservableCollection<NodeItemViewModel>(nodeItemsList);

            // Prefers the entry whose folder is the node manager's current node and falls back to
            // the first entry. It stays null when the list is empty, which keeps Import disabled.
            SelectedFolder = ReferenceFolders.FirstOrDefault(x => x.Folder == nodeManager.CurrentNode) ?? ReferenceFolders.FirstOrDefault();
            // Takes the first action in the order the helper produced; an empty list gives
            // default(ImportImageActionType).
            SelectedImportImageActionType = ImportImageActions.Select(x => x.Key).FirstOrDefault();
            // If KeepExistingFileStructure is not among the values, FirstOrDefault yields
            // default(OrganizeFoldersType).
            SelectedOrganizeFoldersType = OrganizeFoldersTypes.Select(x => x.Key).FirstOrDefault(x => x == OrganizeFoldersType.KeepExistingFileStructure);
            IsIncludeSubfolders = true;
        }
        /// <summary>
        /// Wraps a single node in a one-item list and reuses the main constructor, then marks the
        /// dialog as targeting that node. Because the flag is set after chaining, the main
        /// constructor on its own leaves it false.
        /// </summary>
        public ImportImagesViewModel(NodeItemViewModel nodeItem, IFolderImporter folderImporter, INodeManager nodeManager)
            : this(nodeItem.ToSingleItemList(), folderImporter, nodeManager)
        {
            IsImportToSpecificNode = true;
        }

        private void SelectFolderCommandExecute()
        {
            SelectDirectoryName();
        }

        private void SelectDirectoryName()
        {
            var folderBrowserDialog = new FolderBrowserDialog();

            // Only an OK result replaces FolderPath; cancelling the picker keeps any earlier path.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                FolderPath = folderBrowserDialog.SelectedPath;
            }
            // The Import command does not re-evaluate on its own when FolderPath changes, so this
            // requery is what enables it once a path exists. It also runs when the picker is
            // cancelled.
            ImportCommand.RaiseCanExecuteChanged();
        }

        private void CancelCommandExecute(Window window)
        {
            // The window arrives as the command parameter; closing it ends the dialog without
            // touching the importer.
            window.Close();
        }
        private void ImportCommandExecute(Window window)
        {
            // The dialog closes before the import starts. The returned task is handed to DontAwait
            // rather than awaited, so this method does not wait for the import to finish.
            window.Close();
            // SelectedFolder is non-null here because ImportCommandCanExecute requires it.
            var nodeModel = SelectedFolder.Folder;
            _folderImporter.AddNewFolderAsync(FolderPath, nodeModel, SelectedImportImageActionType, SelectedOrganizeFoldersType, IsIncludeSubfolders).DontAwait();
        }
        /// <summary>
        /// Import is enabled only once a non-empty source path has been chosen and a target folder is selected.
        /// </summary>
        private bool ImportCommandCanExecute(Window window) => !FolderPath.IsNullOrEmpty() && SelectedFolder != null;
    }
}
