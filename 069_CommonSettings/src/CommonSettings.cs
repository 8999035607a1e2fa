/*
 * Keeps one Values object in memory as the program's shared settings and, after each change,
 * writes all of it as JSON to a file for this application. The single instance is created on the
 * first use of Instance, which reads the file once; after that, every read comes from memory.
 * Every public member takes the same lock, so callers on different threads see one consistent
 * Values, and each Save runs under that lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Files.Export;
using Common.Files.Print;

namespace Common.Settings
{
    /// <summary>
    /// Settings shared by the program's parts, kept in a file in the user's application data
    /// folder and read back at the next start.
    /// </summary>
    public class CommonSettings : ICommonSettings
    {
        /// <summary>
        /// Lazy&lt;T&gt; creates its value thread-safely by default, so concurrent first callers of
        /// Instance still load the file only once.
        /// </summary>
        private static readonly Lazy<CommonSettings> LazyInstance = new Lazy<CommonSettings>(() => new CommonSettings(DefaultFilePath));

        /// <summary>
        /// Guards _values and every Save; IncreaseFeedbackShowCounter calls another locked method
        /// while holding it, which works because the lock is re-entrant.
        /// </summary>
        private readonly object _sync = new object();
        private readonly string _filePath;
        /// <summary>
        /// The whole settings state; Save serialises this object, so each change rewrites every
        /// setting.
        /// </summary>
        private readonly Values _values;

        public static CommonSettings Instance => LazyInstance.Value;

        /// <summary>
        /// The folder is named after AppDomain.CurrentDomain.FriendlyName, so programs with
        /// different names keep separate files.
        /// </summary>
        private static string DefaultFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            AppDomain.CurrentDomain.FriendlyName,
            "CommonSettings.json");

        /// <summary>
        /// Private, so Instance is the only way in, and it always passes DefaultFilePath.
        /// </summary>
        private CommonSettings(string filePath)
        {
            _filePath = filePath;
            _values = Load(filePath);
        }

        public IEnumerable<string> GetFavoritePresets()
        {
            lock (_sync)
            {
                // Returns a copy, so callers can enumerate it while another thread changes the
                // stored list.
                return _values.FavoritePresets.ToList();
            }
        }

        public void AddFavoritePreset(string uuid)
        {
            lock (_sync)
            {
                // A uuid that is already a favourite is skipped, and then nothing is written.
                if (!_values.FavoritePresets.Contains(uuid))
                {
                    _values.FavoritePresets.Add(uuid);
                    Save();
                }
            }
        }

        public void DeleteFavoritePreset(string uuid)
        {
            lock (_sync)
            {
                // Remove reports whether the uuid was present, so deleting an unknown one writes
                // nothing.
                if (_values.FavoritePresets.Remove(uuid))
                {
                    Save();
                }
            }
        }

        public void DeleteUserPreset(string uuid)
        {
            lock (_sync)
            {
                if (_values.UserPresets.Remove(uuid))
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Both go through TryAdd, which writes the file even when no value was new.
        /// </summary>
        public void TryAddFavoritePresets(IEnumerable<string> uuids) => TryAdd(_values.FavoritePresets, uuids);

        public void TryAddUserPresets(IEnumerable<string> uuids) => TryAdd(_values.UserPresets, uuids);

        /// <summary>
        /// Each collection not yet a favourite becomes one, dated now and placed after the others.
        /// </summary>
        public void TryAddFavoritePresetCollections(IEnumerable<string> guids)
        {
            lock (_sync)
            {
                // A null argument counts as empty, yet Save below still runs; a null guid inside
                // the sequence throws from ContainsKey.
                foreach (var guid in guids ?? Enumerable.Empty<string>())
                {
                    if (!_values.FavoriteCollections.ContainsKey(guid))
                    {
                        // Order is the count before insertion: with favourites at orders 0 and 1,
                        // the new one gets 2. Date is local time.
                        _values.FavoriteCollections[guid] = new FavoriteCollection { Date = DateTime.Now, Order = _values.FavoriteCollections.Count };
                    }
                }

                Save();
            }
        }

        private void TryAdd(List<string> list, IEnumerable<string> values)
        {
            lock (_sync)
            {
                // The filter against the list runs before Distinct, so adding ["a","b","a"] to
                // ["a"] appends only "b"; ToList finishes reading the list before AddRange changes
                // it.
                list.AddRange((values ?? Enumerable.Empty<string>()).Where(value => !list.Contains(value)).Distinct().ToList());
                Save();
            }
        }

        /// <summary>
        /// The date a template collection was marked favourite and its place among the
        /// favourites; null when it is not a favourite.
        /// </summary>
        public (DateTime Date, double Order)? GetFavoriteCollection(string guid)
        {
            lock (_sync)
            {
                // A missing guid gives null rather than a default date and order.
                return _values.FavoriteCollections.TryGetValue(guid, out var value) ? (value.Date, value.Order) : null;
            }
        }

        /// <summary>
        /// Marks the collection favourite with its date and place, or, with isFavorite false,
        /// forgets it.
        /// </summary>
        public void UpdateFavoriteCollection(string guid, bool isFavorite, DateTime date, double order)
        {
            lock (_sync)
            {
                if (isFavorite)
                {
                    // Replaces any earlier date and order for this guid.
                    _values.FavoriteCollections[guid] = new FavoriteCollection { Date = date, Order = order };
                }
                else
                {
                    // Removing a guid that was not a favourite still rewrites the file.
                    _values.FavoriteCollections.Remove(guid);
                }

                Save();
            }
        }

        /// <summary>
        /// A new place among the favourites for a favourite collection; nothing for another one.
        /// </summary>
        public void UpdateFavoriteCollectionOrder(string guid, double order)
        {
            lock (_sync)
            {
                if (_values.FavoriteCollections.TryGetValue(guid, out var value))
                {
                    // FavoriteCollection is a class, so changing the fetched value changes the
                    // stored entry without putting it back.
                    value.Order = order;
                    Save();
                }
            }
        }

        /// <summary>
        /// True once the first trial continuation has been reported (once per installation).
        /// </summary>
        public bool OnContinueTrialShowed
        {
            get
            {
                lock (_sync)
                {
                    return _values.OnContinueTrialShowed;
                }
            }
            // Writes on every assignment, even when the value is unchanged.
            set
            {
                lock (_sync)
                {
                    _values.OnContinueTrialShowed = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Whether the layer properties are shown once the background removal extension is installed.
        /// </summary>
        public bool NeedShowAiBgRemoval
        {
            get
            {
                lock (_sync)
                {
                    return _values.NeedShowAiBgRemoval;
                }
            }
            set
            {
                lock (_sync)
                {
                    _values.NeedShowAiBgRemoval = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// The program version that last sent the start-up technical analytics.
        /// </summary>
        public string LastTechnicalAnalytics
        {
            get
            {
                lock (_sync)
                {
                    return _values.LastTechnicalAnalytics;
                }
            }
            set
            {
                lock (_sync)
                {
                    // Saves only on a real change, so setting the same version at every start
                    // writes nothing.
                    if (_values.LastTechnicalAnalytics != value)
                    {
                        _values.LastTechnicalAnalytics = value;
                        Save();
                    }
                }
            }
        }

        /// <summary>
        /// True until the first automatic develop adjustment is run.
        /// </summary>
        public bool IsFirstAutoDevelopUsage
        {
            get
            {
                lock (_sync)
                {
                    return _values.IsFirstAutoDevelopUsage;
                }
            }
            set
            {
                lock (_sync)
                {
                    if (_values.IsFirstAutoDevelopUsage != value)
                    {
                        _values.IsFirstAutoDevelopUsage = value;
                        Save();
                    }
                }
            }
        }

        /// <summary>
        /// The files go first in the recently used ones, most recent first.
        /// </summary>
        public void AddRecentLutFiles(IEnumerable<string> lutFiles)
        {
            lock (_sync)
            {
                // Each file is moved to the front in turn, so adding ["x","y"] to ["y","z"] gives
                // y, x, z. Unlike the recent filters and crop ratios, nothing here trims the list.
                foreach (var lutFile in lutFiles ?? Enumerable.Empty<string>())
                {
                    _values.RecentLutFiles.Remove(lutFile);
                    _values.RecentLutFiles.Insert(0, lutFile);
                }

                Save();
            }
        }

        public void AddFavoriteTool(string tool)
        {
            lock (_sync)
            {
                // Same rule as the favourite presets: a tool already present is neither added
                // again nor written.
                if (!_values.FavoriteTools.Contains(tool))
                {
                    _values.FavoriteTools.Add(tool);
                    Save();
                }
            }
        }

        public void DeleteFavoriteTool(string tool)
        {
            lock (_sync)
            {
                if (_values.FavoriteTools.Remove(tool))
                {
                    Save();
                }
            }
        }

        public IReadOnlyList<string> GetFavoriteTools()
        {
            lock (_sync)
            {
                return _values.FavoriteTools.ToList();
            }
        }

        public void ReorderFavoriteTools(List<string> tools)
        {
            lock (_sync)
            {
                // Replaces the whole list in the given order and keeps only the first place of a
                // repeated tool; null clears the favourites.
                _values.FavoriteTools = tools?.Distinct().ToList() ?? new List<string>();
                Save();
            }
        }

        public bool IsFavoriteToolsOrdered
        {
            get
            {
                lock (_sync)
                {
                    return _values.IsFavoriteToolsOrdered;
                }
            }
            // Like IsDefaultFavoriteToolsAdded below, this writes on every assignment.
            set
            {
                lock (_sync)
                {
                    _values.IsFavoriteToolsOrdered = value;
                    Save();
                }
            }
        }

        public bool IsDefaultFavoriteToolsAdded
        {
            get
            {
                lock (_sync)
                {
                    return _values.IsDefaultFavoriteToolsAdded;
                }
            }
            set
            {
                lock (_sync)
                {
                    _values.IsDefaultFavoriteToolsAdded = value;
                    Save();
                }
            }
        }

        public IReadOnlySet<string> GetCollapsedFilterGroups()
        {
            lock (_sync)
            {
                // A new set, so the caller's copy does not follow later changes.
                return new HashSet<string>(_values.CollapsedFilterGroups);
            }
        }

        public void AddCollapsedFilterGroup(string groupName)
        {
            lock (_sync)
            {
                if (!_values.CollapsedFilterGroups.Contains(groupName))
                {
                    _values.CollapsedFilterGroups.Add(groupName);
                    Save();
                }
            }
        }

        public void DeleteCollapsedFilterGroup(string groupName)
        {
            lock (_sync)
            {
                if (_values.CollapsedFilterGroups.Remove(groupName))
                {
                    Save();
                }
            }
        }

        public VisibilitySettings VisibilitySettings
        {
            get
            {
                lock (_sync)
                {
                    return _values.VisibilitySettings;
                }
            }
        }

        public void SetHistoryHintVisibility(bool isVisible) => ChangeVisibilitySettings(v => v.HistoryHintVisibility = isVisible);

        public void SetProExtensionsHintVisibility(bool isVisible) => ChangeVisibilitySettings(v => v.ProExtensionsHintVisible = isVisible);

        private void ChangeVisibilitySettings(Action<VisibilitySettings> change)
        {
            lock (_sync)
            {
                // The change runs under the lock, and the file is written even when the value was
                // already set.
                change(_values.VisibilitySettings);
                Save();
            }
        }

        public bool IsExistInFeedbackSet(string name)
        {
            lock (_sync)
            {
                // A null name is reported as absent instead of being passed to the dictionary,
                // which would throw.
                return name != null && _values.FeedbackShowCounters.ContainsKey(name);
            }
        }

        public int GetFeedbackShowCounter(string name)
        {
            lock (_sync)
            {
                return name != null && _values.FeedbackShowCounters.TryGetValue(name, out var counter) ? counter : 0;
            }
        }

        public void IncreaseFeedbackShowCounter(string name)
        {
            // Null names are ignored before the lock is taken.
            if (name == null)
            {
                return;
            }

            lock (_sync)
            {
                // GetFeedbackShowCounter takes the same lock again, which re-entrant locking
                // allows; the first call for a name stores 1.
                _values.FeedbackShowCounters[name] = GetFeedbackShowCounter(name) + 1;
                Save();
            }
        }

        /// <summary>
        /// The looks group the user last chose; 0 until one is chosen.
        /// </summary>
        public int GetLastSelectedGroupPresetId()
        {
            lock (_sync)
            {
                return _values.LastSelectedGroupPresetId;
            }
        }

        public void SetLastSelectedGroupPresetId(int idGroup)
        {
            lock (_sync)
            {
                if (_values.LastSelectedGroupPresetId != idGroup)
                {
                    _values.LastSelectedGroupPresetId = idGroup;
                    Save();
                }
            }
        }

        /// <summary>
        /// How many filters the filters panel keeps in its Recent list.
        /// </summary>
        public int RecentFiltersMaxCount => 5;

        /// <summary>
        /// The filters most recently added from the filters panel, newest first.
        /// </summary>
        public IEnumerable<string> GetRecentFilterIdentifiers()
        {
            lock (_sync)
            {
                return _values.RecentFilterIdentifiers.ToList();
            }
        }

        /// <summary>
        /// Moves the filter to the front of the recent list, which keeps at most
        /// RecentFiltersMaxCount entries.
        /// </summary>
        public void AddRecentFilterIdentifiers(string identifier)
        {
            lock (_sync)
            {
                // Removing first keeps a filter that is added again from appearing twice; removing
                // an absent one does nothing.
                _values.RecentFilterIdentifiers.Remove(identifier);
                _values.RecentFilterIdentifiers.Insert(0, identifier);
                // With a limit of 5 and six entries after the insert, RemoveRange(5, 1) drops the
                // oldest entry, at index 5.
                if (_values.RecentFilterIdentifiers.Count > RecentFiltersMaxCount)
                {
                    _values.RecentFilterIdentifiers.RemoveRange(RecentFiltersMaxCount, _values.RecentFilterIdentifiers.Count - RecentFiltersMaxCount);
                }

                Save();
            }
        }

        /// <summary>
        /// The custom crop ratios most recently chosen, as "width:height", newest first.
        /// </summary>
        public IEnumerable<string> GetRecentCropRatios()
        {
            lock (_sync)
            {
                return _values.RecentCropRatios.ToList();
            }
        }

        /// <summary>
        /// Moves the ratio to the front of the recent list, which keeps at most five entries, as
        /// the crop panel shows them.
        /// </summary>
        public void AddRecentCropRatio(string ratio)
        {
            lock (_sync)
            {
                _values.RecentCropRatios.Remove(ratio);
                _values.RecentCropRatios.Insert(0, ratio);
                // The literal five is used here rather than RecentFiltersMaxCount, so changing
                // that property leaves crop ratios at five.
                if (_values.RecentCropRatios.Count > 5)
                {
                    _values.RecentCropRatios.RemoveRange(5, _values.RecentCropRatios.Count - 5);
                }

                Save();
            }
        }

        public IEnumerable<string> GetFavoriteFilterIdentifiers()
        {
            lock (_sync)
            {
                return _values.FavoriteFilterIdentifiers.ToList();
            }
        }

        public void AddFavoriteFilterIdentifiers(string identifier)
        {
            lock (_sync)
            {
                if (!_values.FavoriteFilterIdentifiers.Contains(identifier))
                {
                    _values.FavoriteFilterIdentifiers.Add(identifier);
                    Save();
                }
            }
        }

        public void DeleteFavoriteFilterIdentifiers(string identifier)
        {
            lock (_sync)
            {
                if (_values.FavoriteFilterIdentifiers.Remove(identifier))
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// How the last image was given out: saved to disk or shared; None before the first.
        /// </summary>
        public Common.Infrastructure.Enums.ExportType ExportType
        {
            get
            {
                lock (_sync)
                {
                    return _values.ExportType;
                }
            }
            set
            {
                lock (_sync)
                {
                    _values.ExportType = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Keeps the export's choices for the next export.
        /// </summary>
        public void SaveExportParameters(ExportParameters parameters)
        {
            // Goes through the property setter, so the lock, the null replacement and the write
            // all happen there.
            ExportParameters = parameters;
        }

        /// <summary>
        /// The export dialog's last choices.
        /// </summary>
        public ExportParameters ExportParameters
        {
            get
            {
                lock (_sync)
                {
                    return _values.ExportParameters;
                }
            }
            set
            {
                lock (_sync)
                {
                    // A null value is stored as a new default ExportParameters.
                    _values.ExportParameters = value ?? new ExportParameters();
                    Save();
                }
            }
        }

        /// <summary>
        /// The print dialog's signature.
        /// </summary>
        public SignatureSettings SignatureSettings
        {
            get
            {
                lock (_sync)
                {
                    return _values.SignatureSettings;
                }
            }
            set
            {
                lock (_sync)
                {
                    // Stored as given, null included; the stored value is null until the first
                    // assignment.
                    _values.SignatureSettings = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// The print dialog's last choices.
        /// </summary>
        public PrintParameters PrintParameters
        {
            get
            {
                lock (_sync)
                {
                    return _values.PrintParameters;
                }
            }
            set
            {
                lock (_sync)
                {
                    // Like SignatureSettings, it is null until first set and keeps a null that is
                    // assigned.
                    _values.PrintParameters = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Textures are stored under these fixed keys in CustomTextures; a key that was never set
        /// reads as null.
        /// </summary>
        public string GetCustomSkyTexture() => GetCustomTexture("Sky");

        public void SetCustomSkyTexture(string filePath) => SetCustomTexture("Sky", filePath);

        public string GetCustomColorTransferTexture() => GetCustomTexture("ColorTransfer");

        public void SetCustomColorTransferTexture(string filePath) => SetCustomTexture("ColorTransfer", filePath);

        public string GetCustomOverlayTexture() => GetCustomTexture("Overlay");

        public void SetCustomOverlayTexture(string filePath) => SetCustomTexture("Overlay", filePath);

        public IEnumerable<(Common.Infrastructure.Enums.PresetCollectionType, PresetsSortSettings)> GetPresetsSortSettings()
        {
            lock (_sync)
            {
                // Copied into a list of key and value pairs, so the caller gets a snapshot in the
                // dictionary's enumeration order.
                return _values.PresetsSortSettings.Select(x => (x.Key, x.Value)).ToList();
            }
        }

        public void SavePresetsSortSettings(Common.Infrastructure.Enums.PresetCollectionType collectionType, PresetsSortSettings sortSettings)
        {
            lock (_sync)
            {
                // Overwrites any earlier settings for this collection type.
                _values.PresetsSortSettings[collectionType] = sortSettings;
                Save();
            }
        }

        public IReadOnlySet<string> GetCollapsedExtensions()
        {
            lock (_sync)
            {
                return new HashSet<string>(_values.CollapsedExtensions);
            }
        }

        public void AddCollapsedExtension(string extensionName) => ChangeCollapsedExtensions(set => set.Add(extensionName));

        public void DeleteCollapsedExtension(string extensionName) => ChangeCollapsedExtensions(set => set.Remove(extensionName));

        /// <summary>
        /// HashSet Add and Remove return whether the set changed, so adding a name already present
        /// or removing an absent one writes nothing.
        /// </summary>
        private void ChangeCollapsedExtensions(Func<HashSet<string>, bool> change)
        {
            lock (_sync)
            {
                if (change(_values.CollapsedExtensions))
                {
                    Save();
                }
            }
        }

        private string GetCustomTexture(string filter)
        {
            lock (_sync)
            {
                return _values.CustomTextures.TryGetValue(filter, out var filePath) ? filePath : null;
            }
        }

        private void SetCustomTexture(string filter, string filePath)
        {
            lock (_sync)
            {
                // A null path is stored as a value and reads back as null.
                _values.CustomTextures[filter] = filePath;
                Save();
            }
        }

        private static Values Load(string filePath)
        {
            try
            {
                // A missing file, as on the first run, gives default Values, and nothing is
                // written until the first change.
                if (File.Exists(filePath))
                {
                    // JSON null deserialises to null, hence the fallback; properties missing from
                    // the file keep their initial values, such as IsFirstAutoDevelopUsage true.
                    return JsonSerializer.Deserialize<Values>(File.ReadAllText(filePath)) ?? new Values();
                }
            }
            catch (Exception)
            {
                // A damaged settings file starts the settings afresh.
            }

            return new Values();
        }

        private void Save()
        {
            try
            {
                // Creates the program folder when needed and does nothing when it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                // Rewrites the whole file with one serialisation of _values.
                File.WriteAllText(_filePath, JsonSerializer.Serialize(_values));
            }
            catch (Exception)
            {
                // Settings that cannot be written stay in effect for this run.
            }
        }

        /// <summary>
        /// The shape of the file: System.Text.Json reads and writes these public properties by
        /// name, so renaming one makes its stored value be ignored at the next load.
        /// </summary>
        private class Values
        {
            public List<string> FavoritePresets { get; set; } = new List<string>();

            public List<string> UserPresets { get; set; } = new List<string>();

            public int LastSelectedGroupPresetId { get; set; }

            public List<string> RecentFilterIdentifiers { get; set; } = new List<string>();

            public List<string> FavoriteFilterIdentifiers { get; set; } = new List<string>();

            /// <summary>
            /// Defaults to true, so a file without this key reads as first use.
            /// </summary>
            public bool IsFirstAutoDevelopUsage { get; set; } = true;

            /// <summary>
            /// Also true by default, until a caller sets it otherwise.
            /// </summary>
            public bool NeedShowAiBgRemoval { get; set; } = true;
            public string LastTechnicalAnalytics { get; set; }

            public bool OnContinueTrialShowed { get; set; }

            public List<string> RecentLutFiles { get; set; } = new List<string>();

            public List<string> RecentCropRatios { get; set; } = new List<string>();

            public List<string> FavoriteTools { get; set; } = new List<string>();

            public bool IsFavoriteToolsOrdered { get; set; }

            public bool IsDefaultFavoriteToolsAdded { get; set; }

            public List<string> CollapsedFilterGroups { get; set; } = new List<string>();

            public Dictionary<string, int> FeedbackShowCounters { get; set; } = new Dictionary<string, int>();

            public Dictionary<string, string> CustomTextures { get; set; } = new Dictionary<string, string>();

            public ExportParameters ExportParameters { get; set; } = new ExportParameters();

            public Common.Infrastructure.Enums.ExportType ExportType { get; set; }

            public SignatureSettings SignatureSettings { get; set; }

            public PrintParameters PrintParameters { get; set; }

            public Dictionary<string, FavoriteCollection> FavoriteCollections { get; set; } = new Dictionary<string, FavoriteCollection>();

            public Dictionary<Common.Infrastructure.Enums.PresetCollectionType, PresetsSortSettings> PresetsSortSettings { get; set; } = new Dictionary<Common.Infrastructure.Enums.PresetCollectionType, PresetsSortSettings>();
            /// <summary>
            /// A set, so duplicate names in the file collapse into one entry when it is loaded.
            /// </summary>
            public HashSet<string> CollapsedExtensions { get; set; } = new HashSet<string>();

            public VisibilitySettings VisibilitySettings { get; set; } = new VisibilitySettings();
        }

        /// <summary>
        /// A double Order lets a value such as 1.5 fall between entries at 1 and 2.
        /// </summary>
        private class FavoriteCollection
        {
            public DateTime Date { get; set; }

            public double Order { get; set; }
        }
    }
}
