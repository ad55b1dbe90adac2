/*
 * Maps the device list for a realm as a top-level data array. Each item has id, type, attributes
 * and relationships, and the attributes nest Layer2 details and their user.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

public class DeviceData
{
    /// <summary>
    /// This property has no JsonPropertyName; the client's snake_case policy reads it from data,
    /// and a missing member leaves the empty list.
    /// </summary>
    public List<Device> Data { get; set; } = [];
}

[DebuggerDisplay("{Id} - {Attributes.Name}")]
public class Device
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("type")]
    public string Type { get; set; } = string.Empty;
    
    /// <summary>
    /// Nested objects start as new instances, so a missing member yields an empty object rather
    /// than null; an explicit JSON null still sets null.
    /// </summary>
    [JsonPropertyName("attributes")]
    public DeviceAttributes Attributes { get; set; } = new();
    
    [JsonPropertyName("relationships")]
    public DeviceRelationships Relationships { get; set; } = new();
}

public class DeviceAttributes
{
    [JsonPropertyName("service_tag")]
    public string ServiceTag { get; set; } = string.Empty;

    [JsonPropertyName("connection_state")]
    public string ConnectionState { get; set; } = string.Empty;

    [JsonPropertyName("device_model")]
    public string DeviceModel { get; set; } = string.Empty;
    
    /// <summary>
    /// The JSON key is r_series? with the question mark as part of the name.
    /// </summary>
    [JsonPropertyName("r_series?")]
    public bool IsRSeries { get; set; } = false;


    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("quarara_network")]
    public string QuararaNetwork { get; set; } = string.Empty;


    [JsonPropertyName("quarara_address")]
    public string QuararaAddress { get; set; } = string.Empty;


    [JsonPropertyName("layer2_module")]
    public bool Layer2Module { get; set; }

    [JsonPropertyName("layer2")]
    public Layer2Info Layer2 { get; set; } = new();
}

public class Layer2Info
{
    /// <summary>
    /// Unlike most fields in this file, Ifaddr, Name and Email have no default and stay null when
    /// their member is absent.
    /// </summary>
    [JsonPropertyName("ifaddr")]
    public string Ifaddr { get; set; }

    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }

    [JsonPropertyName("user")]
    public Layer2User User { get; set; } = new();
}

public class Layer2User
{
    [JsonPropertyName("name")]
    public string Name { get; set; }


    [JsonPropertyName("email")]
    public string Email { get; set; }
}
