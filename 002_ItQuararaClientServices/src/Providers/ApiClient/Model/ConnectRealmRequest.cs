/*
 * Body of the realm connect request; Username serializes as username.
 */
namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

public class ConnectRealmRequest
{
    public string Username { get; set; } = string.Empty;
}
