/*
 * Lists and stores the signature images offered to the user. A SignatureResourcesProvider built
 * from the injected paths provider supplies built-in and custom resource lists, and both are
 * filtered down to non-null entries whose IsValid is true. GetSignatures returns the built-in
 * entries sorted by path, followed by the custom ones. SaveCustomSignature copies a supported
 * image into the custom folder and creates that folder first, and ShowCustomSignatures opens the
 * folder the same way. Read failures are logged and give empty or partial lists instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.Storages.Files;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.ProcessHelper;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.Interfaces;

namespace Luminar.UI.Services
{
    public class SignatureImagesService : ISignatureImagesService
    {
        private readonly SignatureResourcesProvider _resourcesProvider;
        private readonly IPathsProvider _pathsProvider;

        public SignatureImagesService(IPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
            // The resources provider is created once here and shares the same paths provider, so
            // both report folders from one source.
            _resourcesProvider = new SignatureResourcesProvider(pathsProvider);
        }

        public string GetDefaultSignaturesFolderPath()
        {
            return _pathsProvider.GetDefaultSignaturesFolderPath();
        }

        /// <summary>
        /// Built-in entries come first, ordered by FilePath case-insensitively, so "b.png" and
        /// "B.png" sort together; custom entries follow in the order the provider returns them.
        /// </summary>
        public IReadOnlyList<ResourceInfo> GetSignatures()
        {
            var resources = new List<ResourceInfo>();

            try
            {
                resources.AddRange(GetValidResources(_resourcesProvider.GetResources())
                    .OrderBy(resource => resource.FilePath, StringComparer.OrdinalIgnoreCase));
                // If reading the custom resources throws, the built-in entries already added on
                // the previous line are still returned.
                resources.AddRange(GetValidResources(_resourcesProvider.GetCustomResources()));
            }
            catch (Exception exception)
            {
                Log.Error("Signature: failed to read the signature resources", exception);
            }

            return resources;
        }

        public IReadOnlyList<ResourceInfo> GetCustomSignatures()
        {
            try
            {
                // A read failure gives an empty list instead of throwing, matching GetSignatures.
                return GetValidResources(_resourcesProvider.GetCustomResources()).ToList();
            }
            catch (Exception exception)
            {
                Log.Error("Signature: failed to read the custom signature resources", exception);

                return new List<ResourceInfo>();
            }
        }

        public IEnumerable<string> GetSupportedExtensions()
        {
            return _resourcesProvider.GetSupportedTextureExtensions();
        }

        public string GetCustomSignaturesFolderPath()
        {
            return _resourcesProvider.GetCustomResourcesDirectoryPath();
        }

        /// <summary>
        /// Returns null for an empty path, a missing file or an unsupported extension. It returns
        /// the source path with a null second argument when the folder can't be created or the copy
        /// fails, and the target path with "Custom" on success.
        /// </summary>
        public ResourceInfo SaveCustomSignature(string sourceFilePath)
        {
            if (string.IsNullOrEmpty(sourceFilePath) || !File.Exists(sourceFilePath))
            {
                return null;
            }

            if (!IsSupportedSignature(sourceFilePath))
            {
                Log.Warning($"Signature: '{sourceFilePath}' is not a supported signature image");

                return null;
            }

            var directoryPath = _resourcesProvider.GetCustomResourcesDirectoryPath();

            if (!DirectoryOperationsHelper.CreateDirectory(directoryPath))
            {
                return new ResourceInfo(sourceFilePath, null);
            }

            try
            {
                // The copy keeps the source file name, so C:\pics\logo.png becomes <custom
                // folder>\logo.png, and an existing file with that name is overwritten.
                var targetFilePath = Path.Combine(directoryPath, Path.GetFileName(sourceFilePath));

                // A file picked from inside the custom folder already has the target path, so the
                // copy is skipped; File.Copy onto the same file would throw.
                if (!string.Equals(targetFilePath, sourceFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(sourceFilePath, targetFilePath, true);
                }

                return new ResourceInfo(targetFilePath, "Custom");
            }
            catch (Exception exception)
            {
                Log.Error($"Signature: failed to save '{sourceFilePath}' to the custom signatures", exception);

                return new ResourceInfo(sourceFilePath, null);
            }
        }

        /// <summary>
        /// The folder is created before it is opened, so the first use opens an empty folder
        /// instead of failing.
        /// </summary>
        public void ShowCustomSignatures()
        {
            var directoryPath = _resourcesProvider.GetCustomResourcesDirectoryPath();

            if (DirectoryOperationsHelper.CreateDirectory(directoryPath))
            {
                ProcessHelper.Start(directoryPath, true);
            }
            else
            {
                Log.Warning($"Signature: failed to create the custom signatures folder '{directoryPath}'");
            }
        }

        private bool IsSupportedSignature(string filePath)
        {
            // Path.GetExtension keeps the leading dot, as in ".png", so the supported list must
            // hold the same dotted form to match; the comparison ignores case.
            var extension = Path.GetExtension(filePath);

            return !string.IsNullOrEmpty(extension) && _resourcesProvider.GetSupportedTextureExtensions().Contains(
                       extension,
                       StringComparer.OrdinalIgnoreCase);
        }

        private static IEnumerable<ResourceInfo> GetValidResources(IEnumerable<ResourceInfo> resources)
        {
            return resources.OrEmptyIfNull().Where(resource => resource != null && resource.IsValid);
        }
    }
}
