namespace It.Quarara.Client.Services.Providers.ApiClient.Model;

/// <summary>
/// A realm the signed-in user may connect to; read with the snake_case policy from "id" and "name".
/// </summary>
public class Realm
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}
