using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Settings
{
    /// <summary>
    /// The loader's settings file (XML) in the application's settings folder.
    /// </summary>
    public class LoaderSettings
    {
        private const string FileName = "CommonSettings.xml";

        private readonly string _filePath;

        public LoaderSettings(IPathsProvider pathsProvider, int defaultPresetGroupId)
        {
            _filePath = Path.Combine(pathsProvider.GetAppSettingsFolder(), FileName);
            PresetGroupId = defaultPresetGroupId;
        }

        /// <summary>
        /// The settings in a given file, such as an older version's.
        /// </summary>
        internal LoaderSettings(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// The preset group last shown; the application's default group until the file names one.
        /// </summary>
        public int PresetGroupId { get; private set; }

        public List<string> RecentLutFiles { get; private set; } = new List<string>();

        public List<string> FavoritePresets { get; private set; } = new List<string>();

        public List<string> FavoritePresetCollections { get; private set; } = new List<string>();

        public List<string> UserPresets { get; private set; } = new List<string>();

        /// <summary>
        /// Reads the file; false when it is missing or can't be read.
        /// </summary>
        public bool Load()
        {
            if (!File.Exists(_filePath))
            {
                return false;
            }

            try
            {
                using var stream = File.OpenRead(_filePath);
                var data = (LoaderData)new XmlSerializer(typeof(LoaderData)).Deserialize(stream);
                RecentLutFiles = data.RecentLutFiles ?? new List<string>();
                PresetGroupId = data.PresetGroupId ?? PresetGroupId;
                FavoritePresets = data.FavoritePresets ?? new List<string>();
                FavoritePresetCollections = data.FavoritePresetCollections ?? new List<string>();
                UserPresets = data.UserPresets ?? new List<string>();
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning($"Cannot read loader settings {_filePath}", ex);
                return false;
            }
        }

        /// <summary>
        /// What the file holds.
        /// </summary>
        [XmlRoot("LoaderSettings")]
        public class LoaderData
        {
            public int? PresetGroupId { get; set; }
            public List<string> RecentLutFiles { get; set; }
            public List<string> FavoritePresets { get; set; }
            public List<string> FavoritePresetCollections { get; set; }
            public List<string> UserPresets { get; set; }
        }
    }
}
