using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model
{
    /// <summary>
    /// Represents the status and data of a list of workstations.
    /// </summary>
    public class WorkstationData
    {
        /// <summary>
        /// The list of workstations data.
        /// </summary>
        [JsonPropertyName("data")]
        public List<Workstation> Data { get; set; } = new List<Workstation>();
    }
}
