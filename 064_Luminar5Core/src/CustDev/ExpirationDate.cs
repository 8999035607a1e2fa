/*
 * Date object inside a record; Iso is the instant MinutesToExpire compares with the clock.
 */
using System.Text.Json.Serialization;

namespace Luminar5.Core.CustDev;

public class ExpirationDate
{
	[JsonPropertyName("__type")]
	public string Type { get; set; }

	[JsonPropertyName("iso")]
	public DateTime Iso { get; set; }
}
