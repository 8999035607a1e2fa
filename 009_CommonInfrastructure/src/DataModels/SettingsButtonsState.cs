namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// The image settings bar's button flags for the screen shown; the state manager sets them in
    /// place and the bar reads them back.
    /// </summary>
    public class SettingsButtonsState
    {
        public bool IsOnboardingMode { get; set; }
        public bool IsEnabledQuickCompare { get; set; }
    }
}
