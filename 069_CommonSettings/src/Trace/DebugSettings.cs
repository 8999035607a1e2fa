namespace Common.Settings.Trace
{
    /// <summary>
    /// The debug settings: which features under test are switched on.
    /// </summary>
    public class DebugSettings
    {
        public FeatureTogglingSettings FeatureToggling { get; set; } = new FeatureTogglingSettings();
    }

    /// <summary>
    /// Features under test; each is off unless switched on.
    /// </summary>
    public class FeatureTogglingSettings
    {
        /// <summary>
        /// History steps are kept as the engine's own state rather than as serialized edits.
        /// </summary>
        public bool MiplStateManagement { get; set; }
    }
}
