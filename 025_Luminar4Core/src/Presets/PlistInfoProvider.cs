namespace Luminar4.Core.Presets
{
    /// <summary>
    /// The preset keys: the uuid and name that the templates' reader takes, and the creation info
    /// with its application name and version.
    /// </summary>
    public class PlistInfoProvider : IPlistInfoProvider
    {
        public string UuidKey => "uuid";

        public string NameKey => "name";

        public string CreationInfoKey => "CreationInfo";

        public string AppNameKey => "AppName";

        public string VersionKey => "Version";
    }
}
