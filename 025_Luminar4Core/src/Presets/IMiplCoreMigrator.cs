using Newtonsoft.Json.Linq;

namespace Luminar4.Core.Presets
{
    /// <summary>
    /// Brings an older preset file to the current preset form; throws when the file can't be read.
    /// </summary>
    public interface IMiplCoreMigrator
    {
        JObject MigratePreset(string filePath, string appVersion);
    }
}
