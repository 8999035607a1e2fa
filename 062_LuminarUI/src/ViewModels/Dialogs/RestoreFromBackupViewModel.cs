/*
 * Backs a dialog that restores a catalog from one of its backups. A catalog path comes either from
 * the constructor or from a file dialog. For that catalog it lists the backups found in the
 * catalog's backup folder, newest first, in BackupModels. Each button fills
 * RestoreFromBackupDialogResult with the catalog path, the chosen backup path or neither, together
 * with the button pressed, and then invokes Close. Closing any other way leaves the Cancel result
 * with null paths.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Structures.Dialog;
using Common.MVVM;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Backup;
using Luminar.DAM.Infrastructure.Interfaces;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs
{
    public class RestoreFromBackupViewModel : ObservableItem
    {
        private readonly CatalogOperationsManager _catalogOperationsManager;
        private readonly IDAMPathsProvider _pathsProvider;

        private string _pathToFile;
        private IBackupModel _selectedBackupFile;

        private DelegateCommand _openCatalogCommand;
        private DelegateCommand _restoreCommand;
        private DelegateCommand _createCatalogCommand;
        private DelegateCommand _chooseCatalogCommand;

        public Action Close { get; set; }

        public string PathToFile
        {
            get => _pathToFile;
            set => SetProperty(ref _pathToFile, value);
        }

        public IBackupModel SelectedBackupFile
        {
            get => _selectedBackupFile;
            set => SetProperty(ref _selectedBackupFile, value);
        }

        /// <summary>
        /// Stays at Cancel with both paths null unless a button handler replaces it before closing.
        /// </summary>
        public RestoreFromBackupDialogResult RestoreFromBackupDialogResult { get; private set; } =
            new RestoreFromBackupDialogResult(null, null, RestoreFromBackupDialogButton.Cancel);


        public DelegateCommand OpenCatalogCommand =>
            _openCatalogCommand ?? (_openCatalogCommand = new DelegateCommand(OnOpenCatalogExecute));

        public DelegateCommand RestoreCommand =>
            _restoreCommand ?? (_restoreCommand = new DelegateCommand(OnRestoreFromBackupExecute));

        public DelegateCommand ChooseCatalogCommand =>
            _chooseCatalogCommand ?? (_chooseCatalogCommand = new DelegateCommand(OnChooseCatalogExecuteAsync));

        public DelegateCommand CreateCatalogCommand =>
            _createCatalogCommand ?? (_createCatalogCommand = new DelegateCommand(OnCreateCatalogPathExecuteAsync));

        public ObservableCollection<IBackupModel> BackupModels { get; set; } =
            new ObservableCollection<IBackupModel>();

        public RestoreFromBackupViewModel(
            IDAMPathsProvider pathsProvider,
            CatalogOperationsManager catalogOperationsManager,
            string catalogFilePath
        )
        {
            _catalogOperationsManager = catalogOperationsManager;
            _pathsProvider = pathsProvider;
            // The field is set directly, so no change notification fires during construction. A
            // null or empty path leaves the backup list empty.
            if (!string.IsNullOrEmpty(catalogFilePath))
            {
                _pathToFile = catalogFilePath;
                AddBackupFilesFromCatalog(catalogFilePath);
            }
        }

        private void OnOpenCatalogExecute()
        {
            RestoreFromBackupDialogResult =
                new RestoreFromBackupDialogResult(PathToFile, null, RestoreFromBackupDialogButton.OpenCatalog);
            Close?.Invoke();
        }

        private void OnChooseCatalogExecuteAsync()
        {
            AddCatalogFileAndBackupFiles();
        }

        private void OnCreateCatalogPathExecuteAsync()
        {
            RestoreFromBackupDialogResult =
                new RestoreFromBackupDialogResult(null, null, RestoreFromBackupDialogButton.New);
            Close?.Invoke();
        }

        private void OnRestoreFromBackupExecute()
        {
            // A backup must be selected first: with SelectedBackupFile null, reading FullPath
            // throws NullReferenceException before Close runs.
            RestoreFromBackupDialogResult = new RestoreFromBackupDialogResult(PathToFile, SelectedBackupFile.FullPath,
                RestoreFromBackupDialogButton.Restore);
            Close?.Invoke();
        }

        /// <summary>
        /// The list is cleared first, so it only ever shows the backups of the most recent catalog.
        /// The backup folder is derived from the catalog file's directory, and files are filtered
        /// by the backup extension from the paths provider.
        /// </summary>
        private void AddBackupFilesFromCatalog(string path)
        {
            try
            {
                BackupModels.Clear();
                var fileInfo = new FileInfo(path);
                var files = BackupHelper.GetFilesBackups(BackupHelper.GetBackupDirectoryPath(fileInfo.DirectoryName),
                        _pathsProvider.LuminarBackupExtension)
                    .OrderByDescending(x => x.CreationDate).ToList();
                foreach (var file in files)
                {
                    BackupModels.Add(file);
                }
            }
            catch (Exception e)
            {
                // The failure is logged and not rethrown. Because the results are collected with
                // ToList before any are added, a failed lookup leaves the list empty and the
                // dialog stays open.
                Log.Error(e);
            }
        }

        /// <summary>
        /// Only an OK result changes PathToFile and reloads the backups; cancelling the picker
        /// leaves both as they were.
        /// </summary>
        private void AddCatalogFileAndBackupFiles()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = _catalogOperationsManager.LuminarCatalogFilter
            };
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var path = openFileDialog.FileName;
                PathToFile = path;
                AddBackupFilesFromCatalog(path);
            }
        }
    }
}
