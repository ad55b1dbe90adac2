using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model
{
    /// <summary>
    /// Represents a workstation of the signed-in user.
    /// </summary>
    public class Workstation
    {
        [JsonPropertyName("id")]
        public string Id { get; set; } = string.Empty;

        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;
    }
}
