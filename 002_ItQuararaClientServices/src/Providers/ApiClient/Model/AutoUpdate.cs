/*
 * Holds the reply to an update check: whether a newer release exists, its download URL, its
 * version, and whether it is mandatory.
 */
using System;
using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

public class AutoUpdate
{
    [JsonPropertyName("update_available")]
    public bool IsUpdateAvailable { get; set; }

    [JsonPropertyName("url")]
    public string UpdateUrl { get; set; }


    [JsonPropertyName("version")]
    public string Version { get; set; }

    [JsonPropertyName("is_mandatory")]
    public bool IsMandatory { get; set; }
}
