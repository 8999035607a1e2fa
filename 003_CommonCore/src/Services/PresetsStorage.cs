/*
 * Keeps an in-memory catalogue of looks and their groups, backed by plist files. The constructor
 * sets up the user and extra folders under the app settings folder, then loads presets in this
 * order: bundled groups from the application folder, user presets only under the Premium
 * permission, each extracted pack folder as its own group, then favourites, and finally it
 * serializes the group-1 presets for the plugin. New looks are written to the user folder and read
 * back from disk, so the stored object carries its file path. Packs are unzipped into the extra
 * folder and registered as groups. Group data lives in the injected group collection; presets live
 * in a private StoragePresets keyed by integer id.
 */
using static Common.Core.Containers.AppStorages;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Helpers.OperationsHelper;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Presets;
using Common.Core.Shared;
using Common.Core.Storages;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using PListNet;
using PListNet.Nodes;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Unity;

namespace Common.Core.Services
{
    public class PresetsStorage : IPresetsStorage
    {
        #region Fields

        private IGroupPresetNamesCollection _storageGroupPreset;
        private StoragePresets _storage;
        /// <summary>
        /// Supplies the ids of presets loaded from folders and every GUID this class assigns.
        /// </summary>
        private INumberGeneratorService _numGenerator;
        /// <summary>
        /// A private generator used only for the ids of presets added through AddNewPreset.
        /// </summary>
        private INumberGeneratorService _numPresetGenerator;

        private string _userPresetsPath;
        /// <summary>
        /// Composite presets keep their plist in a subfolder with this name, next to their
        /// resources. The trailing backslash is trimmed where the name is compared with a folder
        /// name.
        /// </summary>
        private const string _contentPresetDirectory = "Contents\\";

        /// <summary>
        /// The file name, without extension, of the plist written inside the Contents folder of a
        /// composite preset.
        /// </summary>
        private const string _filePresetInfo = "preset";

        private string _externalPresetsPath;

        private string _presetFileExtension;
        private string _presetGroupFileExtension;
        /// <summary>
        /// Matched against Path.GetExtension output, which includes the leading dot; List.Contains
        /// compares case-sensitively.
        /// </summary>
        private List<string> _supportedPresetFileExtensions;
        private List<string> _supportedPresetPackFileExtensions;

        #endregion Fields

        #region ctor

        [Unity.InjectionConstructor]
        public PresetsStorage(INumberGeneratorService numGen, IGroupPresetNamesCollection storageGroupPreset, IPathsProvider pathProvider)
        {
            _numGenerator = numGen;

            _presetFileExtension = AppSettings.ProcessingSettings.PresetFileExtension;
            _supportedPresetFileExtensions = AppSettings.ProcessingSettings.SupportedPresetFileExtensions;

            _presetGroupFileExtension = AppSettings.ProcessingSettings.PresetGroupFileExtension;
            _supportedPresetPackFileExtensions = AppSettings.ProcessingSettings.SupportedPresetPackExtentsions;

            // A new instance, separate from the injected numGen.
            _numPresetGenerator = new NumberGeneratorService();
            _storage = new StoragePresets();
            _storageGroupPreset = storageGroupPreset;

            // The user and extra folders are relative to the app settings folder. Bundled looks
            // are instead read from the application base directory.
            var dirData = @"Data\Looks\Users";
            _userPresetsPath = Path.Combine(pathProvider.GetAppSettingsFolder(), dirData);

            var dirExtraData = @"Data\Looks\Extra";
            _externalPresetsPath = Path.Combine(pathProvider.GetAppSettingsFolder(), dirExtraData);

            if (!Directory.Exists(_userPresetsPath))
            {
                Directory.CreateDirectory(_userPresetsPath);
            }

            if (!Directory.Exists(_externalPresetsPath))
            {
                Directory.CreateDirectory(_externalPresetsPath);
            }

            // Must run after both paths are set and their folders exist.
            LoadPresetsFromStorage();
        }

        #endregion ctor

        #region methods

        public void LoadPresetsFromStorage()
        {
            // Any exception stops the load at the step that failed and is swallowed. The presets
            // loaded so far stay, and the later steps (favourites, plugin serialization) are
            // skipped.
            try
            {
                LoadMainPreset();

                if (ApplicationHelper.Instance.IsEnabled(PermissionEnum.Premium))
                {
                    LoadUserPresetsFromFolder();
                }

                LoadExternalPreset();
                _storage.LoadFavoriteFromSettings();
                // Runs last so the plugin sees every preset loaded above.
                SerializePresetForPlugin();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changes the passed object itself: it renames it, puts it in group 2 (the user group),
        /// and gives it a fresh uuid. It returns the object read back from disk, not the passed
        /// one. That returned object may carry a numbered name if the requested one was taken, and
        /// it is null if saving failed.
        /// </summary>
        public IFiltersGroupDTO AddNewPreset(string newPresetName, IFiltersGroupDTO preset, double amount)
        {
            var correctName = NamingHelper.ReplaceIllegalChartersInPresetName(newPresetName);

            // Throws InvalidCastException if the DTO is not a FiltersGroupDTO.
            var presetCopy = (FiltersGroupDTO)preset;
            presetCopy.Name = correctName;
            presetCopy.IdGroup = 2;
            presetCopy.Amount = amount;
            presetCopy.IsFavorite = false;
            presetCopy.Uuid = _numGenerator.GetNextGUID();

            var newPreset = (FiltersGroupDTO)SaveToFile(presetCopy);
            if (newPreset == null)
            {
                return null;
            }

            AddPreset((int)_numPresetGenerator.GetNextID(), newPreset);
            SerializePresetForPlugin();
            return newPreset;
        }

        /// <summary>
        /// Reads the file but does not add the preset to storage. Returns null on any read failure.
        /// </summary>
        public IFiltersGroupDTO GetPresetFromFile(string pathToFile, string presetName, int idGroup)
        {
            return LoadPreset(pathToFile, presetName, idGroup);
        }

        public IFiltersGroupDTO UpdatePresetByUuid(IFiltersGroupDTO preset, int idGroup)
        {
            return _storage.UpdatePresetByUuid(preset, idGroup);
        }

        public bool IsUserPresetExist(string presetName)
        {
            return _storage.IsUserPresetExist(presetName);
        }

        private void LoadExternalPreset()
        {
            var path = _externalPresetsPath;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var dirs = Directory.GetDirectories(path);
            // Each subfolder of the extra folder becomes one group. Its presets are loaded under
            // the id that AddGroupPreset returns.
            foreach (var item in dirs)
            {
                var groupID = AddGroupPreset(item);
                LoadPresetsFromFolder(item, groupID);
            }
        }

        private void LoadMainPreset()
        {
            var start_dir = @"Data\Looks\";
            var dirPreset = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, start_dir);
            if (!Directory.Exists(dirPreset))
            {
                return;
            }

            // Pairs group ids with folder names under Data\Looks. A missing folder is skipped, so
            // its group stays empty.
            var dirsWithLook = _storageGroupPreset.GetMainDirectoryNames();

            foreach (var presetInfo in dirsWithLook)
            {
                var path = Path.Combine(dirPreset, presetInfo.Value);
                if (!Directory.Exists(path))
                {
                    continue;
                }

                LoadPresetsFromFolder(path, presetInfo.Key);
            }
        }

        private void LoadUserPresetsFromFolder()
        {
            // User presets always go into group 2.
            LoadPresetsFromFolder(_userPresetsPath, 2);
        }

        /// <summary>
        /// Searches two levels of the folder. A top-level file with a supported extension is a
        /// single-file preset named after the file. Every supported file found at any depth inside
        /// a subfolder is a preset named after that subfolder, with its extension removed; for
        /// example, folder Warm.xyz gives the name Warm.
        /// </summary>
        private void LoadPresetsFromFolder(string path, int idGroup)
        {
            var files = Directory.GetFiles(path, "*").Where(file => _supportedPresetFileExtensions.Contains(Path.GetExtension(file)));
            // Materializes the filtered sequence once, so the directory is not listed again while
            // looping.
            var topLevelFiles = files as IList<string> ?? files.ToList();
            foreach (var topLevelFile in topLevelFiles)
            {
                LoadPresetFromFile(topLevelFile, Path.GetFileNameWithoutExtension(topLevelFile), idGroup);
            }

            var directories = Directory.GetDirectories(path);
            foreach (var directory in directories)
            {
                var directoryFiles = Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Where(file => _supportedPresetFileExtensions.Contains(Path.GetExtension(file)));
                var directoryVariable = Path.GetFileName(directory);
                directoryVariable = Path.GetFileNameWithoutExtension(directoryVariable);
                foreach (var file in directoryFiles)
                {
                    // A file counts as composite when its immediate parent folder is named
                    // Contents (case-insensitive). For example, Warm.xyz\Contents\preset.xyz is
                    // composite, but Warm.xyz\preset.xyz is not.
                    var isComposite = string.Equals(Path.GetFileName(Path.GetDirectoryName(file)), _contentPresetDirectory.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase);
                    var preset = LoadPreset(file, directoryVariable, idGroup, isComposite);
                    // Unreadable files yield null and are skipped.
                    if (preset != null)
                    {
                        AddPreset((int)_numGenerator.GetNextID(), (FiltersGroupDTO)preset);
                    }
                }
            }
        }

        private int AddGroupPreset(string path, bool isStandartPreset = false)
        {
            var name = GetGroupName(path);
            return _storageGroupPreset.Add(name, isStandartPreset, false, false, Path.Combine(path, "icon@2x.png"), path);
        }

        /// <summary>
        /// Defaults to the folder name. A non-empty GroupName in PresetsInfo.plist overrides it.
        /// Any open or parse error falls back to the folder name, and the finally block closes the
        /// stream.
        /// </summary>
        private string GetGroupName(string pathToGroupPreset)
        {
            FileStream fs = null;
            var groupName = Path.GetFileName(pathToGroupPreset);

            try
            {
                var filePath = Path.Combine(pathToGroupPreset, "PresetsInfo.plist");
                if (!File.Exists(filePath))
                {
                    return groupName;
                }

                fs = File.Open(filePath, FileMode.Open, FileAccess.Read);
                var dict = PList.Load(fs) as DictionaryNode;

                var name = PListParseHelper.GetValueStringNode(dict, "GroupName");
                if (name != string.Empty)
                {
                    groupName = name;
                }
            }
            catch
            {
            }
            finally
            {
                fs?.Close();
            }

            return groupName;
        }

        public string GetGroupDisplayName(string name)
        {
            return _storageGroupPreset.GetGroupDisplayName(name);
        }

        private void LoadPresetFromFile(string pathToFile, string presetName, int idGroup)
        {
            var preset = LoadPreset(pathToFile, presetName, idGroup);

            // A file that fails to load is ignored.
            if (preset == null)
            {
                return;
            }

            AddPreset((int)_numGenerator.GetNextID(), (FiltersGroupDTO)preset);
        }

        private void AddPreset(int idPreset, FiltersGroupDTO dataPreset)
        {
            _storage.Add(idPreset, dataPreset);
        }

        public IFiltersGroupDTO GetPreset(int idPreset)
        {
            return _storage.GetValue(idPreset);
        }

        public IFiltersGroupDTO GetPresetByUuid(string uuid)
        {
            return _storage.GetPreset(uuid);
        }

        public IEnumerable<GroupPreset> GetGroups()
        {
            return _storageGroupPreset.GetAllGroupPresets();
        }

        public void UpdatePresetFavorite(string uuid, bool isFavorite)
        {
            _storage.UpdatePresetFavorite(uuid, isFavorite);
        }

        /// <summary>
        /// Returns the stored entry. If there is none, it returns an empty guid, DateTime.MinValue
        /// and 0, so callers can test the first item for empty.
        /// </summary>
        public (string, DateTime, double) GetIsFavoriteCollection(string guid)
        {
            var favorite = Common.Settings.CommonSettings.Instance.GetFavoriteCollection(guid);
            return favorite.HasValue ? (guid, favorite.Value.Date, favorite.Value.Order) : (string.Empty, DateTime.MinValue, 0);
        }

        public void UpdatePresetCollectionFavorite(string guid, bool isFavorite, DateTime addToFavoritesDate, double favoritesOrder)
        {
            Common.Settings.CommonSettings.Instance.UpdateFavoriteCollection(guid, isFavorite, addToFavoritesDate, favoritesOrder);
        }

        public void UpdatePresetCollectionFavoriteOrder(string guid, double order)
        {
            Common.Settings.CommonSettings.Instance.UpdateFavoriteCollectionOrder(guid, order);
        }

        private IFiltersGroupDTO LoadPreset(string path, string presetName, int idGroup, bool isComposite = false)
        {
            IFiltersGroupDTO preset = null;
            FileStream stream = null;
            // Rejects paths with no file name before the extension, such as ".xyz".
            if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(path)))
            {
                return null;
            }

            try
            {
                stream = File.Open(path, FileMode.Open, FileAccess.Read);
                // Passes the containing folder so the preset is deserialized relative to it. If
                // the inner call returns null, the next line throws, and the catch turns that into
                // a null result.
                preset = LoadPreset(stream, Path.GetDirectoryName(path), presetName, idGroup);
                preset.PresetFilePath = path;
                preset.IsCompositePreset = isComposite;
            }
            catch
            {
            }
            finally
            {
                stream?.Close();
            }

            return preset;
        }

        public int GetPresetPositionInGroup(string uuid, int idGroup)
        {
            return _storage.GetPresetPositionInGroup(uuid, idGroup);
        }

        /// <summary>
        /// Returns -1 if the file is missing, its extension is not a supported pack extension, or
        /// unzipping fails. Extraction goes to the extra folder under the archive name without its
        /// extension. Importing the same archive again therefore overwrites the same folder.
        /// </summary>
        public int AddNewGroup(string fileName)
        {
            var groupID = -1;

            if (!File.Exists(fileName))
            {
                return groupID;
            }

            var extension = Path.GetExtension(fileName);
            if (!_supportedPresetPackFileExtensions.Contains(extension))
            {
                return groupID;
            }

            var destination = Path.Combine(_externalPresetsPath, Path.GetFileNameWithoutExtension(fileName));

            if (!UnZipGroupFile(fileName, destination))
            {
                return groupID;
            }

            groupID = AddGroupPreset(destination);
            // When Add returns -1, this looks up a group with the same display name and returns
            // its id without reloading presets; it returns -1 if there is no such group.
            if (groupID == -1)
            {
                var group = _storageGroupPreset.GetGroup(GetGroupName(destination));
                if (group == null)
                {
                    return groupID;
                }

                return group.Id;
            }

            LoadPresetsFromFolder(destination, groupID);
            return groupID;
        }

        public void CopyPreset(IFiltersGroupDTO preset, string newPlacePath)
        {
            var pathToParentDir = Path.GetDirectoryName(preset.PresetFilePath);

            if (preset.IsCompositePreset)
            {
                var newPresetPath = Path.Combine(newPlacePath, _contentPresetDirectory, Path.GetFileName(preset.PresetFilePath));
                FileSystemHelper.DirectoryCopy(Path.GetFullPath(Path.Combine(pathToParentDir, "..")), newPlacePath, new[] { newPresetPath }, true);
                newPlacePath = newPresetPath;
            }

            TryExportPreset(preset as FiltersGroupDTO, newPlacePath);
        }

        /// <summary>
        /// A composite preset loses its whole folder (the one above Contents), resources included.
        /// Delete exceptions propagate, and the preset leaves storage only after the disk deletion
        /// succeeds.
        /// </summary>
        public void DeletePreset(IFiltersGroupDTO preset)
        {
            var pathToParentDir = Path.GetDirectoryName(preset.PresetFilePath);
            if (preset.IsCompositePreset)
            {
                Directory.Delete(Path.GetFullPath(Path.Combine(pathToParentDir, "..")), true);
            }
            else
            {
                File.Delete(preset.PresetFilePath);
            }

            _storage.RemovePreset(preset);
        }

        /// <summary>
        /// Removes the group and its presets from memory before touching disk, so they are gone
        /// even if the folder stays. If PathToPresetsGroup is absolute, Path.Combine returns it
        /// unchanged.
        /// </summary>
        public void DeleteGroup(GroupPreset group)
        {
            _storageGroupPreset.Remove(group);
            _storage.RemovePresetsByGroup(group.Id);

            var pathToGroup = Path.Combine(_externalPresetsPath, group.PathToPresetsGroup);
            DeletePresetPackFolder(pathToGroup);
        }

        private void DeletePresetPackFolder(string path)
        {
            try
            {
                // The folder is left in place when any of its files cannot be opened exclusively.
                if (!IsFilesInFolderLocked(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (IOException)
            {
                // Folder is locked
            }
        }

        private bool IsFilesInFolderLocked(string path)
        {
            var isLocked = false;
            // A missing folder counts as unlocked.
            if (!Directory.Exists(path))
            {
                return isLocked;
            }

            var di = new DirectoryInfo(path);
            foreach (var fi in di.GetFiles("*.*", SearchOption.AllDirectories))
            {
                // Once one file is locked, the || skips opening the rest.
                isLocked = isLocked || IsFileLocked(fi);
            }

            return isLocked;
        }

        /// <summary>
        /// Opens the file with FileShare.None. An IOException means it is locked. Other exceptions,
        /// such as UnauthorizedAccessException, propagate, and DeletePresetPackFolder catches only
        /// IOException.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
                return false;
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                stream?.Close();
            }
        }

        /// <summary>
        /// Returns false on any exception. Files already extracted stay on disk.
        /// </summary>
        private bool UnZipGroupFile(string sourceArchiveFileName, string destination)
        {
            try
            {
                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }

                // The trailing separator makes the prefix check exact, so a sibling folder such as
                // Pack2 does not match the root Pack\.
                var destinationRoot = Path.GetFullPath(destination).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                // Entry names are decoded as UTF-8.
                using (var archive = ZipFile.Open(sourceArchiveFileName, ZipArchiveMode.Read, Encoding.UTF8))
                {
                    foreach (var file in archive.Entries.ToList())
                    {
                        // Skips zero-length entries, which includes directory entries. Folders are
                        // created from the file paths instead.
                        if (file.Length == 0)
                        {
                            continue;
                        }

                        // An entry such as ..\x.txt resolves above the destination and fails the
                        // prefix check, so it is skipped.
                        var compleatePathName = Path.Combine(destination, ReplaceIllegalCharters(file.FullName));
                        if (!Path.GetFullPath(compleatePathName).StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        var directoryName = Path.GetDirectoryName(compleatePathName);

                        // The folder is created before the __MACOSX test, so folders of skipped
                        // __MACOSX entries still appear on disk.
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        if (!compleatePathName.Contains("__MACOSX"))
                        {
                            file.ExtractToFile(compleatePathName, true);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Replaces '?', ':' and the platform's invalid path characters with '_'. For example,
        /// C:\a?.txt becomes C_\a_.txt, which Path.Combine no longer treats as rooted.
        /// </summary>
        private string ReplaceIllegalCharters(string pathName)
        {
            var invalidRegStr = @"?:" + new string(Path.GetInvalidPathChars());
            var replaceRegex = new Regex(string.Format("[{0}]", Regex.Escape(invalidRegStr)));
            return replaceRegex.Replace(pathName, "_");
        }

        #endregion methods

        public IEnumerable<IFiltersGroupDTO> GetPresetsGroup(int idGroup)
        {
            return _storage.GetPresetsGroup(idGroup);
        }

        #region Internal

        internal IFiltersGroupDTO LoadPreset(Stream stream, string path, string presetName, int idGroup)
        {
            // Expects a dictionary at the plist root. For any other root, as casts it to null.
            var dict = PList.Load(stream) as DictionaryNode;
            return DeserializePreset.GetPreset(dict, path, presetName, idGroup);
        }

        internal IFiltersGroupDTO SaveToFile(FiltersGroupDTO preset)
        {
            var presetName = preset.Name;
            // Returns null when the folder had to be created. FileIsExists treats null as no
            // clash, so the loop below ends at once.
            var paths = OpenOrCreateFolder(_userPresetsPath);
            ushort i = 1;
            // Appends 1, 2, … until the name is free. For example, if Warm is taken, the name
            // becomes Warm1, then Warm2.
            while (FileIsExists(paths, _userPresetsPath, presetName))
            {
                presetName = $"{preset.Name}{i++}";
            }

            preset.Name = presetName;
            var presetNameDir = presetName + _presetFileExtension;
            var path = Path.Combine(_userPresetsPath, presetNameDir, _contentPresetDirectory);
            var serializePreset = new SerializePreset(preset, preset.Priority, path);
            var dict = serializePreset.Serialize();

            var filePath = Path.Combine(path, _filePresetInfo + _presetFileExtension);
            var isComposite = true;
            // When the serializer produced no resources, the preset is saved as a single file
            // Name+extension in the user folder instead of the Contents subfolder.
            if (serializePreset.ListResources.Count == 0)
            {
                path = _userPresetsPath;
                filePath = Path.Combine(_userPresetsPath, presetNameDir);
                isComposite = false;
            }

            try
            {
                // Create truncates any existing file, so no old bytes remain after the new
                // content.
                using (var output = File.Open(filePath, FileMode.Create))
                {
                    PList.Save(dict, output, PListFormat.Xml);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(TranslatorExtension.Translate("Error, look is not saved.") + "\n" + ex.Message, TranslatorExtension.ReplaceAppName("<AppName>"));

                return null;
            }

            // Reads the file back into group 2 so the stored object carries its file path and
            // composite flag. This returns null if the written file cannot be parsed.
            return LoadPreset(filePath, preset.Name, 2, isComposite);
        }

        internal bool TryExportPreset(FiltersGroupDTO preset, string destinationPath)
        {
            if (preset == null || string.IsNullOrEmpty(destinationPath))
            {
                return false;
            }

            try
            {
                DictionaryNode dict;
                using (var stream = File.Open(preset.PresetFilePath, FileMode.Open))
                {
                    dict = PList.Load(stream) as DictionaryNode;
                    // Gives the exported copy a new uuid so it differs from the source preset.
                    dict["uuid"] = new StringNode(_numGenerator.GetNextGUID());
                }

                // A root that is not a dictionary writes nothing, yet the method still returns
                // true.
                if (dict != null)
                {
                    using (var output = File.Open(destinationPath, FileMode.Create))
                    {
                        PList.Save(dict, output, PListFormat.Xml);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(TranslatorExtension.Translate("Error, look is not saved.") + "\n" + ex.Message, TranslatorExtension.ReplaceAppName("<AppName>"));

                return false;
            }

            return true;
        }

        private IEnumerable<string> OpenOrCreateFolder(string path)
        {
            var pathUserLocal = new List<string>();
            if (Directory.Exists(path))
            {
                pathUserLocal.AddRange(Directory.EnumerateFiles(path));
                return pathUserLocal;
            }

            Directory.CreateDirectory(path);
            return null;
        }

        /// <summary>
        /// First checks for a composite preset folder named Name+extension. Then it compares file
        /// names without extension case-insensitively; for example, an existing warm.xyz blocks the
        /// name Warm.
        /// </summary>
        private bool FileIsExists(IEnumerable<string> filesPath, string userPresetsPath, string fileName)
        {
            if (filesPath == null)
            {
                return false;
            }

            if (Directory.Exists(Path.Combine(userPresetsPath, fileName + _presetFileExtension)))
            {
                return true;
            }

            return filesPath.Any(path => Path.GetFileNameWithoutExtension(path).Equals(fileName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion Internal
        private void SerializePresetForPlugin()
        {
            // The serializer is resolved from the container on each call and is given the presets
            // of group 1 together with the group collection.
            var serializedPreset = IOContainer.Instance.Resolve<SerializePresetForPlugin>();
            var presets = GetPresetsGroup(1);
            serializedPreset.Serialize(presets, _storageGroupPreset);
        }
    }
}
