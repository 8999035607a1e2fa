using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Luminar.DAM.Core.Interfaces.Managers;
using Prism.Events;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Luminar.DAM.Core.Mediators.CommandManagers
{
    /// <summary>
    /// Handles undo and redo and the image commands' turns and flips: while a tool's own history
    /// (erase, clone and stamp, luminosity, colour range, the generative tools') is started and
    /// has a step to undo (redo), undo (redo) steps that history; otherwise in the editor (an image open
    /// and the right panel not the library's) the edited image's steps and the composer's crop, in
    /// the catalogue its operation history and the selected images' states. After an undo of the
    /// image's (the catalogue's) history, redo steps that history first while it can redo. A mask
    /// gradient still waiting for its step is added to the image's history before either. Also its file commands:
    /// images chosen in the open dialog or dragged in are opened, and a catalogue from the history is opened;
    /// the gallery's moves and selection commands, which the gallery carries out through GalleryManager;
    /// the file command Open, which opens the gallery's selected image in the editor (a video in the
    /// video view); the node commands; and the folder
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
        private readonly IImageOperationManager _imageOperations;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IFlipRotateImageManager _flipRotateImageManager;
        private readonly ActionHistoryManager[] _toolHistories;
        private readonly Common.Core.Interfaces.ILocalOperationManager _localOperations;
        private readonly Common.Core.Interfaces.IBrushHistoryManager _brushHistory;
        private bool _isLibraryShown = true;
        private bool _isHistoryUndoneLast;

        public DAMMediatorCommandManager(MainContainer container, OpenImagesModel openImagesModel, IDialogCreator dialogCreator, DAMLoader loader,
            IImageOperationManager imageOperations, IImageComposerStorage composerStorage, IFlipRotateImageManager flipRotateImageManager,
            EraseHistoryManager eraseHistory, CloneHistoryManager cloneHistory, LuminosityHistoryManager luminosityHistory,
            ColorMaskHistoryManager colorMaskHistory, Common.Core.Interfaces.ILocalOperationManager localOperations,
            Common.Core.Interfaces.IBrushHistoryManager brushHistory = null)
        {
            _container = container;
            _openImagesModel = openImagesModel;
            _dialogCreator = dialogCreator;
            _loader = loader;
            _imageOperations = imageOperations;
            _composerStorage = composerStorage;
            _flipRotateImageManager = flipRotateImageManager;
            _toolHistories = new ActionHistoryManager[] { eraseHistory, cloneHistory, luminosityHistory, colorMaskHistory };
            _localOperations = localOperations;
            _brushHistory = brushHistory;
            // New work in a tool's own history drops the image's undone steps, as a new image step does.
            Array.ForEach(_toolHistories, history => history.StepRecorded += _imageOperations.DropUndoneSteps);
            _localOperations.StepRecorded += _imageOperations.DropUndoneSteps;
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
                .Subscribe(panel => _isLibraryShown = panel == NavigationToViewRightPanelEnum.Library, ThreadOption.PublisherThread, true);

            IDAMCommandMediatorContainer mediator = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            _nodeCommands = mediator.NodeCommands;
            mediator.DamHistoryCommands.Undo.ActionExecute = () =>
            {
                _brushHistory?.AddPendingOperation();
                _isHistoryUndoneLast = !_localOperations.CanUndo && !_toolHistories.Any(history => history.CanUndo);
                if (_localOperations.CanUndo) _localOperations.Undo();
                else if (_toolHistories.FirstOrDefault(history => history.CanUndo) is { } toolHistory) toolHistory.Undo();
                else if (GetEditedComposer() != null) _imageOperations.Undo().DontAwait();
                else _container.Current.OperationManager.Undo();
            };
            mediator.DamHistoryCommands.Undo.FunctionCanExecute = () => _brushHistory?.HasPendingOperation == true ||
                _localOperations.CanUndo || _toolHistories.Any(history => history.CanUndo) ||
                (GetEditedComposer() != null ? _imageOperations.CanUndo() : _container.Current?.OperationManager?.CanUndo() == true);
            mediator.DamHistoryCommands.Redo.ActionExecute = () =>
            {
                _brushHistory?.AddPendingOperation();
                bool isHistoryFirst = _isHistoryUndoneLast && (GetEditedComposer() != null ? _imageOperations.CanRedo() : _container.Current?.OperationManager?.CanRedo() == true);
                if (!isHistoryFirst && _localOperations.CanRedo) _localOperations.Redo();
                else if (!isHistoryFirst && _toolHistories.FirstOrDefault(history => history.CanRedo) is { } toolHistory) toolHistory.Redo();
                else if (GetEditedComposer() != null) _imageOperations.Redo().DontAwait();
                else _container.Current.OperationManager.Redo();
            };
            mediator.DamHistoryCommands.Redo.FunctionCanExecute = () => _localOperations.CanRedo || _toolHistories.Any(history => history.CanRedo) ||
                (GetEditedComposer() != null ? _imageOperations.CanRedo() : _container.Current?.OperationManager?.CanRedo() == true);
            ImageCommandManager imageCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ImageCommands;
            imageCommands.RotateLeft.ActionExecute = () => Turn(crop => TurnCrop(crop, -1), _flipRotateImageManager.RotateLeft);
            imageCommands.RotateRight.ActionExecute = () => Turn(crop => TurnCrop(crop, 1), _flipRotateImageManager.RotateRight);
            imageCommands.FlipHorizontal.ActionExecute = () => Turn(crop => { crop.FlipH = !crop.FlipH; return crop; }, _flipRotateImageManager.FlipHorizontal);
            imageCommands.FlipVertical.ActionExecute = () => Turn(crop => { crop.FlipV = !crop.FlipV; return crop; }, _flipRotateImageManager.FlipVertical);
            mediator.DamFilesCommands.OpenImages.ActionExecute = OpenImagesExecute;
            mediator.DamFilesCommands.OpenDraggedImages.ActionExecute = OpenImages;
            mediator.NodeCommands.AddRefFolder.ActionExecute = parent => _container.Current?.FolderImporter.AddNewFolderWithDialog(parent);
            mediator.NodeCommands.AddRefFolderByPath.ActionExecute = path => _container.Current?.FolderImporter.AddNewRefFolder(path, null);
            mediator.NodeCommands.LocateFolder.ActionExecute = folder => _container.Current?.FolderImporter.LocateFolderWithDialog(folder);
            mediator.NodeCommands.CreateCollection.ActionExecute = images => CreateCollectionAsync(images ?? GetSelectedImages()).DontAwaitLogError();
            mediator.NodeCommands.CreateCollection.FunctionCanExecute = _ => _container.Current?.NodeManager != null;
            mediator.NodeCommands.RemoveFromCollection.ActionExecute = images =>
                (_container.Current?.NodeManager.CurrentNode as CollectionNodeModel)?.UnbindImagesFromNode(GetImagesOrSelected(images));
            mediator.NodeCommands.RemoveFromOpenedImages.ActionExecute = RemoveFromOpenedImages;
            mediator.NodeCommands.CreateSubFolder.ActionExecute = CreateSubFolder;
            mediator.NodeCommands.CreateSubFolder.FunctionCanExecute = () => GetCurrentFolder() is { IsAccessible: true };
            mediator.NodeCommands.GoToFolder.ActionExecute = GoToFolder;
            mediator.NodeCommands.GoToDayNode.ActionExecute = GoToDayNode;
            mediator.DamFilesCommands.OpenCatalogFromHistory.ActionExecute = path => _container.Current.CatalogOperationsManager.OpenCatalogAsync(path).DontAwait();
            // The signed-in user's cloud catalogue, opened beside the local one.
            mediator.DamFilesCommands.OpenCloudCatalog.ActionExecute = _ => _container.LoadCloudCatalogAsync().DontAwaitLogError();
            // The gallery carries out its moves and selections on the images it shows (GalleryViewModel).
            mediator.GalleryCommands.SelectAll.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectAllImages();
            mediator.GalleryCommands.DeselectAll.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().DeselectAllImages();
            mediator.GalleryCommands.NavigateToPreviousImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectPreviousImage();
            mediator.GalleryCommands.NavigateToNextImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectNextImage();
            mediator.GalleryCommands.NavigateToUpperImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectUpperImage();
            mediator.GalleryCommands.NavigateToLowerImage.ActionExecute = () => IOContainer.Instance.Resolve<GalleryManager>().SelectLowerImage();
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Open.ActionExecute = OpenSelectedImage;
        }

        /// <summary>
        /// The composer of the image being edited: none while the library is shown.
        /// </summary>
        private IImageComposer GetEditedComposer() => _isLibraryShown ? null : _composerStorage.CurrentImageComposer;

        /// <summary>
        /// In the editor the image's crop is turned through the composer, as one step of its
        /// history; in the catalogue the selected images (the current one when none is) get a
        /// state turned so.
        /// </summary>
        private void Turn(Func<ICropAdjustment, ICropAdjustment> turn, Func<IList<IDAMImageModel>, Task> turnInCatalogue)
        {
            IImageComposer composer = GetEditedComposer();
            if (composer == null)
            {
                turnInCatalogue(GetSelectedImages()).DontAwait();
                return;
            }

            ICropAdjustment before = composer.GetFinalCropDescription();
            ICropAdjustment after = turn(before.Copy());
            Task SetCrop(ICropAdjustment crop)
            {
                composer.SetCropDescription(crop.Copy());
                return Task.CompletedTask;
            }

            _imageOperations.RecordAction(() => SetCrop(after), () => SetCrop(before));
        }

        /// <summary>
        /// A quarter turn of the image as shown (right for 1, left for -1): the crop's angle turns
        /// and its sides swap about its centre. The flips come after the turn, so after a single
        /// flip the angle turns the other way round.
        /// </summary>
        private static ICropAdjustment TurnCrop(ICropAdjustment crop, int quarterTurns)
        {
            if (crop.FlipH != crop.FlipV)
            {
                quarterTurns = -quarterTurns;
            }

            var center = new IntPoint(crop.CropLocation.X + crop.CropSize.Width / 2, crop.CropLocation.Y + crop.CropSize.Height / 2);
            crop.CropAngle = ((crop.CropAngle + quarterTurns * 90) % 360 + 540) % 360 - 180;
            crop.CropSize = new IntSize(crop.CropSize.Height, crop.CropSize.Width);
            crop.CropCenter = center;
            crop.CropLocation = new IntPoint(center.X - crop.CropSize.Width / 2, center.Y - crop.CropSize.Height / 2);
            return crop;
        }

        private static List<IDAMImageModel> GetSelectedImages()
        {
            GalleryManager gallery = IOContainer.Instance.Resolve<GalleryManager>();
            List<IDAMImageModel> images = gallery.GetMultiselectedImageModels();
            if (images.Count == 0 && gallery.CurrentSelectedModel != null)
            {
                images.Add(gallery.CurrentSelectedModel);
            }
            return images;
        }

        private static List<IDAMImageModel> GetImagesOrSelected(List<IDAMImageModel> images)
        {
            return images is { Count: > 0 } ? images : GetSelectedImages();
        }

        /// <summary>
        /// A new album among the first albums, holding the images given.
        /// </summary>
        private async Task CreateCollectionAsync(List<IDAMImageModel> images)
        {
            CollectionNodeModel album = _container.Current?.NodeManager.RootCollection.CreateChildCollection("Album");
            if (album != null)
            {
                await album.BindImagesToNodeAsync(images).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The images leave the opened images' node; they stay in the catalogue.
        /// </summary>
        private void RemoveFromOpenedImages(List<IDAMImageModel> images)
        {
            if (_container.Current?.NodeManager.CurrentNode is SmartFilterModel
                { SmartFilterType: DefaultSmartFiltersEnum.OpenedImages or DefaultSmartFiltersEnum.SingleImagesEdits } node)
            {
                node.RemoveImagesFromNode(GetImagesOrSelected(images));
            }
        }

        private FolderNodeModel GetCurrentFolder()
        {
            return _container.Current?.NodeManager?.CurrentNode as FolderNodeModel;
        }

        /// <summary>
        /// A new folder on disk inside the selected folder, named apart from the folders there,
        /// added to the catalogue.
        /// </summary>
        private void CreateSubFolder()
        {
            FolderNodeModel parent = GetCurrentFolder();
            if (parent?.Path == null || _container.Current.NodeManager is not NodeManager nodeManager)
            {
                return;
            }
            string name = UniqueNamingHelper.GetUniqueName("New Folder", Directory.GetDirectories(parent.Path).Select(Path.GetFileName));
            string path = Directory.CreateDirectory(Path.Combine(parent.Path, name)).FullName;
            nodeManager.AddFolder(path, parent);
        }

        /// <summary>
        /// Shows the folder of the selected image.
        /// </summary>
        private void GoToFolder()
        {
            string path = IOContainer.Instance.Resolve<GalleryManager>().CurrentSelectedModel?.GetImagePath();
            if (path != null && _container.Current?.NodeManager is NodeManager nodeManager)
            {
                nodeManager.NodeNavigator.SetCurrentNode(nodeManager.FindFolder(Path.GetDirectoryName(path)));
            }
        }

        /// <summary>
        /// Shows the images of the catalogue captured on the selected image's day.
        /// </summary>
        private void GoToDayNode()
        {
            IDAMImageModel image = IOContainer.Instance.Resolve<GalleryManager>().CurrentSelectedModel;
            LuminarContainer catalogue = _container.Current;
            if (image == null || catalogue?.NodeManager == null)
            {
                return;
            }
            var day = new CalendarNodeModel(CalendarNodeModelType.Day, image.ImageAttributesModel.GetImageDateTime(), null, catalogue.NodeManager,
                catalogue.ContainerEventManager);
            day.AddChildImageModels(catalogue.Storage.ImageCache.GetAll().Where(x => !x.IsRemoved));
            catalogue.NodeManager.NodeNavigator.SetCurrentNode(day);
        }

        /// <summary>
        /// A selected video is played; an image is opened in the editor.
        /// </summary>
        private void OpenSelectedImage()
        {
            if (IOContainer.Instance.Resolve<GalleryManager>().CurrentSelectedModel is { IsVideo: true })
            {
                _openImagesModel.NavigateToVideo();
            }
            else if (_loader.LoadSelectedImage())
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
