/*
 * Unpacks a container archive into a temporary directory and reads config.json from its root. The
 * config's type picks the loader that reads the rest of the extracted content. Only the "overlays"
 * type is handled, in any casing, and it goes to PurchasedOverlaysLoader. LoadAsync catches and
 * logs every exception from extraction, config reading, parsing or loading, so callers never see a
 * failure. The temporary directory is disposed in all cases.
 */
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.LuminarContainer.Serialization.DataModels;
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Notifiers;
using Luminar5.Core.Overlays.Serialization;
using Newtonsoft.Json;
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace Luminar5.Core.LuminarContainer
{
    class LuminarZipArchiveLoader : ILuminarZipArchiveLoader
    {
        #region Fields

        private readonly IFileSystem _fileSystem;
        private readonly IArchiver _archiver;
        private readonly IPathsProvider _pathsProvider;
        private readonly IOverlaysDeserializer _overlaysDeserializer;
        private readonly IOverlaysReporter _overlaysReporter;
        private const string OverlaysTypeName = "overlays";

        #endregion Fields

        #region Constructors

        public LuminarZipArchiveLoader(IFileSystem fileSystem, IArchiver archiver, IPathsProvider pathsProvider, IOverlaysDeserializer overlaysDeserializer, IOverlaysReporter overlaysReporter)
        {
            _fileSystem = fileSystem;
            _archiver = archiver;
            _pathsProvider = pathsProvider;
            _overlaysDeserializer = overlaysDeserializer;
            _overlaysReporter = overlaysReporter;
        }

        #endregion Constructors

        #region Methods

        public async Task LoadAsync(string containerPath)
        {
            // Declared outside the try so that finally can reach it. It stays null when extraction
            // itself throws, which is why disposal uses ?.
            IDisposableDirectoryInfo disposableDirectory = null;
            try
            {
                disposableDirectory = _archiver.ExtractToTempDirectory(containerPath);
                // The load is awaited inside the try. Its exceptions reach the catch, and the
                // directory is disposed only after loading has completed.
                await LoadFromZipAsync(disposableDirectory.DirectoryInfo).FreeContext();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                disposableDirectory?.Dispose();
            }
        }

        private async Task LoadFromZipAsync(IDirectoryInfo zipDir)
        {
            // The config is looked up by ConfigFileName directly under the extraction root, not in
            // subfolders.
            var configFile = zipDir.GetFile(ConfigFileName);
            await GetLoaderFromConfig(configFile).LoadAsync(zipDir).FreeContext();
        }

        private ILuminarContainerLoader GetLoaderFromConfig(IFileInfo containerConfigFile)
        {
            var configText = containerConfigFile.ReadAllText();
            // Newtonsoft matches JSON keys to property names without regard to case, so a "type"
            // key binds to Type.
            var config = JsonConvert.DeserializeObject<ContainerConfig>(configText);
            ILuminarContainerLoader loader;
            // A missing type, or config text that deserializes to null, makes this line throw.
            // LoadAsync catches and logs that exception.
            if (config.Type.ToLower() == OverlaysTypeName)
            {
                loader = new PurchasedOverlaysLoader(config, containerConfigFile, _pathsProvider, _fileSystem, _overlaysDeserializer, _overlaysReporter);
            }
            else
            {
                // The whole config text goes into the exception message, and LoadAsync writes it
                // to the log.
                throw new NotSupportedException("Not supported type exception: " + configText);
            }
            return loader;
        }

        #endregion Methods

        #region Const

        public const string ConfigFileName = "config.json";

        #endregion Const
    }
}
