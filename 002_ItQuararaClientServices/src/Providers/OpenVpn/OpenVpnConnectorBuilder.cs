using It.Quarara.Client.Services.Interfaces;

namespace It.Quarara.Client.Services.Providers.OpenVpn;

/// <summary>
/// Builds connectors that run the given openvpn on the realm or the Layer 2 config file.
/// </summary>
public class OpenVpnConnectorBuilder : IOpenVpnConnectorBuilder
{
    private readonly string _openVpnPath;
    private readonly string _realmConfigPath;
    private readonly string _l2ConfigPath;

    public OpenVpnConnectorBuilder(string openVpnPath, string realmConfigPath, string l2ConfigPath)
    {
        _openVpnPath = openVpnPath;
        _realmConfigPath = realmConfigPath;
        _l2ConfigPath = l2ConfigPath;
    }

    /// <inheritdoc />
    public IOpenVpnConnector Build(bool isL2, string username, string password)
        => new OpenVpnConnector(_openVpnPath, isL2 ? _l2ConfigPath : _realmConfigPath, isL2, username, password);
}
