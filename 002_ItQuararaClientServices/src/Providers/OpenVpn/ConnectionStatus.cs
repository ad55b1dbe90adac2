/*
 * Enumerates three connection states; Disconnected is zero, the enum's default value.
 */
namespace It.Quarara.Client.Services.Providers.OpenVpn;

public enum ConnectionStatus
{
    Disconnected,
    Connecting,
    Connected
}
