namespace Common.Settings.Helpers
{
    /// <summary>
    /// Reads settings files of the loader's form from a given place.
    /// </summary>
    public static class DeserializeSettingsHelper
    {
        /// <summary>
        /// False, with the settings still given, when the file is missing or can't be read.
        /// </summary>
        public static bool TryDeserializeLoaderSettings(string filePath, out LoaderSettings loaderSettings)
        {
            loaderSettings = new LoaderSettings(filePath);
            return loaderSettings.Load();
        }
    }
}
