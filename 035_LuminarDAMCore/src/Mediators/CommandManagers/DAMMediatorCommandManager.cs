using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Luminar.DAM.Core.Mediators.CommandManagers
{
    /// <summary>
    /// Handles the catalogue's undo and redo (its operation history) and its file commands: images
    /// chosen in the open dialog or dragged in are opened, and a catalogue from the history is opened;
    /// the gallery's moves and selection commands, which the gallery carries out through GalleryManager;
    /// the file command Open, which opens the gallery's selected image in the editor; and the folder
    /// commands, which add a folder (chosen, given or dragged in) to the current catalogue through its
    /// folder importer, or find a missing one again.
    /// </summary>
    public class DAMMediatorCommandManager
    {
        private readonly MainContainer _container;
        private readonly OpenImagesModel _openImagesModel;
        private readonly IDialogCreator _dialogCreator;
        private readonly DAMLoader _loader;
        private readonly NodeCommandManager _nodeCommands;

        public DAMMediatorCommandManager(MainContainer container, OpenImagesModel openImagesModel, IDialogCreator dialogCreator, DAMLoader loader)
        {
            _container = container;
            _openImagesModel = openImagesModel;
            _dialogCreator = dialogCreator;
            _loader = loader;

            IDAMCommandMediatorContainer mediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            _nodeCommands = mediator.NodeCommands;
            mediator.DamHistoryCommands.Undo.ActionExecute = () => _container.Current.OperationManager.Undo();
            mediator.DamHistoryCommands.Undo.FunctionCanExecute = () => _container.Current?.OperationManager?.CanUndo() == true;
            mediator.DamHistoryCommands.Redo.ActionExecute = () => _container.Current.OperationManager.Redo();
            mediator.DamHistoryCommands.Redo.FunctionCanExecute = () => _container.Current?.OperationManager?.CanRedo() == true;
            mediator.DamFilesCommands.OpenImages.ActionExecute = OpenImagesExecute;
            mediator.DamFilesCommands.OpenDraggedImages.ActionExecute = OpenImages;
            mediator.NodeCommands.AddRefFolder.ActionExecute = parent => _container.Current?.FolderImporter.AddNewFolderWithDialog(parent);
            mediator.NodeCommands.AddRefFolderByPath.ActionExecute = path => _container.Current?.FolderImporter.AddNewRefFolder(path, null);
            mediator.NodeCommands.LocateFolder.ActionExecute = folder => _container.Current?.FolderImporter.LocateFolderWithDialog(folder);
            mediator.DamFilesCommands.OpenCatalogFromHistory.ActionExecute = path => _container.Current.CatalogOperationsManager.OpenCatalogAsync(path).DontAwait();
            // The gallery carries out its moves and selections on the images it shows (GalleryViewModel).
            mediator.GalleryCommands.SelectAll.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectAllImages();
            mediator.GalleryCommands.DeselectAll.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().DeselectAllImages();
            mediator.GalleryCommands.NavigateToPreviousImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectPreviousImage();
            mediator.GalleryCommands.NavigateToNextImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectNextImage();
            mediator.GalleryCommands.NavigateToUpperImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectUpperImage();
            mediator.GalleryCommands.NavigateToLowerImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectLowerImage();
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Open.ActionExecute = OpenSelectedImage;
        }

        private void OpenSelectedImage()
        {
            if (_loader.LoadSelectedImage())
            {
                _openImagesModel.NavigateToDevelop();
            }
        }

        private void OpenImagesExecute()
        {
            IOpenDialog dialog = _dialogCreator.CreateMultiOpenFileDialog(ImageFileTypes.GetExtensionFilterForOpenFileDialog());
            if (dialog.ShowDialog() == true)
            {
                OpenImages(new List<string>(dialog.FileNames));
            }
        }

        /// <summary>
        /// The files come in as images; a folder among them (dragged in) is added with its images.
        /// </summary>
        private void OpenImages(List<string> paths)
        {
            foreach (string folder in paths.Where(Directory.Exists))
            {
                _nodeCommands.AddRefFolderByPath.Execute(folder);
            }
            _openImagesModel.OpenImagesAsync(paths).DontAwait();
        }
    }
}
