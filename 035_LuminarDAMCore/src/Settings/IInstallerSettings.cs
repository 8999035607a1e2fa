namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The choices made when the program was installed.
    /// </summary>
    public interface IInstallerSettings
    {
        /// <summary>
        /// True when the user chose at installation to send no analytics.
        /// </summary>
        bool IsAnalyticsDisabled { get; }
    }
}
