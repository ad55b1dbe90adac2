using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Providers.ApiClient;
using It.Quarara.Client.Services.Providers.ApiClient.Model;
using It.Quarara.Client.Services.Providers.Logger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ItQuararaClient.Tests;

/// <summary>
/// Starts the stand-in server on a free loopback port, and sets the logger as the program's start does.
/// </summary>
public sealed class ServerFixture : IAsyncLifetime
{
    public const string Email = "anna@quarara.example";
    public const string Password = "anna-secret";

    private readonly WebApplication _server = QuararaServer.Create(["--urls", "http://127.0.0.1:0"]);

    public string LogFolder { get; } = Directory.CreateTempSubdirectory().FullName;
    public string Url => _server.Urls.First();

    public async Task InitializeAsync()
    {
        ServicesProvider.LoggerBuilder = new LoggerBuilder(Path.Combine(LogFolder, "client.log"));
        await _server.StartAsync();
    }

    public async Task<ApiClient> SignedInClientAsync()
    {
        var client = new ApiClient(Url);
        var session = await client.LoginAsync(new LoginRequest { Email = Email, Password = Password });
        client.SetAuthToken(session.Data!.Token!);
        return client;
    }

    /// <summary>
    /// A server that answers every path with the given body, for what the stand-in never sends.
    /// </summary>
    public static async Task<WebApplication> AnsweringAsync(string body)
    {
        var app = WebApplication.Create(["--urls", "http://127.0.0.1:0"]);
        app.Run(context => context.Response.WriteAsync(body));
        await app.StartAsync();
        return app;
    }

    public async Task DisposeAsync()
    {
        await _server.DisposeAsync();
        ServicesProvider.LoggerBuilder.Dispose();
    }
}

[CollectionDefinition(nameof(ServerFixture))]
public class ServerCollection : ICollectionFixture<ServerFixture>;
