namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

/// <summary>
/// Serialized with the snake_case policy, so it is sent as "email" and "mac_address".
/// </summary>
public class Layer2ConnectRequest
{
    public string Email { get; set; } = string.Empty;

    public string MacAddress { get; set; } = string.Empty;
}
