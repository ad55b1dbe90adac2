namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

/// <summary>
/// Represents the file in OVPN format with data to connect to the VPN.
/// </summary>
public class OvpnFileResponse
{
    /// <summary>
    /// Contains the file in OVPN format.
    /// </summary>
    public string OvpnCert { get; set; } = string.Empty;
}
