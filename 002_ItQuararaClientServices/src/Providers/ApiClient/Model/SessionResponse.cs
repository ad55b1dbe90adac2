namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

/// <summary>
/// Represents the session response after authentication.
/// </summary>
public class SessionResponse
{
    /// <summary>
    /// Authentication token.
    /// </summary>
    public string? Token { get; set; }

    /// <summary>
    /// User's preferred language.
    /// </summary>
    public string? Locale { get; set; }

    /// <summary>
    /// Indicates whether MFA (Multi-Factor Authentication) is required.
    /// </summary>
    public bool? MfaRequired { get; set; }

    /// <summary>
    /// MFA token for additional authentication when required.
    /// Contains the MFA token received from login response.
    /// </summary>
    public string? MfaToken { get; set; }
}
