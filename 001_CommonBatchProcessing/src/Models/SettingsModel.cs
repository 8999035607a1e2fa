using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.BatchProcessing.DataModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Enums;
using Newtonsoft.Json;

namespace Common.BatchProcessing.Models
{
    /// <summary>
    /// The batch settings of the settings page: the named settings the user saved, the last used
    /// ones, and the built-in web and mail settings. Files are JSON in the settings folder.
    /// </summary>
    public class SettingsModel
    {
        private const string Extension = ".json";

        private readonly string _settingsFolder;
        private readonly string _lastUsedFile;

        /// <summary>
        /// The last used settings, when they can be read, replace those of the data.
        /// </summary>
        public SettingsModel(BatchData data, string appSettingsFolder)
        {
            Data = data;
            _settingsFolder = Path.Combine(appSettingsFolder, "BatchSettings");
            _lastUsedFile = Path.Combine(appSettingsFolder, "BatchLastUsedSettings" + Extension);
            IsLastUsedAvaliable = ReadSettings(null, true);
        }

        public BatchData Data { get; set; }

        public bool IsLastUsedAvaliable { get; set; }

        public string GetFirstFileName()
        {
            return Data.Files.FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// The saved settings by name; null when none were ever saved.
        /// </summary>
        public IEnumerable<SettingsPresetData> GetSettingsFiles()
        {
            if (!Directory.Exists(_settingsFolder))
            {
                return null;
            }

            return Directory.GetFiles(_settingsFolder, "*" + Extension)
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .Select(name => new SettingsPresetData { Name = name, Exist = true })
                .ToList();
        }

        /// <summary>
        /// Creates the export directory when it does not exist; one that cannot be created is
        /// cleared, so that the user is asked for another.
        /// </summary>
        public void CheckAndCreateDirectory()
        {
            var naming = Data.Settings.NamingSettings;
            if (string.IsNullOrEmpty(naming.ExportDirectory) || Directory.Exists(naming.ExportDirectory))
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(naming.ExportDirectory);
            }
            catch (Exception)
            {
                naming.ExportDirectory = string.Empty;
            }
        }

        public bool SaveSettings(string name)
        {
            return Write(GetSettingsPath(name));
        }

        public void SaveLastUsedSettings()
        {
            IsLastUsedAvaliable = Write(_lastUsedFile) || IsLastUsedAvaliable;
        }

        /// <summary>
        /// Reads the named settings, or the last used ones, into the data; false, with the data
        /// unchanged, when the file is missing or unreadable.
        /// </summary>
        public bool ReadSettings(string name, bool isLastUsed)
        {
            try
            {
                var settings = JsonConvert.DeserializeObject<BatchSettings>(File.ReadAllText(isLastUsed ? _lastUsedFile : GetSettingsPath(name)));
                if (settings == null)
                {
                    return false;
                }

                Data.Settings = settings;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DeleteSettings(string name)
        {
            var path = GetSettingsPath(name);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void SetLastUsedSettings()
        {
            ReadSettings(null, true);
        }

        /// <summary>
        /// JPEG for web pages: long edge of 2048 pixels, high quality.
        /// </summary>
        public void SetWebSettings()
        {
            SetOutput(2048, 80);
        }

        /// <summary>
        /// JPEG small enough to attach to a mail: long edge of 1024 pixels.
        /// </summary>
        public void SetMailSettings()
        {
            SetOutput(1024, 70);
        }

        /// <summary>
        /// Sets the resize, sharpen and export sections; where the images go, the preset and HDR
        /// stay as they are.
        /// </summary>
        private void SetOutput(int longEdge, double quality)
        {
            Data.Settings.ResizeSettings = new ResizeSettings { ResizeType = ResizeTypes.LongEdge, Width = longEdge, Height = longEdge, IsSuppressEnlarge = true };
            Data.Settings.SharpenSettings = new SharpenSettings { SharpenType = SharpenTypes.Low };
            Data.Settings.ExportSettings = new ExportSettings { FileFormat = FileFormats.JPEG, ColorSpace = ColorSpaces.sRGB, Quality = quality };
        }

        private string GetSettingsPath(string name)
        {
            return Path.Combine(_settingsFolder, name + Extension);
        }

        private bool Write(string path)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(Data.Settings, Formatting.Indented));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
