/*
 * One printer in the JSON profile catalog, with an id, a name, a list of match strings and its
 * paper entries, bound by the attribute keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Luminar.UI.DataModels.Print;
public class PrintProfileCatalogPrinter
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("match")]
    public List<string> Match { get; set; }

    [JsonPropertyName("papers")]
    public List<PrintProfileCatalogPaper> Papers { get; set; }
}
