/*
 * One paper entry of a printer in the JSON profile catalog; each property binds to the key named
 * in its attribute, such as media_level.
 */
using System.Text.Json.Serialization;

namespace Luminar.UI.DataModels.Print;

public class PrintProfileCatalogPaper
{
    [JsonPropertyName("vendor")]
    public string Vendor { get; set; }

    [JsonPropertyName("paper")]
    public string Paper { get; set; }

    [JsonPropertyName("surface")]
    public string Surface { get; set; }

    [JsonPropertyName("hash")]
    public string Hash { get; set; }

    [JsonPropertyName("media")]
    public string Media { get; set; }

    [JsonPropertyName("media_level")]
    public string MediaLevel { get; set; }
}
