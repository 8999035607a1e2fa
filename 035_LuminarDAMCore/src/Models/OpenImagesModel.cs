/*
 * Takes file paths, keeps the ones that exist, and imports them folder by folder into the current
 * catalogue. It then returns and selects the catalogue images whose paths match those inputs. The
 * other members hand off to other parts of the program: the tutorial navigator, a message box for
 * unsupported files, and the navigation manager for switching modules.
 * OpenSmartObjectDocumentAsync reuses the import path with one image and one document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Enums;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Nodes;
using Unity;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// Opens image files given by path (the program's arguments, the open dialog, a drop, a protocol
    /// activation): each file's folder joins the catalogue, the files come in as its images, and the
    /// first of them is selected.
    /// </summary>
    public class OpenImagesModel
    {
        private readonly MainContainer _container;
        private readonly GalleryManager _galleryManager;
        private readonly INavigationManager _navigationManager;
        private readonly IDialogCreator _dialogCreator;

        public OpenImagesModel(MainContainer container, GalleryManager galleryManager, INavigationManager navigationManager, IDialogCreator dialogCreator)
        {
            _container = container;
            _galleryManager = galleryManager;
            _navigationManager = navigationManager;
            _dialogCreator = dialogCreator;
        }

        /// <summary>
        /// The catalogue's images of the files given that exist; none when no catalogue is open.
        /// </summary>
        public async Task<IReadOnlyCollection<IDAMImageModel>> OpenImagesAsync(IEnumerable<string> imagePaths, IEnumerable<string> documentPaths = null)
        {
            LuminarContainer current = _container.Current;
            // The method returns an empty result and imports nothing in three cases: there is no
            // current container, its NodeManager is null, or its NodeManager is not of the
            // concrete NodeManager type.
            if (current?.NodeManager is not NodeManager nodeManager)
            {
                return Array.Empty<IDAMImageModel>();
            }
            // Each path is tagged as an image or a document so that both kinds can share one
            // grouping. Paths that fail File.Exists are dropped without notice. ToList runs that
            // check once per path. Duplicate paths are kept and passed on twice.
            var files = imagePaths.OrEmptyIfNull().Select(x => (Path: x, IsDocument: false))
                .Concat(documentPaths.OrEmptyIfNull().Select(x => (Path: x, IsDocument: true)))
                .Where(x => File.Exists(x.Path)).Select(x => (File: new FileInfo(x.Path), x.IsDocument)).ToList();
            var opened = new List<IDAMImageModel>();
            // Directories are compared without regard to case, so C:\A\x.jpg and c:\a\y.jpg form
            // one group and get one import call. Files under C:\A and D:\B give two iterations.
            foreach (var directoryFiles in files.GroupBy(x => x.File.DirectoryName, StringComparer.OrdinalIgnoreCase))
            {
                FolderNodeModel folder = nodeManager.FindFolder(directoryFiles.Key) ?? nodeManager.AddFolder(directoryFiles.Key, nodeManager.RootFolder);
                // ConfigureAwait(false) lets the rest of the method, including SelectImage below,
                // continue on a thread other than the caller's. CancellationToken.None means the
                // import can't be cancelled from here.
                await current.ImportManager.AddImagesToFolderAsync(folder, CancellationToken.None,
                    directoryFiles.Where(x => !x.IsDocument).Select(x => x.File).ToList(),
                    directoryFiles.Where(x => x.IsDocument).Select(x => x.File).ToList()).ConfigureAwait(false);
                // Images are matched by full path without regard to case. Images already in the
                // folder but not named in the input are left out. Files the import skipped are
                // also missing from the result. Order follows folder.Images, not the input order.
                opened.AddRange(folder.Images.Where(image => directoryFiles.Any(x => string.Equals(x.File.FullName, image.GetImagePath(), StringComparison.OrdinalIgnoreCase))));
            }
            // The first image that matched in the first directory group is selected. When nothing
            // matched, the selection is left as it was.
            if (opened.Count > 0)
            {
                _galleryManager.SelectImage(opened[0]);
            }
            return opened;
        }

        /// <summary>
        /// Opens the host's smart object document with the image it was made from.
        /// </summary>
        public Task<IReadOnlyCollection<IDAMImageModel>> OpenSmartObjectDocumentAsync(string documentPath, string originalImagePath)
        {
            // The original image goes in as an image and the document as a document. If the two
            // sit in different folders, each folder is imported on its own.
            return OpenImagesAsync(new[] { originalImagePath }, new[] { documentPath });
        }

        public Task OpenTutorialImageAsync(int? imageId, int? hintId)
        {
            return IOContainer.Instance.Resolve<ITutorialNavigator>().OpenTutorialImageAndHintAsync(imageId, hintId);
        }

        public void ShowError(ImportErrorType error, string fileName)
        {
            // Only NotSupported shows a message. Every other error type returns without any
            // visible effect.
            if (error == ImportErrorType.NotSupported)
            {
                _dialogCreator.MessageBox.ShowError(TranslatorExtension.Translate("Unsupported file"),
                    string.Format(TranslatorExtension.Translate("The file {0} is not an image that can be opened."), fileName));
            }
        }

        public void NavigateToPresets()
        {
            // DontAwait starts the navigation and returns before it finishes. The two navigation
            // methods below do the same.
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Preset).DontAwait();
        }

        public void NavigateToDevelop()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Develop).DontAwait();
        }

        /// <summary>
        /// Plays the selected video.
        /// </summary>
        public void NavigateToVideo()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.ExportOnlyVideo).DontAwait();
        }
    }
}
