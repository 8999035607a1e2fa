namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// The choices made when the program was installed; this build's installer makes none, so
    /// analytics stay as the program's settings have them.
    /// </summary>
    public class InstallerSettings : IInstallerSettings
    {
        public bool IsAnalyticsDisabled { get; set; }
    }
}
