/*
 * Runs the export command: with an editor document current, it opens the export dialog for that
 * document; otherwise it defers to the base command.
 */
using System.Windows;
using Common.Core.Models.Files;
using Common.ExportDialog.ViewModels;
using Common.ExportDialog.Views;
using Luminar.Core.Containers;

namespace Luminar.Core.Models.Files
{
    public class LuminarFileExportModel : FileExportModel
    {
        private readonly LuminarContainer _container;

        public LuminarFileExportModel(LuminarContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// With no editor document current, the handler assigned to the command decides (the
        /// catalogue's export of its selected images).
        /// </summary>
        public override bool CanExecute()
        {
            // The conditional operator binds looser than &&, so the handler is used only when
            // there is no document and a handler exists. With a document, or with neither,
            // base.CanExecute decides.
            return _container.CurrentImageDocument == null && FunctionCanExecute != null ? FunctionCanExecute() : base.CanExecute();
        }

        public override void Execute()
        {
            var document = _container.CurrentImageDocument;
            if (document == null)
            {
                base.Execute();
            }
            else
            {
                var exportDialogView = new ExportDialogView();
                var exportViewModel = new ExportDialogViewModel(new LuminarExportInformationProvider(document));
                exportDialogView.DataContext = exportViewModel;
                // Owned by the main window and shown modally, so ShowDialog blocks until the
                // dialog closes.
                exportDialogView.Owner = Application.Current.MainWindow;
                exportDialogView.ShowDialog();
            }
        }
    }
}
