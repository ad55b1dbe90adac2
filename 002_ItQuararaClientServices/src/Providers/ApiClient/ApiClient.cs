/*
 * Sends calls to the client API over one shared HttpClient and reports every outcome as an
 * ApiResponse value. Each request method logs, picks or builds a RequestConfig holding its method
 * and path, serializes any body to snake_case JSON and passes it to one of two private
 * SendRequestAsync overloads. The generic overload decodes a 2xx body into the requested type; the
 * other only checks the status. Both decode non-2xx bodies into an ApiError and convert exceptions
 * raised while sending or reading into failed responses instead of rethrowing. SetAuthToken and
 * Dispose act on the shared client, so they affect every request sent after them.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using It.Quarara.Client.Services.Interfaces;
using It.Quarara.Client.Services.Providers.ApiClient.Model;

namespace It.Quarara.Client.Services.Providers.ApiClient;

/// <summary>
/// Provides methods for making API requests to a server.
/// </summary>
public class ApiClient : IApiClient
{
    /// <summary>
    /// Fixed method/path pairs shared by all instances. Endpoints that embed a realm, device or
    /// version are built per call instead. Paths resolve against the HttpClient's BaseAddress when
    /// sent.
    /// </summary>
    private static readonly RequestConfig RequestLogin = new(HttpMethod.Post, "/api/client/sessions");
    private static readonly RequestConfig RequestMfa = new(HttpMethod.Post, "api/client/sessions/mfa_verify");
    private static readonly RequestConfig RequestRealmVpnFile = new(HttpMethod.Get, "/api/client/files/ovpn");
    private static readonly RequestConfig RequestL2VpnFile = new(HttpMethod.Get, "/api/client/files/l2_ovpn");
    private static readonly RequestConfig RequestGetRealms = new(HttpMethod.Get, "/api/client/realms");
    private static readonly RequestConfig RequestGetWorkstations = new(HttpMethod.Get, "/api/client/workstations");

    /// <summary>
    /// One HttpClient serves every request, so its BaseAddress, Timeout and default Authorization
    /// header apply to all calls until Dispose.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _jsonOptions;
    /// <summary>
    /// Backing field for Logger, filled on first use rather than in the constructor.
    /// </summary>
    private ILogger? _logger;

    /// <summary>
    /// Builds the logger lazily with double-checked locking. The unlocked null test keeps later
    /// reads cheap, and the second test inside the lock stops two threads that both saw null from
    /// building two loggers. The first access also logs the endpoint and timeout, so that line
    /// appears on first use, not at construction.
    /// </summary>
    private ILogger Logger
    {
        get
        {
            if (_logger == null)
            {
                lock (this)
                {
                    if (_logger == null)
                    {
                        _logger = ServicesProvider.LoggerBuilder.Build(typeof(ApiClient));
                        _logger.Info($"ApiClient created with endpoint {_httpClient.BaseAddress} and timeout {_httpClient.Timeout}");
                    }
                }
            }

            return _logger;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApiClient"/> class with the specified base URL and timeout.
    /// </summary>
    /// <param name="baseUrl">The base URL of the API.</param>
    /// <param name="timeoutInSeconds">The timeout duration for API requests in seconds. Default is 30 seconds. If [0 or less] -> InfiniteTimeSpan</param>
    public ApiClient(string baseUrl, int timeoutInSeconds = 30)
    {
        _httpClient = new HttpClient();

        // Snake_case naming, e.g. a property named OvpnCert is read from ovpn_cert. Explicit
        // JsonPropertyName attributes on the model classes take precedence over this policy.
        this._jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower
        };

        // baseUrl must be an absolute URI; otherwise new Uri throws UriFormatException before the
        // timeout is set.
        _httpClient.BaseAddress = new Uri(baseUrl);
        // Example: 30 gives 30 seconds, while 0 or -5 give InfiniteTimeSpan, so requests then end
        // only on cancellation or a network error.
        _httpClient.Timeout = timeoutInSeconds <= 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromSeconds(timeoutInSeconds);
    }

    /// <inheritdoc />
    public async Task<ApiResponse<AutoUpdate>> CheckForUpdatesAsync(string currentVersion)
    {
        Logger.Info($"Checking for update. Current version is: {currentVersion}");
        // Platform and architecture are fixed in the query, and currentVersion is inserted as
        // given, e.g. 1.2.3 yields current_version=1.2.3.
        var autoUpdate = new RequestConfig(HttpMethod.Get, $"/api/client/releases/check?platform=windows&architecture=x86_64&current_version={currentVersion}");
        return await SendRequestAsync<AutoUpdate>(autoUpdate);
    }

    /// <inheritdoc />
    public void SetAuthToken(string token)
    {
        // token must be at least three characters long, or the range slice throws
        // ArgumentOutOfRangeException before the header is set.
        Logger.Info($"Setting auth token {token[..3]}***");
        // Replaces the client-wide header, so every request sent afterwards, from any method,
        // carries this bearer token.
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
    }

    #region V1

    /// <inheritdoc />
    public async Task<ApiResponse<SessionResponse>> LoginAsync(LoginRequest loginRequest)
    {
        Logger.Info($"Logging in as {loginRequest.Email}");
        // Disposing the request after sending also disposes its content, so each StringContent
        // built here serves exactly one call.
        var content = new StringContent(
            JsonSerializer.Serialize(
                loginRequest,
                _jsonOptions),
            Encoding.UTF8,
            "application/json");

        // singleErrorResponse makes a failed login read its body as a single errors string rather
        // than an error_type/error_message pair.
        return await SendRequestAsync<SessionResponse>(RequestLogin, content, singleErrorResponse: true);
    }

    /// <inheritdoc />
    public async Task<ApiResponse<SessionResponse>> MfaVerifyAsync(MfaVerifyRequest mfaRequest)
    {
        Logger.Info("Sending MFA *****");
        var content = new StringContent(
            JsonSerializer.Serialize(
                mfaRequest,
                _jsonOptions),
            Encoding.UTF8,
            "application/json");

        return await SendRequestAsync<SessionResponse>(RequestMfa, content, singleErrorResponse: true);
    }

    /// <inheritdoc />
    public async Task<ApiResponse<byte[]>> DownloadOvpnFileAsync(bool isL2)
    {
        Logger.Info($"Download OpenVPN file: {(isL2 ? "L2" : "Realm")}");
        // The body is decoded as OvpnFileResponse first; the file itself travels Base64-encoded
        // inside it.
        var response = await SendRequestAsync<OvpnFileResponse>(isL2 ? RequestL2VpnFile : RequestRealmVpnFile);
        // Data is null on failure and also when a 2xx body is the JSON literal null, so both cases
        // copy the original error and status into the byte-array response.
        if (!response.IsSuccess || response.Data == null)
        {
            // Return an unsuccessful ApiResponse<byte[]> with the same error and status code
            return new ApiResponse<byte[]>
            {
                IsSuccess = false,
                Error = response.Error,
                StatusCode = response.StatusCode
            };
        }

        try
        {
            Logger.Debug("Converting Base64 file from response");
            // Decode the Base64 string to a byte array
            var bytes = Convert.FromBase64String(response.Data.OvpnCert);

            // Return a successful ApiResponse<byte[]> with the byte array data
            return new ApiResponse<byte[]>
            {
                IsSuccess = true,
                Data = bytes,
                StatusCode = HttpStatusCode.OK
            };
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to get OpenVPN configuration file - L2: {isL2}", nameof(DownloadOvpnFileAsync), ex);

            // StatusCode 0 is not an HTTP status. It separates a decoding failure after a
            // successful download from codes the server sent.
            return new ApiResponse<byte[]>
            {
                IsSuccess = false,
                Error = new ApiError { Code = "FILE_ERROR", Message = ex.Message },
                StatusCode = 0
            };
        }
    }

    /// <inheritdoc />
    public async Task<ApiResponse<List<Realm>>> GetRealmsAsync()
    {
        Logger.Info($"Getting realms from API");
        return await SendRequestAsync<List<Realm>>(RequestGetRealms);
    }

    public async Task<ApiResponse<DeviceData>> GetDevicesAsync(string realmId)
    {
        Logger.Info($"Getting devices from API");
        // realmId is interpolated into the path, e.g. realm abc gives
        // /api/client/realms/abc/devices.
        return await SendRequestAsync<DeviceData>(new RequestConfig(HttpMethod.Get, $"/api/client/realms/{realmId}/devices"));
    }

    public async Task<ApiResponse<WorkstationData>> GetWorkstationsAsync()
    {
        Logger.Info($"Getting workstations from API");
        return await SendRequestAsync<WorkstationData>(RequestGetWorkstations);
    }

    /// <inheritdoc />
    public async Task<ApiResponse> ConnectToRealmAsync(string realmId, ConnectRealmRequest request, CancellationToken cancellationToken = default)
    {
        Logger.Info($"Connecting to realm {realmId} - username: {request.Username}");
        var content = new StringContent(
            JsonSerializer.Serialize(
                request,
                _jsonOptions),
            Encoding.UTF8,
            "application/json");

        // Uses the non-generic send, so only the status and any error body matter; a 2xx body is
        // never read.
        return await SendRequestAsync(new RequestConfig(HttpMethod.Put, $"/api/client/realms/{realmId}/connect"), content, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<ApiResponse<TunnelResponse>> ConnectToLayer2Async(string realmId, string deviceId, Layer2ConnectRequest request, CancellationToken cancellationToken = default)
    {
        Logger.Info($"Connecting L2 to device {deviceId}, realm {realmId} - username: {request.Email}");
        var content = new StringContent(
            JsonSerializer.Serialize(
                request,
                _jsonOptions),
            Encoding.UTF8,
            "application/json");

        // The 2xx body is decoded into TunnelResponse. The caller's token can cancel both the send
        // and the body reading.
        return await SendRequestAsync<TunnelResponse>(new RequestConfig(HttpMethod.Post, $"/api/client/realms/{realmId}/devices/{deviceId}/layer2_connect"), content, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<ApiResponse> DisconnectFromLayer2Async(string realmId, string deviceId, Layer2ConnectRequest request, CancellationToken cancellationToken = default)
    {
        Logger.Info($"Disconnecting L2 from device {deviceId}, realm {realmId} - username: {request.Email}");
        var content = new StringContent(
            JsonSerializer.Serialize(
                request,
                _jsonOptions),
            Encoding.UTF8,
            "application/json");

        // Sends the same body shape as ConnectToLayer2Async but reads no response data.
        return await SendRequestAsync(new RequestConfig(HttpMethod.Post, $"/api/client/realms/{realmId}/devices/{deviceId}/layer2_disconnect"), content, cancellationToken);
    }

    #endregion

    /// <summary>
    /// Sends an HTTP request asynchronously and returns the response.
    /// </summary>
    /// <param name="requestConfig">The configuration for the HTTP request.</param>
    /// <param name="content">The content of the HTTP request.</param>
    /// <param name="cancellationToken">The cancellation token for the asynchronous operation.</param>
    /// <returns>A task representing the asynchronous operation, which returns the ApiResponse with the response object.</returns>
    private async Task<ApiResponse> SendRequestAsync(RequestConfig requestConfig, HttpContent? content = null, CancellationToken cancellationToken = default)
    {
        Logger.Debug($"Calling API {requestConfig}");
        try
        {
            HttpResponseMessage responseMessage;
            // The request is disposed as soon as SendAsync returns, which also disposes the passed
            // content. The response is held in responseMessage and outlives this block.
            using (var request = requestConfig.CreateRequest())
            {
                if (content != null) // Only add content if body present
                {
                    Logger.Verbose("Making call with content");
                    request.Content = content;
                }
                else
                {
                    Logger.Verbose("Making empty call");
                }


                // HttpClient throws HttpRequestException for network failures and
                // TaskCanceledException for cancellation or its own Timeout; both end in the first
                // catch below.
                responseMessage = await _httpClient.SendAsync(request, cancellationToken);

                Logger.Verbose("Empty call ended");
            }

            // Disposing the response frees its connection, also when its body is never read.
            using var sentResponse = responseMessage;

            // Any 2xx counts as success, e.g. 200 or 204, while 199 and 300 go on to error
            // handling.
            if ((int)responseMessage.StatusCode >= 200 && (int)responseMessage.StatusCode < 300)
            {
                Logger.Verbose($"Empty call was successful. Code: {responseMessage.StatusCode}");
                return ApiResponse.Success(responseMessage.StatusCode);
            }

            Logger.Warning($"Empty call failed with code: {responseMessage.StatusCode}. Reading error content.");
            // An empty or non-JSON error body throws JsonException, which the general catch
            // reports as UNEXPECTED_ERROR.
            var responseStream = await responseMessage.Content.ReadAsStreamAsync(cancellationToken);
            var errorResponse = await JsonSerializer.DeserializeAsync<ApiError>(responseStream, _jsonOptions, cancellationToken);
            Logger.Verbose(errorResponse == null ? "Empty call returned empty error" : $"Empty call error has specific code: {errorResponse.Code} and message {errorResponse.Message}");

            // A body of JSON null yields UNKNOWN_ERROR. A body of {} yields an ApiError with empty
            // Code and Message, since both fields default to empty strings.
            return ApiResponse.Fail(errorResponse ?? new ApiError { Code = "UNKNOWN_ERROR", Message = "Unknown error" }, responseMessage.StatusCode);
        }
        catch (Exception e) when ((e is TaskCanceledException) || (e is HttpRequestException))
        {
            Logger.Error("Empty call failed to request", nameof(SendRequestAsync), e);
            // Network failures and cancellations, timeouts included, all become REQUEST_FAILED
            // with status 500, though the server sent no such status.
            return ApiResponse.Fail(new ApiError { Code = "REQUEST_FAILED", Message = e.Message }, HttpStatusCode.InternalServerError);
        }
        catch (Exception e)
        {
            Logger.Error("Empty call threw exception", nameof(SendRequestAsync), e);
            return ApiResponse.Fail(new ApiError { Code = "UNEXPECTED_ERROR", Message = e.Message }, HttpStatusCode.InternalServerError);
        }
    }

    /// <summary>
    /// Sends an HTTP request asynchronously and returns the response.
    /// </summary>
    /// <typeparam name="T">The type of the response object.</typeparam>
    /// <param name="requestConfig">The configuration for the request.</param>
    /// <param name="content">The content of the request.</param>
    /// <param name="cancellationToken">The cancellation token for the asynchronous operation.</param>
    /// <returns>A task representing the asynchronous operation, which returns the ApiResponse with the response object.</returns>
    private async Task<ApiResponse<T>> SendRequestAsync<T>(RequestConfig requestConfig, HttpContent? content = null, CancellationToken cancellationToken = default, bool singleErrorResponse = false)
    {
        Logger.Debug($"Calling API {requestConfig}. Has content: {content != null} of type {typeof(T).Name}");

        try
        {
            // The request and response both stay open until the end of this block, so the body is
            // read while the connection is still held.
            using (var request = requestConfig.CreateRequest())
            {
                if (content != null) // Only add content if body present
                {
                    request.Content = content;
                }

                Logger.Verbose("Making call with response");
                using var responseMessage = await _httpClient.SendAsync(request, cancellationToken);

                Logger.Verbose("Call with response ended. Reading content.");
                // The body stream is opened before the status check, so the same stream feeds
                // either the success decoding or the error decoding.
                var responseStream = await responseMessage.Content.ReadAsStreamAsync(cancellationToken);

                if ((int)responseMessage.StatusCode >= 200 && (int)responseMessage.StatusCode < 300)
                {
                    Logger.Verbose($"Call with response was successful. Code: {responseMessage.StatusCode}. Reading content.");
                    // An empty or malformed body throws JsonException and is reported as
                    // JSON_ERROR with 400, even when the server answered 2xx. A literal null body
                    // passes as success with null Data.
                    var successResponse = await JsonSerializer.DeserializeAsync<T>(responseStream, _jsonOptions, cancellationToken);

                    Logger.Verbose("Response read successfully.");
                    return ApiResponse<T>.Success(successResponse!, responseMessage.StatusCode);
                }

                Logger.Warning($"Response returned code: {responseMessage.StatusCode}.");
                ApiError? errorResponse;
                // singleErrorResponse chooses which of the two ApiError body shapes to expect;
                // both branches fall back to UNKNOWN_ERROR when the body decodes to null.
                if (!singleErrorResponse)
                {
                    Logger.Verbose("Reading complex error.");
                    errorResponse = await JsonSerializer.DeserializeAsync<ApiError>(responseStream, _jsonOptions, cancellationToken);
                    Logger.Verbose(errorResponse == null ? "Empty call returned empty error" : $"Empty call error has specific code: {errorResponse.Code} and message {errorResponse.Message}");
                }
                else
                {
                    // Expects a body whose errors member is a string, and in this branch the Code
                    // is UNKNOWN_ERROR in both outcomes. An array or object under errors throws
                    // JsonException and ends as JSON_ERROR.
                    var singleMessageError = await JsonSerializer.DeserializeAsync<ApiErrorSingleMessage>(responseStream, _jsonOptions, cancellationToken);
                    Logger.Verbose($"Returning single error message: {singleMessageError?.Message}");

                    if (singleMessageError == null)
                    {
                        Logger.Verbose("Returning with null single error message.");
                        return ApiResponse<T>.Fail(new ApiError { Code = "UNKNOWN_ERROR", Message = "Unknown error occurred" }, responseMessage.StatusCode);
                    }

                    Logger.Verbose("Returning with custom error message.");
                    return ApiResponse<T>.Fail(new ApiError { Code = "UNKNOWN_ERROR", Message = singleMessageError.Message }, responseMessage.StatusCode);
                }

                return ApiResponse<T>.Fail(errorResponse ?? new ApiError { Code = "UNKNOWN_ERROR", Message = "Unknown error occurred" }, responseMessage.StatusCode);
            }
        }
        catch (TaskCanceledException ex) when (ex.CancellationToken == cancellationToken)
        {
            // This catch matches only when the exception carries the caller's own token. Caller
            // cancellation therefore maps to CANCELLED, and other cancellations fall through to
            // the TIMEOUT catch below, so these catches must stay in this order.
            Logger.Warning("Request was cancelled from outside", nameof(SendRequestAsync), ex);
            return ApiResponse<T>.Fail(new ApiError { Code = "CANCELLED", Message = "Request was cancelled." }, HttpStatusCode.InternalServerError);
        }
        catch (HttpRequestException ex)
        {
            Logger.Warning("Request got Http exception", nameof(SendRequestAsync), ex);
            // Uses the status the exception carries when there is one, or 500 otherwise, e.g. a
            // refused connection carries no status and reports 500.
            var statusCode = ex.StatusCode.GetValueOrDefault(HttpStatusCode.InternalServerError);
            return ApiResponse<T>.Fail(new ApiError { Code = "HTTP_ERROR", Message = ex.Message }, statusCode);
        }
        catch (TaskCanceledException ex)
        {
            Logger.Warning("Task was cancelled unexpectedly", nameof(SendRequestAsync), ex);
            // Reached by a TaskCanceledException not tied to the caller's token, which is how
            // HttpClient signals that its Timeout elapsed; it is reported as 408.
            return ApiResponse<T>.Fail(new ApiError { Code = "TIMEOUT", Message = "Request timed out" }, HttpStatusCode.RequestTimeout);
        }
        catch (JsonException ex)
        {
            Logger.Warning("Request has unexpected body, impossible to parse", nameof(SendRequestAsync), ex);
            // A body that does not fit T, ApiError or ApiErrorSingleMessage is reported as 400,
            // whatever status the server returned.
            return ApiResponse<T>.Fail(new ApiError { Code = "JSON_ERROR", Message = ex.Message }, HttpStatusCode.BadRequest);
        }
        catch (Exception ex)
        {
            Logger.Warning("Unexpected call error", nameof(SendRequestAsync), ex);
            return ApiResponse<T>.Fail(new ApiError { Code = "UNEXPECTED", Message = ex.Message }, HttpStatusCode.InternalServerError);
        }
    }

    /// <summary>
    /// After this, SendAsync throws ObjectDisposedException, which both send methods catch and
    /// return as failed responses.
    /// </summary>
    public void Dispose()
    {
        _httpClient.Dispose();
    }
}
