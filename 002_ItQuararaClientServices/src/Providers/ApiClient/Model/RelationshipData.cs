using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model
{
    /// <summary>
    /// The identifier of a related resource, as found under a JSON:API "data" key.
    /// </summary>
    public class RelationshipData
    {
        [JsonPropertyName("id")]
        public string Id { get; set; } = string.Empty;

        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;
    }

    /// <summary>
    /// The identifier of the realm a device belongs to.
    /// </summary>
    public class RealmIdentifier : RelationshipData;
}
