namespace Common.Settings.Trace
{
    /// <summary>
    /// Gives the program's debug settings (the features switched on for testing).
    /// </summary>
    public interface IDebugSettingsProvider
    {
        DebugSettings GetSettings();
    }
}
