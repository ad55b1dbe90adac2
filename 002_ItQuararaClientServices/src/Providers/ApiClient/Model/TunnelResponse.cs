using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model
{
    /// <summary>
    /// Represents the Layer 2 tunnel opened to a device.
    /// </summary>
    public class TunnelResponse
    {
        [JsonPropertyName("data")]
        public TunnelData Data { get; set; } = new TunnelData();
    }

    public class TunnelData
    {
        [JsonPropertyName("id")]
        public string Id { get; set; } = string.Empty;

        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;

        [JsonPropertyName("relationships")]
        public TunnelRelationships Relationships { get; set; } = new TunnelRelationships();
    }
}
