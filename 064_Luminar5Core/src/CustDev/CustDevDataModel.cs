/*
 * Root of the JSON reply; its results array holds the records CustDevBuild searches.
 */
using System.Text.Json.Serialization;

namespace Luminar5.Core.CustDev;

public class CustDevDataModel
{
	[JsonPropertyName("results")]
	public List<CustDevRecord> Results { get; set; }
}
