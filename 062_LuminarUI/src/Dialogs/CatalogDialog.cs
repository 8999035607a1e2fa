/*
 * Shows the catalog-not-found window modally and returns the path of a catalog the user either
 * creates through a folder dialog or picks as an existing database file. It returns null when the
 * user quits or closes the window. Both choice handlers write a local that the method reads once
 * ShowDialog returns, and each closes the window only after a real choice.
 */
using System.Windows;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.Views.Dialogs;

namespace Luminar.UI.Dialogs
{
    public class CatalogDialog : ICatalogDialog
    {
        private readonly IDAMPathsProvider _pathsProvider;

        public CatalogDialog(IDAMPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
        }

        public string ShowCatalogWasNotFoundDialog(string catalogPath)
        {
            string newCatalogPath = null;
            var view = new CatalogWasNotFoundView();
            view.AutoBackupTextBlock.Text = string.Format("The catalog {0} was not found.".Translate(), catalogPath);
            view.QuitButton.Click += (s, e) => view.Close();
            view.CreateNewCatalogButton.Click += (s, e) =>
            {
                newCatalogPath = CatalogOperationsManager.CreateCatalogPathUsingFolderDialog(_pathsProvider);
                CloseIfChosen(view, newCatalogPath);
            };
            view.ChooseDifferentCatalogButton.Click += (s, e) =>
            {
                // Display text and pattern are the same, so only files with the default database
                // extension are listed.
                var dialog = new Microsoft.Win32.OpenFileDialog { Filter = $"*{_pathsProvider.DefaultDbExtension}|*{_pathsProvider.DefaultDbExtension}" };
                newCatalogPath = dialog.ShowDialog() == true ? dialog.FileName : null;
                CloseIfChosen(view, newCatalogPath);
            };

            view.ShowDialog();
            // An empty path is turned into null, so callers see a single no-choice value. For
            // example, the user cancels the file dialog and then presses Quit.
            return string.IsNullOrEmpty(newCatalogPath) ? null : newCatalogPath;
        }

        private static void CloseIfChosen(Window view, string path)
        {
            // A cancelled folder or file dialog leaves the choice open.
            if (!string.IsNullOrEmpty(path))
            {
                view.Close();
            }
        }
    }
}
