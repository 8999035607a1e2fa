/*
 * Imports folders into the catalogue through the node manager. A folder can be imported where it
 * lies, or the image and video files of a source folder can first be copied or moved into a target
 * folder in a chosen layout. Every import runs through ImportAsync, which gives it the current
 * cancellation token, counts the running imports and keeps the images manager's IsFoldersImporting
 * flag set while any are running. StopImport cancels the shared token source, and StartImport must
 * follow it; without that, later imports are handed a token that is already cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Enums.Import;
using Prism.Events;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Adds folders to the catalogue with their images: a folder chosen in a dialog or given, or
    /// the images of a folder copied or moved into one of the catalogue's folders first, laid out
    /// as asked. Stopping it stops the imports that run.
    /// </summary>
    public class FolderImporter : IFolderImporter
    {
        private readonly NodeManager _nodeManager;
        private readonly ImagesManager _imagesManager;
        private readonly IImageImportingManager _imageUpdatingManager;
        /// <summary>
        /// Shared by every import until StopImport cancels it. ImportAsync reads its Token once at
        /// the start, so replacing the source later does not reach imports already running.
        /// </summary>
        private CancellationTokenSource _importTokenSource = new CancellationTokenSource();
        /// <summary>
        /// The number of imports in flight, changed only through Interlocked so that overlapping
        /// imports keep it exact.
        /// </summary>
        private int _runningImports;

        public FolderImporter(NodeManager nodeManager, ImagesManager imagesManager, IImageImportingManager imageUpdatingManager, FileSystemManager fileSystemManager,
            DAMStorage storage, ITaskManager taskManager, IDialogCreator dialogCreator, IEventAggregator eventAggregator)
        {
            _nodeManager = nodeManager;
            _imagesManager = imagesManager;
            _imageUpdatingManager = imageUpdatingManager;
        }

        public void StartImport()
        {
            // The source is replaced only after it has been cancelled, so repeated calls without a
            // stop create no new source.
            if (_importTokenSource.IsCancellationRequested)
            {
                _importTokenSource = new CancellationTokenSource();
            }
        }

        public void StopImport()
        {
            _importTokenSource.Cancel();
        }

        public void AddNewFolderWithDialog(FolderNodeModel parent)
        {
            // ChooseFolder returns null when the dialog is dismissed, so nothing is added then.
            string path = ChooseFolder();
            if (!string.IsNullOrEmpty(path))
            {
                AddNewRefFolder(path, parent);
            }
        }

        /// <summary>
        /// Asks where the folder went and points it there: its images are found again.
        /// </summary>
        public void LocateFolderWithDialog(FolderNodeModel folderModel)
        {
            string path = ChooseFolder();
            if (!string.IsNullOrEmpty(path))
            {
                LocateFolder(folderModel, path);
            }
        }

        /// <summary>
        /// The folder moved to newPath with the folders in it: their paths follow, and their images
        /// whose files are there are no longer lost.
        /// </summary>
        public void LocateFolder(FolderNodeModel folderModel, string newPath)
        {
            // Read before the loop, because the first folder updated is folderModel itself and its
            // old root must still be known for the others.
            string oldPath = folderModel.Path;
            // A snapshot of the folder and every nested folder, with the folder itself first,
            // taken before any path changes.
            List<FolderNodeModel> folders = NodeManagerHelperFolders(folderModel).ToList();
            foreach (FolderNodeModel folder in folders)
            {
                // Each folder keeps its place relative to the old root: with old root C:\A, new
                // path D:\B and folder C:\A\x\y, the relative part x\y gives D:\B\x\y.
                folder.FolderPathModel.UpdatePath(Path.Combine(newPath, Path.GetRelativePath(oldPath, folder.Path)).TrimEnd(Path.DirectorySeparatorChar));
                folder.FolderPathModel.Save();
            }
            List<IDAMImageModel> images = folderModel.GetAllImages().ToList();
            // Every image in the subtree is checked against its new location: images whose file
            // exists lose the lost mark, the rest get it. SetImagesLostAttribute skips images
            // already in that state.
            _imagesManager.SetImagesLostAttribute(images.Where(x => x.GetIsImageExist()).ToList(), false);
            _imagesManager.SetImagesLostAttribute(images.Where(x => !x.GetIsImageExist()).ToList(), true);
        }

        public void AddNewRefFolder(string path, FolderNodeModel parents)
        {
            // The returned task is not awaited here, so the caller gets no completion or result.
            AddSilentNewFolderAsync(path, parents).DontAwaitLogError();
        }

        public async Task AddSilentNewFolderAsync(string path, FolderNodeModel parent)
        {
            // Imports the folder where it lies; the true argument takes the place of
            // IncludeSubfolders used elsewhere, so subfolders are included.
            await ImportAsync(token => _nodeManager.ImportFolderAsync(path, parent, true, token)).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies or moves the images of sourcePath (and of the folders in it, when asked) into
        /// the folder, laid out as asked, then imports them.
        /// </summary>
        public async Task AddNewFolderAsync(string sourcePath, FolderNodeModel folderModel, ImportImageActionType importType, OrganizeFoldersType organizeType,
            bool includeSubfolders)
        {
            await ImportAsync(async token =>
            {
                SearchOption searchOption = includeSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // Only files that ImageFileTypes or VideoFileTypes accept by name are moved or
                // copied; every other file stays in the source.
                foreach (string file in Directory.EnumerateFiles(sourcePath, "*", searchOption).Where(x => ImageFileTypes.CheckFileName(x) || VideoFileTypes.CheckFileName(x)))
                {
                    // Checked once per file, so a stop leaves the files already transferred in the
                    // target and the rest in the source; ImportAsync then returns null.
                    token.ThrowIfCancellationRequested();
                    string destinationFolder = GetDestinationFolder(sourcePath, file, folderModel.Path, organizeType);
                    Directory.CreateDirectory(destinationFolder);
                    // A name clash never overwrites a file: GetFreePath picks a free numbered name
                    // instead.
                    string destination = GetFreePath(Path.Combine(destinationFolder, Path.GetFileName(file)));
                    if (importType == ImportImageActionType.MoveImages)
                    {
                        File.Move(file, destination);
                    }
                    else
                    {
                        File.Copy(file, destination);
                    }
                }
                // After the transfer, the target folder is imported from its own path under its
                // parent, with subfolders, so any date or structure folders just created are
                // covered.
                return await _nodeManager.ImportFolderAsync(folderModel.Path, folderModel.Parent as FolderNodeModel, true, token).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        public async Task<FolderNodeModel> AddNewFolderAsync(IEnumerable<AddFolderParameters> parameters, ProgressReporter progressReporter)
        {
            // The parameters are imported one after another. The result is the folder of the last
            // one, which is null for an empty sequence or when the last import was stopped.
            FolderNodeModel folder = null;
            foreach (AddFolderParameters parameter in parameters)
            {
                folder = await ImportAsync(token => _nodeManager.ImportFolderAsync(parameter.Path, parameter.Parent, parameter.IncludeSubfolders, token, progressReporter))
                    .ConfigureAwait(false);
            }
            return folder;
        }

        /// <summary>
        /// Runs an import; the metadata of the images waits while folders are imported.
        /// </summary>
        private async Task<FolderNodeModel> ImportAsync(Func<CancellationToken, Task<FolderNodeModel>> import)
        {
            CancellationToken token = _importTokenSource.Token;
            // The flag is set on every start and worked out again from the counter on every
            // finish. With two imports running, the first to end brings the count to 1 and the
            // flag stays true; the second brings it to 0 and clears it.
            Interlocked.Increment(ref _runningImports);
            _imagesManager.IsFoldersImporting = true;
            try
            {
                return await import(token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Log.Info("The import was stopped.");
                return null;
            }
            finally
            {
                _imagesManager.IsFoldersImporting = Interlocked.Decrement(ref _runningImports) > 0;
            }
        }

        private static string GetDestinationFolder(string sourcePath, string file, string targetPath, OrganizeFoldersType organizeType)
        {
            // The file's last write time, in local time, decides the date folders.
            DateTime date = File.GetLastWriteTime(file);
            // With target T, source S and file S\a\b.jpg: KeepExistingFileStructure gives T\a,
            // YearMonthDay gives T\year\month\day and YearMonth gives T\year\month, both from the
            // write time with two-digit month and day; any other type gives T itself.
            return organizeType switch
            {
                OrganizeFoldersType.KeepExistingFileStructure => Path.Combine(targetPath, Path.GetRelativePath(sourcePath, Path.GetDirectoryName(file))),
                OrganizeFoldersType.YearMonthDay => Path.Combine(targetPath, date.ToString("yyyy"), date.ToString("MM"), date.ToString("dd")),
                OrganizeFoldersType.YearMonth => Path.Combine(targetPath, date.ToString("yyyy"), date.ToString("MM")),
                _ => targetPath
            };
        }

        /// <summary>
        /// The path, or the path with a number added when a file is there already.
        /// </summary>
        private static string GetFreePath(string path)
        {
            string directory = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string free = path;
            // Numbers start at 1 and rise until no file has that name: if photo.jpg is taken, the
            // result is "photo 1.jpg", and if that is also taken, "photo 2.jpg".
            for (int i = 1; File.Exists(free); i++)
            {
                free = Path.Combine(directory, $"{name} {i}{extension}");
            }
            return free;
        }

        private static IEnumerable<FolderNodeModel> NodeManagerHelperFolders(FolderNodeModel folder)
        {
            // A pre-order walk, so each folder comes before the folders nested in it.
            return folder.Children.OfType<FolderNodeModel>().SelectMany(NodeManagerHelperFolders).Prepend(folder);
        }

        private static string ChooseFolder()
        {
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as a choice;
            // cancelling gives null.
            return dialog.ShowDialog() == true ? dialog.FolderName : null;
        }
    }
}
