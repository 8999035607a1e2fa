using System.IO;
using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Creates and opens catalogues: a new catalogue's path chosen in a folder dialog, and the
    /// catalogue opened in place of the current one.
    /// </summary>
    public class CatalogOperationsManager
    {
        private readonly MainContainer _mainContainer;
        private readonly IDAMPathsProvider _pathsProvider;

        public CatalogOperationsManager(MainContainer mainContainer, IDAMPathsProvider pathsProvider)
        {
            _mainContainer = mainContainer;
            _pathsProvider = pathsProvider;
        }

        /// <summary>
        /// The file filter of the catalogues for an open dialog.
        /// </summary>
        public string LuminarCatalogFilter => $"*{_pathsProvider.DefaultDbExtension}|*{_pathsProvider.DefaultDbExtension}";

        /// <summary>
        /// The path of a new catalogue in the folder chosen; empty when the dialog was cancelled.
        /// </summary>
        public static string CreateCatalogPathUsingFolderDialog(IDAMPathsProvider pathsProvider)
        {
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog { InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) };
            return dialog.ShowDialog() == true ? pathsProvider.CreateDefaultDBCatalogFilePath(dialog.FolderName) : string.Empty;
        }

        /// <summary>
        /// The path of a new catalogue in a folder of the given name, in the place chosen in a
        /// save dialog that starts in initialDirectory; empty when the dialog was cancelled.
        /// </summary>
        public static string CreateCatalogPathUsingFolderDialog(string folderName, string initialDirectory)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { FileName = folderName, InitialDirectory = initialDirectory };
            return dialog.ShowDialog() == true ? Path.Combine(dialog.FileName, Path.GetFileName(dialog.FileName)) : string.Empty;
        }

        public string CreateCatalogPathUsingDefaultFolderDialog()
        {
            return CreateCatalogPathUsingFolderDialog(_pathsProvider);
        }

        /// <summary>
        /// Opens the catalogue at the path in place of the current one; one that is not there is
        /// created.
        /// </summary>
        public Task OpenCatalogAsync(string catalogFilePath)
        {
            return _mainContainer.ChangeCatalogAsync(Path.GetFullPath(catalogFilePath));
        }

        /// <summary>
        /// Opens a catalogue chosen in a file dialog; false when none was chosen or it did not open.
        /// </summary>
        public async Task<bool> OpenCatalogWithDialogAsync()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = LuminarCatalogFilter };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            await OpenCatalogAsync(dialog.FileName).ConfigureAwait(false);
            return _mainContainer.Current != null;
        }
    }
}
