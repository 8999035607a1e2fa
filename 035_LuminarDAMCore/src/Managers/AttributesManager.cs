/*
 * The constructor fetches the attributes command set from the shared command mediator and assigns
 * a delegate to each command, so the manager must be built once before those commands can act.
 * Every delegate calls GetImages when it runs, so it acts on the selection at that moment. Calls
 * that go through the current catalogue use a null-conditional and do nothing when no catalogue is
 * open. Flag and colour changes call the image models directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Infrastructure.Common.Extensions;
using Common.Files.Helpers;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Handles the attributes commands of the menus, shortcuts and panels: rating, flag, colour
    /// label, trash, virtual copies, lost edits and the file's folder, for the gallery's selected images (the current image
    /// when none is selected), in the current catalogue.
    /// </summary>
    public class AttributesManager
    {
        private readonly MainContainer _mainContainer;
        private readonly GalleryManager _galleryManager;

        public AttributesManager(MainContainer mainContainer, GalleryManager galleryManager)
        {
            _mainContainer = mainContainer;
            _galleryManager = galleryManager;

            AttributesCommandManager commands = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>().AttributesCommands;
            commands.SetRating.ActionExecute = rating => _mainContainer.Current?.ImagesManager.SetImagesRatingAttribute(GetImages(), rating, true);
            commands.SetFlag.ActionExecute = flag => GetImages().ForEach(x => x.SetImageFlag(flag));
            // The WithoutSelection variants act only on the image carried in the arguments and
            // ignore the gallery selection.
            commands.SetRatingWithoutSelection.ActionExecute = args => _mainContainer.Current?.ImagesManager.SetImagesRatingAttribute(new List<IDAMImageModel> { args.Image }, args.Rating, true);
            commands.SetFlagWithoutSelection.ActionExecute = args => args.Image.SetImageFlag(args.Flag);
            commands.SetColor.ActionExecute = color => GetImages().ForEach(x => x.SetColorType(color));
            commands.MoveToTrash.ActionExecute = () => _mainContainer.Current?.ImagesManager.SetImagesTrashedAttribute(GetImages(), true, true);
            commands.RecoverFromTrash.ActionExecute = () => _mainContainer.Current?.ImagesManager.SetImagesTrashedAttribute(GetImages(), false, true);
            // Only images already marked trashed are removed; untrashed ones in the selection are
            // left alone.
            commands.DeleteFromTrash.ActionExecute = () => _mainContainer.Current?.ImagesManager.RemoveImagesFromCatalogImmediately(GetImages().Where(x => x.IsTrashed).ToList());
            commands.ShowInExplorer.ActionExecute = ShowInExplorer;
            // The task is not awaited: it is handed to DontAwaitLogError and the command returns
            // at once.
            commands.CreateVirtualCopyCommand.ActionExecute = () => _mainContainer.Current?.ImagesManager.CreateVirtualCopiesAsync(GetImages()).DontAwaitLogError();
            commands.DeleteFromLostEdits.ActionExecute = () => _mainContainer.Current?.LostEditsManger.RemoveImages(GetImages());
            commands.LocateImageWithNewFolder.ActionExecute = LocateImageWithNewFolder;
        }

        private List<IDAMImageModel> GetImages()
        {
            // For example, three multiselected images give those three; no selection with a
            // current image X gives [X]; neither gives an empty list, which the commands pass on
            // as it is.
            List<IDAMImageModel> images = _galleryManager.GetMultiselectedImageModels();
            if (images.Count == 0 && _galleryManager.CurrentSelectedModel != null)
            {
                images.Add(_galleryManager.CurrentSelectedModel);
            }

            return images;
        }

        /// <summary>
        /// Asks where the selected image's folder went and points the folder there.
        /// </summary>
        private void LocateImageWithNewFolder()
        {
            string path = _galleryManager.CurrentSelectedModel?.GetImagePath();
            // Acts only when an image is current, a catalogue is open and its node manager is a
            // NodeManager; otherwise nothing happens.
            if (path != null && _mainContainer.Current?.NodeManager is NodeManager nodeManager)
            {
                // The folder is looked up by the image's directory, and a folder not in the
                // catalogue ends the command quietly.
                FolderNodeModel folder = nodeManager.FindFolder(Path.GetDirectoryName(path));
                if (folder != null)
                {
                    _mainContainer.Current.FolderImporter.LocateFolderWithDialog(folder);
                }
            }
        }

        private void ShowInExplorer()
        {
            // Only one file is shown: the current image, or else the first of the selection.
            IDAMImageModel image = _galleryManager.CurrentSelectedModel ?? GetImages().FirstOrDefault();
            if (image != null)
            {
                FileSystemHelper.FileSelect(image.GetImagePath());
            }
        }
    }
}
