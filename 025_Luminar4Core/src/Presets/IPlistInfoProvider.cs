namespace Luminar4.Core.Presets
{
    /// <summary>
    /// The keys of a preset's root and of its creation info, as a migrated preset is written.
    /// </summary>
    public interface IPlistInfoProvider
    {
        string UuidKey { get; }

        string NameKey { get; }

        string CreationInfoKey { get; }

        string AppNameKey { get; }

        string VersionKey { get; }
    }
}
