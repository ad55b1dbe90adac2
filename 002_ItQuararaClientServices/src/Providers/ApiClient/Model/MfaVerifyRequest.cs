using System.Text.Json.Serialization;

namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

/// <summary>
/// Represents the request sent to verify MFA token and OTP.
/// </summary>
public class MfaVerifyRequest
{
    /// <summary>
    /// MFA token received from the login response.
    /// </summary>
    [JsonPropertyName("mfa_token")]
    public string MfaToken { get; set; } = string.Empty;

    /// <summary>
    /// One-time password provided by the user (OTP code).
    /// </summary>
    [JsonPropertyName("otp_code")]
    public string OtpCode { get; set; } = string.Empty;
}
