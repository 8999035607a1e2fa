/*
 * Carries data over from the earlier product. MigrateSettings merges favourite and user presets
 * from the old plugin settings file into the common settings, then deletes that file.
 * MigrateResources runs only on first launch. It copies presets from the old product's external
 * and user preset folders into the legacy templates folder. Each preset is converted by the mipl
 * core migrator, checked for a valid uuid, and its JSON is rewritten. A copied preset ends up in a
 * folder named after its uuid plus the template extension, with the file renamed to the default
 * preset name. The catalog methods do no work: the initial catalog reports Skipped, and a catalog
 * migration reports Success with the path it was given.
 */
using Common.Core.Extensions;
using static Common.Core.Containers.AppStorages;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Infrastructure.Logics.Loggers;
using Common.Settings;
using Common.Settings.Helpers;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar4.Core;
using Luminar4.Core.Presets;
using Luminar4.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;

namespace Luminar5.Core.Migration
{
    public class L5Migrator : IMigrator
    {
        private const string OldProductName = "Luminar 4";
        private const string PluginSettingsFileName = "CommonSettingsPlugin.xml";

        private readonly IDAMSettings _settings;
        private readonly IDAMPathsProvider _pathsProvider;
        /// <summary>
        /// Old-product paths come from an L4PathsProvider built here with the fixed product name,
        /// not from injection.
        /// </summary>
        private readonly IDAMPathsProvider _oldPathsProvider;
        private readonly IFileSystem _fileSystemApi;
        private readonly IAppSettings _appSettings;
        private readonly ICommonSettings _commonSettings;
        private readonly IPlistInfoProvider _plistInfoProvider;
        private readonly IMiplCoreMigrator _miplCoreMigrator;
        /// <summary>
        /// These keys are removed from every preset JSON before it is written back.
        /// </summary>
        private readonly string[] _keysToRemove = new[] { "group_identifier", "priority", "kMPPresetIdentifierKey", "Name" };
        /// <summary>
        /// These files are deleted from each preset folder once the preset has been updated.
        /// </summary>
        private readonly string[] _unnecessaryFileNames = new[] { "Info.plist", "pkgInfo" };

        /// <summary>
        /// The content folder name with backslashes trimmed. It is compared against subfolder names
        /// to find the preset payload inside a package directory.
        /// </summary>
        private readonly string _contentsDirectoryName;
        private readonly string _appVersion;
        private readonly string _defaultVersionStringNode;
        private readonly string _appNameStringNode;

        private readonly MigratorHelper _migratorHelper;

        /// <summary>
        /// Always false for this migrator.
        /// </summary>
        public bool HasMigrationOccurred => false;

        [Unity.InjectionConstructor]
        public L5Migrator(
            IDAMSettings stateSettings,
            IDAMPathsProvider pathsProvider,
            IFileSystem fileSystemApi,
            IAppSettings appSettings,
            ICommonSettings commonSettings,
            IApplicationInfo applicationInfo,
            IPlistInfoProvider plistInfoProvider,
            IMiplCoreMigrator miplCoreMigrator)
        {
            _settings = stateSettings;
            _pathsProvider = pathsProvider;
            _oldPathsProvider = new L4PathsProvider(OldProductName);
            _fileSystemApi = fileSystemApi;
            _appSettings = appSettings;
            _commonSettings = commonSettings;
            _plistInfoProvider = plistInfoProvider;
            _miplCoreMigrator = miplCoreMigrator;
            _contentsDirectoryName = pathsProvider.GetContentFolderName().Trim('\\');

            _appVersion = applicationInfo.AppVersionShort;
            // Version(1, 0, 0).ToString() gives "1.0.0". That string is written as the version in
            // every migrated preset's creation info.
            _defaultVersionStringNode = new Version(1, 0, 0).ToString();
            _appNameStringNode = applicationInfo.AppName;
            _migratorHelper = new MigratorHelper(_fileSystemApi);
        }

        public void MigrateSettings()
        {
            var plugin = Path.Combine(_pathsProvider.GetAppSettingsFolder(), PluginSettingsFileName);
            // If the file is missing or cannot be deserialized, nothing is merged and no file is
            // deleted.
            if (DeserializeSettingsHelper.TryDeserializeLoaderSettings(plugin, out LoaderSettings loaderSettings))
            {
                var favoritePresets = loaderSettings.FavoritePresets;
                _commonSettings.TryAddFavoritePresets(favoritePresets);

                var favoritePresetCollections = loaderSettings.FavoritePresetCollections;
                _commonSettings.TryAddFavoritePresetCollections(favoritePresetCollections);

                var userPresets = loaderSettings.UserPresets;
                _commonSettings.TryAddUserPresets(userPresets);
                // The file is deleted only after all three merges have run. If a merge throws, the
                // file stays in place.
                _fileSystemApi.File.Delete(plugin);
            }
        }

        public void MigrateResources()
        {
            // Presets are copied only on the first launch, so later launches never copy them
            // again.
            if (!_settings.IsFirstLaunch)
            {
                return;
            }

            var presetsDestinationPath = _pathsProvider.GetLegacyTemplatesFolderPath();
            var destDirectory = _fileSystemApi.Directory.CreateDirectory(presetsDestinationPath);
            var oldExtraPresetsPath = _oldPathsProvider.GetExternalPresetsPath();
            // Each source folder runs through its own ExecuteSafe. An access or IO error in one
            // folder then does not stop the other. Exceptions of other types still propagate.
            ExecuteSafe(() => LoadPresetsFromFolder(oldExtraPresetsPath, destDirectory));
            var oldUserPresetsPath = _oldPathsProvider.GetUserPresetsPath();
            ExecuteSafe(() => LoadPresetsFromFolder(oldUserPresetsPath, destDirectory));
        }

        public Task<MigrationResult> MigrateInitialCatalogAsync()
        {
            return Task.FromResult(new MigrationResult(MigrationStatus.Skipped, null));
        }

        public Task<MigrationResult> MigrateCatalogAsync(string newCatalogFilePath)
        {
            return Task.FromResult(new MigrationResult(MigrationStatus.Success, newCatalogFilePath));
        }

        private void LoadPresetsFromFolder(string sourceDirectoryPath, IDirectoryInfo destDirectory)
        {
            if (!_migratorHelper.IsDirectoryAvailable(sourceDirectoryPath))
            {
                return;
            }

            var sourceDirectory = _fileSystemApi.Directory.CreateDirectory(sourceDirectoryPath);
            // Loose preset files at this level are copied first. Subdirectories are handled after
            // them.
            var oldPresets = GetPresetFiles(sourceDirectory, SearchOption.TopDirectoryOnly);
            CopyLegacyPresets(oldPresets, destDirectory);
            // Subdirectories that are missing, unreadable or empty are skipped, because
            // availability requires at least one entry.
            var enumerateDirsWithAllowedExtensions = sourceDirectory.EnumerateDirectories().Where(IsDirectoryAvailable);

            foreach (var dirWithAllowedExtension in enumerateDirsWithAllowedExtensions)
            {
                LoadPresetFromFolder(destDirectory, dirWithAllowedExtension);
            }
        }

        private void LoadPresetFromFolder(IDirectoryInfo destDirectory, IDirectoryInfo dir)
        {
            // The extension of the directory name, such as ".x" for a directory named "A.x". A
            // directory with a supported preset extension is treated as a single preset package.
            string name = Path.GetExtension(dir.Name);
            string destinationDirectoryPath = Path.Combine(destDirectory.FullName, dir.Name);
            if (IsPresetExtension(name))
            {
                var presetDirInfo = _fileSystemApi.Directory.CreateDirectory(destinationDirectoryPath);
                var directoryWithPreset = dir;
                // If the package holds a readable folder named like the content folder, only that
                // folder's contents are copied. Otherwise the whole package is copied.
                var contentsFolder = dir.EnumerateDirectories().Where(IsDirectoryAvailable).FirstOrDefault(x => x.Name == _contentsDirectoryName);
                if (contentsFolder != null)
                {
                    directoryWithPreset = contentsFolder;
                }

                directoryWithPreset.CopyTo(presetDirInfo, true);
                var presets = GetPresetFiles(presetDirInfo, SearchOption.AllDirectories);
                // A package must yield exactly one preset file. With zero or several, the whole
                // copied folder is deleted.
                if (presets.Count == 1)
                {
                    var preset = presets.First();
                    if (!TryUpdatePreset(preset))
                    {
                        // On a failed update the preset file's parent is deleted. That parent can
                        // be a subfolder inside the copied package.
                        Directory.Delete(Directory.GetParent(preset.FullName).FullName, true);
                    }
                }
                else
                {
                    Directory.Delete(destinationDirectoryPath, true);
                }
            }
            else
            {
                var newDestination = _fileSystemApi.Directory.CreateDirectory(destinationDirectoryPath);
                // A directory without a preset extension is recursed into, using a destination
                // subfolder of the same name, so the source nesting is kept.
                LoadPresetsFromFolder(dir.FullName, newDestination);
            }
        }

        private void CopyLegacyPresets(IEnumerable<IFileInfo> files, IDirectoryInfo destDirectory)
        {
            foreach (var file in files)
            {
                // Each file is wrapped on its own, so one failing copy does not stop the others.
                ExecuteSafe(() => CopyLegacyPreset(destDirectory, file));
            }
        }

        private void CopyLegacyPreset(IDirectoryInfo destDirectory, IFileInfo file)
        {
            // A loose file "Warm.x" with template extension ".t" is copied into a new folder
            // "Warm.t". TryUpdatePreset later takes "Warm" from that folder name as the preset
            // name.
            string xmpFolderName = $"{Path.GetFileNameWithoutExtension(file.Name)}" + _appSettings.TemplateExtension;
            var copyToDirectoryPath = Path.Combine(destDirectory.FullName, xmpFolderName);
            var presetDestinationDirPath = Path.Combine(_fileSystemApi.Directory.CreateDirectory(copyToDirectoryPath).FullName, file.Name);

            IFileInfo copiedFile = file.CopyTo(presetDestinationDirPath, true);
            if (!TryUpdatePreset(copiedFile))
            {
                Directory.Delete(Directory.GetParent(copiedFile.FullName).FullName, true);
            }
        }

        private bool TryUpdatePreset(IFileInfo destinationFileInfo)
        {
            var result = false;
            var directoryPath = Directory.GetParent(destinationFileInfo.FullName).FullName;
            // The preset name comes from the containing folder's name minus its extension, not
            // from the file's name.
            var presetName = Path.GetFileNameWithoutExtension(directoryPath);
            if (TryUpdateLegacyFile(destinationFileInfo, presetName, out var presetGuid))
            {
                // The JSON is rewritten at the original file path before any rename. The folder is
                // renamed last, because the earlier steps still use directoryPath.
                RenameLegacyFile(destinationFileInfo, _appSettings.DefaultPresetName);
                DeleteUnnecessaryFiles(directoryPath);
                RenameLegacyDirectory(directoryPath, presetGuid + _appSettings.TemplateExtension);
                result = true;
            }

            return result;
        }

        private bool TryUpdateLegacyFile(IFileInfo file, string presetName, out string presetGuid)
        {
            presetGuid = null;
            var result = false;
            string preset = Path.GetFullPath(file.FullName);
            if (TryGetJsonFromFile(preset, out JObject json) && TryValidatePreset(json))
            {
                // TryValidatePreset has already checked that the uuid exists and parses as a Guid,
                // so presetGuid is set here.
                UpdateJson(json, presetName, preset, out presetGuid);
                result = true;
            }
            else
            {
                Log.Warning("Invalid preset: " + file.FullName);
            }

            return result;
        }

        private void UpdateJson(JObject json, string presetName, string filePath, out string presetGuid)
        {
            // The uuid is read before the listed keys are removed, and it becomes the final folder
            // name.
            presetGuid = json.Value<string>(_plistInfoProvider.UuidKey);
            foreach (var key in _keysToRemove)
            {
                json.Remove(key);
            }

            json[_plistInfoProvider.NameKey] = presetName;
            // A missing creation info entry, or one that is not a JSON object, is replaced with a
            // new empty object. The app name and version are then set on it.
            var creationInfo = json[_plistInfoProvider.CreationInfoKey] as JObject;
            if (creationInfo is null)
            {
                creationInfo = new JObject();
                json[_plistInfoProvider.CreationInfoKey] = creationInfo;
            }

            creationInfo[_plistInfoProvider.AppNameKey] = _appNameStringNode;
            creationInfo[_plistInfoProvider.VersionKey] = _defaultVersionStringNode;
            // The converted JSON returned by the mipl migrator replaces the copied file's
            // contents, indented, as UTF-8.
            File.WriteAllText(filePath, json.ToString(Formatting.Indented), Encoding.UTF8);
        }

        private bool IsPresetExtension(string extension)
        {
            return AppSettings.ProcessingSettings.SupportedPresetFileExtensions.Contains(extension);
        }

        private bool TryValidatePreset(JObject json)
        {
            var isValid =
                json.TryGetValue(_plistInfoProvider.UuidKey, out var uuid) &&
                Guid.TryParse(uuid?.ToString(), out _);
            if (!isValid)
            {
                Log.Info($"Preset has problems with uuid: {false}");
            }

            return isValid;
        }

        private static void RenameLegacyFile(IFileInfo file, string presetName)
        {
            string newFilePath = Path.Combine(Path.GetDirectoryName(file.FullName), presetName);
            // A file that already has the target name is left as it is.
            if (file.Name != presetName)
            {
                File.Move(file.FullName, newFilePath);
            }
        }

        private void DeleteUnnecessaryFiles(string parentDirectory)
        {
            foreach (var fileName in _unnecessaryFileNames)
            {
                var filePath = Path.Combine(parentDirectory, fileName);
                // File.Delete does nothing for a missing file, so a folder without these files is
                // fine.
                File.Delete(filePath);
            }
        }

        private static void RenameLegacyDirectory(string directoryPath, string name)
        {
            var newDirectoryPath = Path.Combine(Directory.GetParent(directoryPath).FullName, name);
            // A folder whose name already equals the target, ignoring case, is left untouched.
            if (string.Equals(directoryPath, newDirectoryPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // If a folder with this uuid name already exists, for example the same preset found in
            // both source folders, the new copy is deleted. The one migrated first is kept.
            if (!Directory.Exists(newDirectoryPath))
            {
                Directory.Move(directoryPath, newDirectoryPath);
            }
            else
            {
                Directory.Delete(directoryPath, true);
            }
        }

        private List<IFileInfo> GetPresetFiles(IDirectoryInfo presetsDirectory, SearchOption searchOption)
        {
            var filesWithAllowedExtensions = presetsDirectory.EnumerateFiles("*", searchOption)
                .Where(file => AppSettings.ProcessingSettings.SupportedPresetFileExtensions.Contains(Path.GetExtension(file.FullName)));

            return filesWithAllowedExtensions.ToList();
        }

        private bool IsDirectoryAvailable(IDirectoryInfo directory)
        {
            return _migratorHelper.IsDirectoryAvailable(directory);
        }

        private bool TryGetJsonFromFile(string filePath, out JObject jsonObject)
        {
            jsonObject = null;
            try
            {
                // Any exception from the mipl migrator is caught below. The preset then counts as
                // invalid, and its folder is deleted by the caller.
                jsonObject = _miplCoreMigrator.MigratePreset(filePath, _appVersion);
                return true;
            }
            catch
            {
                Log.Warning("Mipl couldn't migrate preset: " + filePath);
                return false;
            }
        }

        private static void ExecuteSafe(Action action)
        {
            // Only UnauthorizedAccessException and IOException are swallowed. Other exceptions
            // reach the caller.
            MigratorHelper.ExecuteSafe(action);
        }
    }
}
