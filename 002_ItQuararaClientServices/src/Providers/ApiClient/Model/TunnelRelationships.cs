using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model
{
    /// <summary>
    /// Represents the relationships for a VPN tunnel.
    /// </summary>
    public class TunnelRelationships
    {
        /// <summary>
        /// The device's data.
        /// </summary>
        [JsonPropertyName("device")]
        public RelationshipData Device { get; set; } = new RelationshipData();

        /// <summary>
        /// The concentrator's data.
        /// </summary>
        [JsonPropertyName("concentrator")]
        public RelationshipData Concentrator { get; set; } = new RelationshipData();

        /// <summary>
        /// The logged user's data.
        /// </summary>
        [JsonPropertyName("user")]
        public RelationshipData User { get; set; } = new RelationshipData();
    }
}
