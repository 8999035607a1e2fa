namespace Common.Settings.Trace
{
    /// <summary>
    /// The program's debug settings: one set for the run, every feature under test off until it
    /// is switched on.
    /// </summary>
    public class DebugSettingsProvider : IDebugSettingsProvider
    {
        private readonly DebugSettings _settings = new DebugSettings();

        public DebugSettings GetSettings()
        {
            return _settings;
        }
    }
}
