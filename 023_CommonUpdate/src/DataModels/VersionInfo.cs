namespace Common.Update.DataModels
{
    /// <summary>
    /// The update server's version document: the newest version, the address of its description
    /// and of its installer.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }

        public string DescriptionUrl { get; set; }

        public string InstallerUrl { get; set; }

        /// <summary>
        /// A version that reads as one, and an installer to fetch.
        /// </summary>
        public bool IsValid()
        {
            return System.Version.TryParse(Version, out _) && !string.IsNullOrEmpty(InstallerUrl);
        }

        public void CopyTo(VersionInfo versionInfo)
        {
            versionInfo.Version = Version;
            versionInfo.DescriptionUrl = DescriptionUrl;
            versionInfo.InstallerUrl = InstallerUrl;
        }
    }
}
