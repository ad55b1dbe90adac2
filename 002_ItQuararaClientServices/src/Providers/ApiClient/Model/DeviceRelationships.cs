using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model
{
    /// <summary>
    /// Represents a realm relationship in a device.
    /// </summary>
    public class DeviceRelationships
    {
        /// <summary>
        /// The realm's data.
        /// </summary>
        [JsonPropertyName("realm")]
        public RealmRelationship Realm { get; set; } = new RealmRelationship();
    }

    /// <summary>
    /// Represents a realm relationship in a device.
    /// </summary>
    public class RealmRelationship
    {
        /// <summary>
        /// The realm's data.
        /// </summary>
        [JsonPropertyName("data")]
        public RealmIdentifier Data { get; set; } = new RealmIdentifier();
    }
}
