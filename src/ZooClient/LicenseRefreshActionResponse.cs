/*
 * Server reply saying what to do with a license and when to ask again; it is also cached in app
 * settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace ZooClient
{
  class LicenseRefreshActionResponse
  {
    /// <summary>
    /// Action is read and written as its enum name, not its number.
    /// </summary>
    [JsonProperty("Action")]
    [JsonConverter(typeof(StringEnumConverter))]
    public LicenseRefreshAction Action { get; set; }

    [JsonProperty("RefreshAgain")]
    public DateTime RefreshAgain { get; set; }

    [JsonProperty("RevokeMessage")]
    public string RevokeMessage { get; set; }

    [JsonProperty("RevokeTitle")]
    public string RevokeTitle { get; set; }

    [JsonProperty("ProductName")]
    public string ProductName { get; set; }

    [JsonProperty("ProductId")]
    public Guid ProductId { get; set; }
  }
}
