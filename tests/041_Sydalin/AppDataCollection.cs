using Xunit;

namespace Tests.Sydalin
{
    /// <summary>
    /// Tests that point the user's application data folder at a temp folder (a process-wide
    /// setting) run alone.
    /// </summary>
    [CollectionDefinition("AppData", DisableParallelization = true)]
    public class AppDataCollection
    {
    }
}
