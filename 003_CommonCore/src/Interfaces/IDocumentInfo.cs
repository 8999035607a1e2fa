namespace Common.Core.Interfaces
{
    /// <summary>
    /// The bundle information stored at the root of a document file.
    /// </summary>
    public interface IDocumentInfo
    {
        string CFBundleIdentifier { get; set; }

        string CFBundleInfoDictionaryVersion { get; set; }

        string CFBundleName { get; set; }

        string CFBundlePackageType { get; set; }

        string CFBundleShortVersionString { get; set; }

        string CFBundleVersion { get; set; }

        string MPMainBundleIdentifier { get; set; }

        string DocumentVersion { get; set; }
    }
}
