using It.Quarara.Client.Services.Providers.ApiClient.Model;

namespace It.Quarara.Client.Services.Interfaces;

/// <summary>
/// Interface for interacting with the API.
/// This interface defines methods for application authentication, authorization, and API calls.
/// It is intended for use by the VPN client or other integrated applications.
/// </summary>
public interface IApiClient : IDisposable
{
    /// <summary>
    /// Checks if there are any updates for the OpenVPN client.
    /// </summary>
    /// <param name="currentVersion">Current app version.</param>
    Task<ApiResponse<AutoUpdate?>> CheckForUpdatesAsync(string currentVersion);

    /// <summary>
    /// Authenticates a user by login email and password.
    /// </summary>
    /// <param name="loginRequest">Model to login request.</param>
    Task<ApiResponse<SessionResponse?>> LoginAsync(LoginRequest loginRequest);

    /// <summary>
    /// Verifies MFA (Multi-Factor Authentication) code and completes login.
    /// </summary>
    /// <param name="mfaRequest">Model to MFA verification request.</param>
    Task<ApiResponse<SessionResponse?>> MfaVerifyAsync(MfaVerifyRequest mfaRequest);

    /// <summary>
    /// Download OVPN file.
    /// </summary>
    /// <param name="isL2">Indicates if the connection is Layer 2.</param>
    Task<ApiResponse<byte[]?>> DownloadOvpnFileAsync(bool isL2);

    /// <summary>
    /// Gets a list of realms from the system.
    /// </summary>
    Task<ApiResponse<List<Realm>?>> GetRealmsAsync();

    /// <summary>
    /// Gets a list of devices based on the provided realm ID.
    /// </summary>
    /// <param name="realmId">Unique identifier of the realm for which to retrieve devices.</param>
    Task<ApiResponse<DeviceData?>> GetDevicesAsync(string realmId);

    /// <summary>
    /// Gets a list of workstations.
    /// </summary>
    Task<ApiResponse<WorkstationData?>> GetWorkstationsAsync();

    /// <summary>
    /// Connects to a realm using the provided credentials.
    /// </summary>
    /// <param name="realmId">Unique identifier of the realm to connect to.</param>
    /// <param name="request">Request containing the username and password for authentication.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    Task<ApiResponse> ConnectToRealmAsync(string realmId, ConnectRealmRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Connects to the specified realm as a Layer 2 member.
    /// </summary>
    /// <param name="realmId">Unique identifier of the realm.</param>
    /// <param name="deviceId">Unique identifier of the device.</param>
    /// <param name="request">Request containing MAC address for authentication.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    Task<ApiResponse<TunnelResponse?>> ConnectToLayer2Async(string realmId, string deviceId, Layer2ConnectRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Disconnects from the specified device within a realm.
    /// </summary>
    /// <param name="realmId">Unique identifier of the realm.</param>
    /// <param name="deviceId">Unique identifier of the device.</param>
    /// <param name="request">Request containing MAC address for authentication.</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation.</param>
    Task<ApiResponse> DisconnectFromLayer2Async(string realmId, string deviceId, Layer2ConnectRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Sets the authentication token to be used for subsequent API interactions.
    /// </summary>
    /// <param name="token">New authentication token.</param>
    void SetAuthToken(string token);
}
