namespace It.Quarara.Client.Services.Providers.OpenVpn;

/// <summary>
/// The tunnel's device, address and netmask, as openvpn's --up step reported them.
/// </summary>
public class VpnNetworkInfoResult
{
    public string Device { get; set; } = string.Empty;

    public string Address { get; set; } = string.Empty;

    public string Netmask { get; set; } = string.Empty;
}
