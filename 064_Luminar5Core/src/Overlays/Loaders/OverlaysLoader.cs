/*
 * Imports a custom texture as a user overlay. The TextureLoader asks for a source file and returns
 * both its path and a destination path. The file is then copied there, and a new user overlay
 * model is created and added to the user category. If a file already exists at the destination,
 * its overlay is deleted first, so the copy replaces it.
 */
using System.IO;
using System.IO.Abstractions;
using Common.Core.Extensions;
using Common.Core.Helpers.PathValidation;
using Common.Core.Interfaces;
using Common.Core.Storages.Files;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar4.Filters.Models.Textures;
using Luminar5.Core.Overlays.Factories;
using Luminar5.Core.Overlays.Models;

namespace Luminar5.Core.Overlays.Loaders
{
    internal class OverlaysLoader:IOverlaysLoader
    {
        private readonly IOverlaysFactory _overlaysFactory;
        private readonly IOverlaysStorage _overlaysStorage;
        private readonly IFileSystem _fileSystem;
        private readonly TextureLoader _textureLoader;

        public OverlaysLoader(
            IPathsProvider pathsProvider,
            IDialogCreator dialogCreator,
            IOverlaysFactory overlaysFactory,
            IOverlaysStorage overlaysStorage,
            IFileSystem fileSystem)
        {
            _overlaysFactory = overlaysFactory;
            _overlaysStorage = overlaysStorage;
            _fileSystem = fileSystem;
            // The texture loader is built here from the paths provider and the dialog creator and
            // is reused for every import.
            var userPathProvider = new OverlayResourcesProvider(pathsProvider);
            var pathValidator = new PathValidator(dialogCreator);
            _textureLoader = new TextureLoader(dialogCreator, userPathProvider, pathValidator);
        }

        public bool TryLoadCustomOverlay()
        {
            var loadResult = false;
            if (_textureLoader.TryLoadCustomTexture(_textureLoader.GetAllSupportExtensions(), out var textureFilePath, out var userTexturePath))
            {
                // This runs before the copy so that the earlier user overlay for the same
                // destination path, along with its file, is gone before the new file takes its
                // place.
                DeleteExistingUserOverlayIfNeed(userTexturePath);
                var texture = _fileSystem.FileInfo.New(textureFilePath);
                var userTexture = _fileSystem.FileInfo.New(userTexturePath);
                var newFile=texture.CopyTo(userTexture);
                // The result is true only when the copy returned a file that exists; otherwise no
                // model is created and false is returned.
                loadResult = newFile != null && newFile.Exists;
                if (loadResult)
                {
                    newFile.SetCreationTime(System.DateTime.Now);
                    CreateNewUserOverlay(newFile);
                }
            }

            return loadResult;
        }

        private void CreateNewUserOverlay(IFileInfo texture)
        {
            // A User category must already have been created in the storage; AddChild is called on
            // whatever GetUserCategory returns.
            var category = _overlaysStorage.GetUserCategory();
            var overlay = _overlaysFactory.CreateUserOverlay(texture);
            category.AddChild(overlay);
        }

        private void DeleteExistingUserOverlayIfNeed(string filePath)
        {
            // System.IO.FileInfo is used here instead of the file-system abstraction because
            // GetUserOverlay takes that type.
            var file = new FileInfo(filePath);
            if (file.Exists)
            {
                var userOverlay = _overlaysStorage.GetUserOverlay(file);
                userOverlay?.Delete();
            }
        }
    }
}
