/*
 * Builds the program's folder and file paths from three roots: the user's application data folder
 * joined with the application name, the folder the program runs from, and the user's Pictures
 * folder. Most data paths add Data under the per-user root, and every template path branches from
 * one private Templates folder. Each getter recomputes its path with Path.Combine on every call
 * and creates no folder. GetTempDirectories alone lists a folder's contents, so it needs the cache
 * folder to exist. Subclasses supply the application name through the constructor and may move the
 * cache folder by overriding it.
 */
using System;
using System.IO;

namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// Paths under the user's application data folder, in a folder named after the application.
    /// </summary>
    public abstract class PathsProvider : IPathsProvider
    {
        /// <summary>
        /// Protected so subclasses can build more paths under the same Data folder the getters
        /// below use.
        /// </summary>
        protected const string DataFolderName = "Data";

        private const string CategoriesConfigFileName = "categories.json";

        /// <summary>
        /// Used unchanged as the per-user folder name. A null name is accepted here and only makes
        /// Path.Combine throw once a per-user path is asked for.
        /// </summary>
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
            // Read afresh on each call, so every per-user path below follows the current user's
            // roaming application data folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public string GetApplicationDataFolderName()
        {
            return _applicationName;
        }

        public string GetAppSettingsFolder()
        {
            // For an application named Foo this is the Foo folder inside the user's
            // AppData\Roaming.
            return Path.Combine(GetSystemAppDataFolderPath(), GetApplicationDataFolderName());
        }

        /// <summary>
        /// Virtual, so an override also changes what GetTempDirectories lists, since that method
        /// calls this one.
        /// </summary>
        public virtual string GetCacheFolderPath()
        {
            return Path.Combine(GetAppSettingsFolder(), CacheDocumentsFolderName);
        }

        public string[] GetTempDirectories()
        {
            // Returns the immediate subfolders as full paths. Directory.GetDirectories throws
            // DirectoryNotFoundException when the cache folder has not been created.
            return Directory.GetDirectories(GetCacheFolderPath());
        }

        public string GetUserPresetsPath()
        {
            // For example, root\Data\Looks\Users; GetExternalPresetsPath differs only in its last
            // segment, Extra.
            return Path.Combine(GetAppSettingsFolder(), DataFolderName, "Looks", "Users");
        }

        public string GetExternalPresetsPath()
        {
            return Path.Combine(GetAppSettingsFolder(), DataFolderName, "Looks", "Extra");
        }

        public string GetUserGuidedTutorialsFolderPath()
        {
            // Built from the program folder rather than the user profile, so every user of one
            // installation shares these files.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataFolderName, "GuidedTutorials");
        }

        public string GetDefaultTemplatesFolderPath() => Path.Combine(GetTemplatesFolderPath(), "Default");

        public string GetTemplatesCollectionsFolderPath() => Path.Combine(GetDefaultTemplatesFolderPath(), "Collections");

        /// <summary>
        /// The default categories file sits in Default, while GetCategoriesConfigFilePath uses the
        /// same file name in Purchased.
        /// </summary>
        public string GetDefaultCategoriesConfigFilePath() => Path.Combine(GetDefaultTemplatesFolderPath(), CategoriesConfigFileName);

        public string GetCategoriesConfigFilePath() => Path.Combine(GetPurchasedTemplatesFolderPath(), CategoriesConfigFileName);

        public string GetUserTemplatesFolderPath() => Path.Combine(GetTemplatesFolderPath(), "User");

        public string GetLegacyTemplatesFolderPath() => Path.Combine(GetTemplatesFolderPath(), "Legacy");

        public string GetPurchasedTemplatesFolderPath() => Path.Combine(GetTemplatesFolderPath(), "Purchased");

        public string GetXMembershipTemplatesFolderPath() => Path.Combine(GetTemplatesFolderPath(), "Membership");

        public string GetTemplatesMarketplaceFolderPath() => Path.Combine(GetTemplatesFolderPath(), "Marketplace");

        public string GetAIAssistantTemplatesFolderPath() => Path.Combine(GetTemplatesFolderPath(), "Assistant");

        public string GetPurchasedOverlaysFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "Overlays", "Purchased");

        public string GetXMembershipOverlaysFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "Overlays", "Membership");

        public string GetProfilesFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "Profiles");

        public string GetDescriptionVideosFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "Videos");

        public string GetDefaultSignaturesFolderPath() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourcesDirectoryName, "Signatures");

        public string GetCustomIccProfilesFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "IccProfiles", "Custom");

        public string GetRecommendedIccProfilesFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "IccProfiles", "Recommended");

        public string GetGenerativePath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "Generative");

        /// <summary>
        /// Private root of every template path, root\Data\Templates; changing it moves Default,
        /// User, Legacy, Purchased and the rest together.
        /// </summary>
        private string GetTemplatesFolderPath() => Path.Combine(GetAppSettingsFolder(), DataFolderName, "Templates");

        protected string GetPicturesFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        }
    }
}
