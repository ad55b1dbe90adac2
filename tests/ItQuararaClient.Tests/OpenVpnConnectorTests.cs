/*
 * Drives the OpenVPN connector with the openvpn executable kept under stubs/openvpn, using configs
 * downloaded from the shared fixture server. Each test writes a realm or layer 2 config into its
 * own temp folder under the names the builder is given. It then builds a connector with the tunnel
 * kind and credentials, subscribes to its events and awaits ConnectAsync. The assertions right
 * after that await show that the connected or error events have already fired by the time
 * ConnectAsync returns.
 */
using It.Quarara.Client.Services.Interfaces;
using It.Quarara.Client.Services.Providers.ApiClient.Model;
using It.Quarara.Client.Services.Providers.OpenVpn;

namespace ItQuararaClient.Tests;

[Collection(nameof(ServerFixture))]
public class OpenVpnConnectorTests(ServerFixture server)
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// A new builder on each access. Build(true) uses L2.ovpn and Build(false) uses Realm.ovpn,
    /// matching the files the tests write.
    /// </summary>
    private OpenVpnConnectorBuilder Builder => new(StubOpenVpn(), Path.Combine(_folder, "Realm.ovpn"), Path.Combine(_folder, "L2.ovpn"));

    private static string StubOpenVpn()
    {
        var folder = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test output folder until the executable is found. If it is never
        // found, Parent becomes null at the root and the loop throws NullReferenceException.
        while (!File.Exists(Path.Combine(folder.FullName, "stubs", "openvpn", "openvpn")))
            folder = folder.Parent!;
        return Path.Combine(folder.FullName, "stubs", "openvpn", "openvpn");
    }

    [Fact]
    public async Task ARealmTunnelComesUpAndGoesDown()
    {
        using var client = await server.SignedInClientAsync();
        await client.ConnectToRealmAsync("1", new ConnectRealmRequest { Username = ServerFixture.Email });
        await File.WriteAllBytesAsync(Path.Combine(_folder, "Realm.ovpn"), (await client.DownloadOvpnFileAsync(false)).Data!);

        using var connector = Builder.Build(false, ServerFixture.Email, ServerFixture.Password);
        var connected = new TaskCompletionSource();
        var disconnected = new TaskCompletionSource();
        connector.OnConnected += (_, _) => connected.TrySetResult();
        connector.OnDisconnected += (_, _) => disconnected.TrySetResult();
        await connector.ConnectAsync();

        Assert.True(connected.Task.IsCompleted);
        Assert.True(connector.IsConnected());
        Assert.Equal((true, false), await connector.IsConnectionReady());
        Assert.NotNull(connector.ConnectedAt);
        var network = connector.GetVpnUpFileInfo();
        // These values match the ifconfig line in the downloaded realm config.
        Assert.Equal(("tun", "10.8.1.6", "255.255.255.0"), (network.Device, network.Address, network.Netmask));

        connector.Disconnect();
        // OnDisconnected can arrive after Disconnect returns, so the test waits up to ten seconds
        // for it.
        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(connector.IsConnected());
        // No .auth file is left beside the config once the tunnel is down.
        Assert.False(File.Exists(Path.Combine(_folder, "Realm.ovpn.auth")));
    }

    [Fact]
    public async Task AnEmptyPasswordOnLayer2IsAnAuthFailure()
    {
        using var client = await server.SignedInClientAsync();
        await client.ConnectToLayer2Async("1", "101", new Layer2ConnectRequest { Email = ServerFixture.Email, MacAddress = "00:FF:10:20:30:40" });
        await File.WriteAllBytesAsync(Path.Combine(_folder, "L2.ovpn"), (await client.DownloadOvpnFileAsync(true)).Data!);

        // An empty password fails the tunnel with AUTH_FAILED, reported through OnError rather
        // than as an exception.
        using var connector = Builder.Build(true, ServerFixture.Email, "");
        string? error = null;
        connector.OnError += (_, e) => error = e.Message;
        await connector.ConnectAsync();

        Assert.Contains("AUTH_FAILED", error);
        Assert.False(connector.IsConnected());
    }

    [Fact]
    public async Task AnExitBeforeTheTunnelIsUpIsAnError()
    {
        // No Realm.ovpn is written in this test, so the process exits before any tunnel comes up.
        // The error names the config file, and OnDisconnected still fires.
        using var connector = Builder.Build(false, ServerFixture.Email, ServerFixture.Password);
        string? error = null;
        var disconnected = false;
        connector.OnError += (_, e) => error = e.Message;
        connector.OnDisconnected += (_, _) => disconnected = true;
        await connector.ConnectAsync();

        Assert.Contains("Realm.ovpn", error);
        Assert.True(disconnected);
    }
}
