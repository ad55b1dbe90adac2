/*
 * Maps the two error body shapes the server returns: an error_type/error_message pair, or a single
 * errors string.
 */
using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

public class ApiError
{
    [JsonPropertyName("error_type")]
    public string Code { get; set; } = string.Empty;

    [JsonPropertyName("error_message")]
    public string Message { get; set; } = string.Empty;
}

public class ApiErrorSingleMessage
{
    [JsonPropertyName("errors")]
    public string Message { get; set; } = string.Empty;
}
