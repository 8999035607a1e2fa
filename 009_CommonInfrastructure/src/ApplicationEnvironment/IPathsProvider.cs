namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// Where the application keeps its settings, caches and resources.
    /// </summary>
    public interface IPathsProvider
    {
        string HistoryStepExtension { get; }

        string ResourcesDirectoryName { get; }

        string CacheDocumentsFolderName { get; }

        string CacheResourcesFolderName { get; }

        string GetSystemAppDataFolderPath();

        string GetApplicationDataFolderName();

        string GetAppSettingsFolder();

        string GetCacheFolderPath();

        /// <summary>
        /// The folders of the documents in the cache folder.
        /// </summary>
        string[] GetTempDirectories();

        /// <summary>
        /// The folder of the presets the user saved.
        /// </summary>
        string GetUserPresetsPath();

        /// <summary>
        /// The folder of the preset packs the user installed.
        /// </summary>
        string GetExternalPresetsPath();

        /// <summary>
        /// The folder of the installed guided tutorials, one folder a tutorial: the program's own
        /// Data\GuidedTutorials, where they ship.
        /// </summary>
        string GetUserGuidedTutorialsFolderPath();

        /// <summary>
        /// The built-in templates: their categories config, their collections and the images of
        /// their categories.
        /// </summary>
        string GetDefaultTemplatesFolderPath();

        string GetTemplatesCollectionsFolderPath();

        string GetDefaultCategoriesConfigFilePath();

        /// <summary>
        /// The categories config of the bought template collections.
        /// </summary>
        string GetCategoriesConfigFilePath();

        string GetUserTemplatesFolderPath();

        /// <summary>
        /// Templates of the older versions, made by the user.
        /// </summary>
        string GetLegacyTemplatesFolderPath();

        string GetPurchasedTemplatesFolderPath();

        string GetXMembershipTemplatesFolderPath();

        string GetTemplatesMarketplaceFolderPath();

        string GetAIAssistantTemplatesFolderPath();

        string GetPurchasedOverlaysFolderPath();

        string GetXMembershipOverlaysFolderPath();

        /// <summary>
        /// Where the engine's profiles and the tools' descriptions are kept.
        /// </summary>
        string GetProfilesFolderPath();

        string GetDescriptionVideosFolderPath();

        /// <summary>
        /// The signature images installed with the program.
        /// </summary>
        string GetDefaultSignaturesFolderPath();

        /// <summary>
        /// The ICC profiles the user imported for printing.
        /// </summary>
        string GetCustomIccProfilesFolderPath();

        /// <summary>
        /// The recommended ICC profiles downloaded from the profile catalogue.
        /// </summary>
        string GetRecommendedIccProfilesFolderPath();

        /// <summary>
        /// Where the generative tools save their results.
        /// </summary>
        string GetGenerativePath();
    }
}
