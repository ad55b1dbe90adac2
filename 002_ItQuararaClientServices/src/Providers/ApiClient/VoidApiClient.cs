/*
 * Implements IApiClient with members that all throw NotImplementedException. It satisfies the
 * interface without making any network call or returning any ApiResponse.
 */
using It.Quarara.Client.Services.Interfaces;

namespace It.Quarara.Client.Services.Providers.ApiClient;

public class VoidApiClient: IApiClient
{
    /// <summary>
    /// These methods are not async, so the exception is thrown at the call itself, before any Task
    /// exists, rather than when the result is awaited.
    /// </summary>
    public Task<Model.ApiResponse<Model.AutoUpdate>> CheckForUpdatesAsync(string currentVersion)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<Model.SessionResponse>> LoginAsync(Model.LoginRequest loginRequest)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<Model.SessionResponse>> MfaVerifyAsync(Model.MfaVerifyRequest mfaRequest)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<byte[]>> DownloadOvpnFileAsync(bool isL2)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<List<Model.Realm>>> GetRealmsAsync()
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<Model.DeviceData>> GetDevicesAsync(string realmId)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<Model.WorkstationData>> GetWorkstationsAsync()
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse> ConnectToRealmAsync(string realmId, Model.ConnectRealmRequest request, CancellationToken cancellationToken = default)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse<Model.TunnelResponse>> ConnectToLayer2Async(string realmId, string deviceId, Model.Layer2ConnectRequest request, CancellationToken cancellationToken = default)
    {
        throw new NotImplementedException();
    }

    public Task<Model.ApiResponse> DisconnectFromLayer2Async(string realmId, string deviceId, Model.Layer2ConnectRequest request, CancellationToken cancellationToken = default)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// SetAuthToken throws too, so no token is ever stored.
    /// </summary>
    public void SetAuthToken(string token)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Dispose also throws, so a using statement around this class raises NotImplementedException
    /// when its block ends.
    /// </summary>
    public void Dispose()
    {
        throw new NotImplementedException();
    }
}
