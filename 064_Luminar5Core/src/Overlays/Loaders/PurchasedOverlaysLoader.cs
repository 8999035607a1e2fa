/*
 * Installs a purchased overlay container that has already been unpacked into a directory. The
 * overlay folders listed in the container config, the localizations folder and the config file are
 * moved into a folder named after the container identifier under the purchased overlays folder.
 * Then the whole purchased folder is deserialized and the result is reported. LoadAsync runs this
 * synchronous work on the thread pool. A container is skipped if its identifier folder already
 * exists or if it yields no valid overlay folders.
 */
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.LuminarContainer;
using Luminar5.Core.LuminarContainer.Serialization.DataModels;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Notifiers;
using Luminar5.Core.Overlays.Serialization;

namespace Luminar5.Core.Overlays.Loaders
{
    internal class PurchasedOverlaysLoader:ILuminarContainerLoader
    {
        private const string LocalizationsFolderName = "localizations";
        private readonly ContainerConfig _config;
        private readonly IFileInfo _containerConfigFile;
        private readonly IFileSystem _fileSystem;
        private readonly IOverlaysDeserializer _overlaysDeserializer;
        private readonly IOverlaysReporter _overlaysReporter;
        private readonly IDirectoryInfo _purchasedOverlaysFolder;

        public PurchasedOverlaysLoader(
            ContainerConfig config,
            IFileInfo containerConfigFile,
            IPathsProvider pathsProvider,
            IFileSystem fileSystem,
            IOverlaysDeserializer overlaysDeserializer,
            IOverlaysReporter overlaysReporter)
        {
            _config = config;
            _containerConfigFile = containerConfigFile;
            _fileSystem = fileSystem;
            _overlaysDeserializer = overlaysDeserializer;
            _overlaysReporter = overlaysReporter;
            var path = pathsProvider.GetPurchasedOverlaysFolderPath();
            _purchasedOverlaysFolder = fileSystem.DirectoryInfo.New(path);
        }

        public async Task LoadAsync(IDirectoryInfo zipFileDirectory)
        {
            // Load's bool result is discarded, so callers learn of success only through the
            // reporter's purchased-overlays event.
            await Task.Run(() => Load(zipFileDirectory)).FreeContext();
        }

        private bool Load(IDirectoryInfo zipFileDirectory)
        {
            _purchasedOverlaysFolder.Create();
            // Removing empty subfolders, such as one left by an earlier load that found no overlay
            // folders, keeps the Exists check below from skipping that identifier for good.
            _purchasedOverlaysFolder.SafeDeleteEmptySubDirectories();
            var newOverlayDir = _purchasedOverlaysFolder.GetChildDir(_config.Identifier);
            if (newOverlayDir?.Exists ?? false)
            {
                Log.Info("Already exist: "+newOverlayDir.FullName);
                return false;
            }
            // The target folder is created before the overlay folders are validated, so a
            // container with no valid folders leaves it empty until the next cleanup.
            newOverlayDir = _purchasedOverlaysFolder.CreateSubdirectory(_config.Identifier);
            // Config items are folder names relative to the unpacked directory; only folders that
            // exist and whose name parses as a Guid are kept, so an item named "readme" is
            // dropped.
            var overlaysDirs = _config.Items.OrEmptyIfNull()
                .Select(x => CreateOverlayDirectory(zipFileDirectory, x))
                .Where(x => x.Exists && x.Name.IsGuid())
                .ToArray();
            if (!overlaysDirs.HasItems())
            {
                Log.Warning("Overlays dir is empty: "+zipFileDirectory.FullName);
                return false;
            }
            // The localizations folder and the config file follow the overlay folders into the
            // same identifier folder.
            overlaysDirs.ForEachNullSafe(x => x.MoveTo(newOverlayDir));
            zipFileDirectory.GetChildDir(LocalizationsFolderName).MoveTo(newOverlayDir);
            _containerConfigFile.TryMoveTo(newOverlayDir);
            // The deserializer is given the whole purchased folder rather than only newOverlayDir,
            // so the loaded set can include containers installed earlier.
            var loadResult= _overlaysDeserializer.TryDeserializeOverlays(_purchasedOverlaysFolder, out var loadedOverlays);
            if (loadResult)
            {
                _overlaysReporter.RaisePurchasedOverlaysLoaded(loadedOverlays);
            }

            return loadResult;
        }

        private IDirectoryInfo CreateOverlayDirectory(IDirectoryInfo rootDir, string overlayDirName)
        {
            // Combines the root path with the item name, for example root "X" and item "Y" give
            // "X\Y" on Windows.
            var path = Path.Combine(rootDir.FullName, overlayDirName);
            return _fileSystem.DirectoryInfo.New(path);
        }
    }
}
