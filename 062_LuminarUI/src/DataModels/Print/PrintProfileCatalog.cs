using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Luminar.UI.DataModels.Print;

/// <summary>
/// Data model for deserializing the recommended ICC profile catalog from JSON.
/// </summary>
public class PrintProfileCatalog
{
    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("base_url")]
    public string BaseUrl { get; set; }

    [JsonPropertyName("printers")]
    public List<PrintProfileCatalogPrinter> Printers { get; set; }
}
