/*
 * One remote key record as read by System.Text.Json. CustDevBuild reads only Key for matching and
 * ExpirationDate for the expiry check.
 */
using System.Text.Json.Serialization;

namespace Luminar5.Core.CustDev;

public class CustDevRecord
{
	[JsonPropertyName("objectId")]
	public string ObjectId { get; set; }

	[JsonPropertyName("key")]
	public string Key { get; set; }

	[JsonPropertyName("expirationDate")]
	public ExpirationDate ExpirationDate { get; set; }

	[JsonPropertyName("info")]
	public string Info { get; set; }

	[JsonPropertyName("createdAt")]
	public DateTime CreatedAt { get; set; }

	[JsonPropertyName("updatedAt")]
	public DateTime UpdatedAt { get; set; }
}
