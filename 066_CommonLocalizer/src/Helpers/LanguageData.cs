namespace Common.Localizer.Helpers
{
    /// <summary>
    /// The files of one interface language.
    /// </summary>
    public class LanguageData
    {
        public LanguageData(string stringsFile)
        {
            StringsFile = stringsFile;
        }

        public string StringsFile { get; }
    }
}
