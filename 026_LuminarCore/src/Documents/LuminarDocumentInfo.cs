/*
 * Holds bundle-style metadata for a saved document. The constructor fills every property with
 * fixed defaults, except the short version string, which comes from the running application's
 * entry assembly. All properties stay publicly settable afterwards.
 */
namespace Luminar.Core.Documents
{
    using System.Reflection;
    using Common.Core.Interfaces;

    public class LuminarDocumentInfo : IDocumentInfo
    {
        #region Properties

        public string CFBundleIdentifier { get; set; }
        public string CFBundleInfoDictionaryVersion { get; set; }
        public string CFBundleName { get; set; }
        public string CFBundlePackageType { get; set; }
        public string CFBundleShortVersionString { get; set; }
        public string CFBundleVersion { get; set; }
        public string MPMainBundleIdentifier { get; set; }
        public string DocumentVersion { get; set; }

        #endregion

        #region Constructors

        public LuminarDocumentInfo()
        {
            Init();
        }

        #endregion

        #region Methods

        private void Init()
        {
            CFBundleIdentifier = "com.luminar.lmnr";
            CFBundleInfoDictionaryVersion = "6.0";
            CFBundleName = "documentbundle";
            CFBundlePackageType = "LMNR";
           // Read when the object is built, so it reflects the process that creates the instance,
           // not whatever wrote an existing file.
           CFBundleShortVersionString = GetApplicationVersion();
            CFBundleVersion = "603";
            MPMainBundleIdentifier = "com.telmenia.luminar2018";
            DocumentVersion = string.Empty;
        }

        private string GetApplicationVersion()
        {
            var version = Assembly.GetEntryAssembly()?.GetName()?.Version ?? new System.Version("1.0.0.0");
            return string.Format($"{version.Major}.") +
                   string.Format($"{version.Minor}.") +
                   string.Format($"{version.Build}");
        }

        #endregion
    }
}
