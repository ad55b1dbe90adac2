namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

/// <summary>
/// Serialized with the snake_case policy, so it is sent as "email" and "password".
/// </summary>
public class LoginRequest
{
    public string Email { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;
}
