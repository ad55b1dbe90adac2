using It.Quarara.Client.Services.Providers.OpenVpn;
using System.Runtime.Versioning;

namespace It.Quarara.Client.Services.Interfaces
{
    /// <summary>
    /// Opens and closes one OpenVPN tunnel. The events report connection changes and failures, so
    /// handlers should be attached before connecting.
    /// </summary>
    public interface IOpenVpnConnector : IDisposable
    {
        event EventHandler<ConnectionEventArgs> OnConnected;
        event EventHandler<ConnectionEventArgs> OnDisconnected;
        event EventHandler<ConnectionErrorEventArgs> OnError;

        /// <summary>
        /// Enable auto add to network adapter.
        /// </summary>
        [SupportedOSPlatform("windows")]
        Task PrepareTap();

        /// <summary>
        /// Connect the client to the VPN.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token for the operation.</param>
        [SupportedOSPlatform("windows")]
        Task ConnectAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Disconnect the client from the VPN.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Indicates whether the OpenVPN tunnel is established and it has finished TLS and OCC exchanges, tunnel keys were negotiated. 
        /// </summary>
        /// <returns>Whether the tunnel is connected and whether the VPN connection needs approval.</returns>
        Task<(bool isConnected, bool vpnNeedApprove)> IsConnectionReady();

        /// <summary>
        /// Indicates whether the client is connected to the VPN (Openvpn tunnel connection).
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// Resets the connection timestamp read back through ConnectedAt.
        /// </summary>
        void UpdateConnectedAt();

        /// <summary>
        /// Fixed when the connector is built; a Layer 2 tunnel needs a new connector rather than a
        /// change on this one.
        /// </summary>
        bool IsL2 { get; }

        /// <summary>
        /// Null while no connection time has been recorded.
        /// </summary>
        DateTime? ConnectedAt { get; }
       
        /// <summary>
        /// Returns the network details for the active tunnel.
        /// </summary>
        VpnNetworkInfoResult GetVpnUpFileInfo();
    }
}
