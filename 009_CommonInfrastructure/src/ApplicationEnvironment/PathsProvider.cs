using System;
using System.IO;

namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// Paths under the user's application data folder, in a folder named after the application.
    /// </summary>
    public abstract class PathsProvider : IPathsProvider
    {
        protected const string DataFolderName = "Data";

        private readonly string _applicationName;

        protected PathsProvider(string applicationName)
        {
            _applicationName = applicationName;
        }

        public string HistoryStepExtension => ".history";

        public string ResourcesDirectoryName => "Resources";

        public string CacheDocumentsFolderName => "Cache";

        public string CacheResourcesFolderName => "Resources";

        public string GetSystemAppDataFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public string GetApplicationDataFolderName()
        {
            return _applicationName;
        }

        public string GetAppSettingsFolder()
        {
            return Path.Combine(GetSystemAppDataFolderPath(), GetApplicationDataFolderName());
        }

        public virtual string GetCacheFolderPath()
        {
            return Path.Combine(GetAppSettingsFolder(), CacheDocumentsFolderName);
        }

        public string[] GetTempDirectories()
        {
            return Directory.GetDirectories(GetCacheFolderPath());
        }

        public string GetUserPresetsPath()
        {
            return Path.Combine(GetAppSettingsFolder(), DataFolderName, "Looks", "Users");
        }

        public string GetExternalPresetsPath()
        {
            return Path.Combine(GetAppSettingsFolder(), DataFolderName, "Looks", "Extra");
        }

        protected string GetPicturesFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        }
    }
}
