/*
 * Exercises the API client against the HTTP server that ServerFixture starts once and shares
 * across the collection, so every test here sees the same accounts, realms and devices. Each test
 * builds its own client, either bare or through SignedInClientAsync, which logs in and sets the
 * auth token first. Each test then checks the response wrapper: Data on success, or IsSuccess
 * false with an Error whose code and message come from the server. Client-side failures are also
 * checked, such as CANCELLED, JSON_ERROR and FILE_ERROR. The last two tests point a client at a
 * one-off server that answers every path with a fixed body.
 */
using System.Text;
using It.Quarara.Client.Services.Providers.ApiClient;
using It.Quarara.Client.Services.Providers.ApiClient.Model;

namespace ItQuararaClient.Tests;

/// <summary>
/// Membership in this collection shares the one ServerFixture instance with OpenVpnConnectorTests,
/// and xUnit runs these classes one after another, so server state left by one test, such as a
/// layer 2 tunnel, is visible to later tests.
/// </summary>
[Collection(nameof(ServerFixture))]
public class ApiClientTests(ServerFixture server)
{
    [Fact]
    public async Task CheckForUpdatesReportsTheLatestRelease()
    {
        using var client = new ApiClient(server.Url);
        // The client version 1.0.0 is behind the server's latest release 1.2.0, so an optional,
        // non-mandatory update is reported.
        var response = await client.CheckForUpdatesAsync("1.0.0");
        Assert.True(response.Data!.IsUpdateAvailable);
        Assert.False(response.Data.IsMandatory);
        Assert.Equal("1.2.0", response.Data.Version);
    }

    [Fact]
    public async Task SignInGivesATokenOrTheServersMessage()
    {
        using var client = new ApiClient(server.Url);
        var signedIn = await client.LoginAsync(new LoginRequest { Email = ServerFixture.Email, Password = ServerFixture.Password });
        Assert.False(string.IsNullOrEmpty(signedIn.Data!.Token));

        // A wrong password gives IsSuccess false, with the server's own message text carried
        // unchanged in Error.Message.
        var refused = await client.LoginAsync(new LoginRequest { Email = ServerFixture.Email, Password = "wrong" });
        Assert.False(refused.IsSuccess);
        Assert.Equal("Invalid email or password", refused.Error!.Message);
    }

    [Fact]
    public async Task MfaVerifyCompletesTheSignInWithTheOtpCode()
    {
        using var client = new ApiClient(server.Url);
        // This second account needs MFA, so login returns an MFA token and no session token, and
        // the OTP step has to follow.
        var first = await client.LoginAsync(new LoginRequest { Email = "marco@quarara.example", Password = "marco-secret" });
        Assert.True(first.Data!.MfaRequired);
        Assert.Null(first.Data.Token);

        // A rejected code does not use up the MFA token: the same token succeeds below with the
        // right code.
        var wrongCode = await client.MfaVerifyAsync(new MfaVerifyRequest { MfaToken = first.Data.MfaToken!, OtpCode = "000000" });
        Assert.Equal("Invalid OTP code", wrongCode.Error!.Message);

        var verified = await client.MfaVerifyAsync(new MfaVerifyRequest { MfaToken = first.Data.MfaToken!, OtpCode = "424242" });
        Assert.False(string.IsNullOrEmpty(verified.Data!.Token));
    }

    [Fact]
    public async Task CallsWithoutTheTokenAreRefusedWithTheErrorType()
    {
        using var client = new ApiClient(server.Url);
        // SetAuthToken was never called, so the request goes out without a token, and both the
        // server's error code and message arrive in Error.
        var response = await client.GetRealmsAsync();
        Assert.False(response.IsSuccess);
        Assert.Equal("UNAUTHORIZED", response.Error!.Code);
        Assert.Equal("Missing or invalid token", response.Error.Message);
    }

    [Fact]
    public async Task ListsRealmsTheirDevicesAndWorkstations()
    {
        using var client = await server.SignedInClientAsync();
        var realms = await client.GetRealmsAsync();
        // The sequences are compared in order, so the server's realm order matters here.
        Assert.Equal(["Milano office", "Torino plant"], realms.Data!.Select(realm => realm.Name));

        // Devices are listed per realm id passed as a string, inside a nested document, so the
        // list sits in Data.Data and each item carries Attributes and Relationships.
        var devices = await client.GetDevicesAsync(realms.Data![0].Id.ToString());
        Assert.Equal(["101", "102"], devices.Data!.Data.Select(device => device.Id));
        // Device 101 has the layer 2 module and 102 does not, which the layer 2 test below relies
        // on.
        Assert.True(devices.Data.Data[0].Attributes.Layer2Module);
        Assert.Equal("1", devices.Data.Data[0].Relationships.Realm.Data.Id);

        var workstations = await client.GetWorkstationsAsync();
        Assert.Equal(["w-11", "w-12"], workstations.Data!.Data.Select(workstation => workstation.Id));
    }

    [Fact]
    public async Task AnUnknownRealmGivesTheServersError()
    {
        using var client = await server.SignedInClientAsync();
        var devices = await client.GetDevicesAsync("99");
        Assert.Equal("NOT_FOUND", devices.Error!.Code);

        // Realm 99 does not exist, and both the device listing and the connect call report that
        // through Error.
        var connect = await client.ConnectToRealmAsync("99", new ConnectRealmRequest { Username = ServerFixture.Email });
        Assert.Equal("Realm 99 not found", connect.Error!.Message);
    }

    [Fact]
    public async Task ConnectsARealmAndDownloadsItsConfig()
    {
        using var client = await server.SignedInClientAsync();
        Assert.True((await client.ConnectToRealmAsync("1", new ConnectRealmRequest { Username = ServerFixture.Email })).IsSuccess);

        // The realm is connected first. False selects the realm config rather than the layer 2
        // one, as the true calls below show. Data holds raw bytes, read here as UTF-8 text.
        var file = await client.DownloadOvpnFileAsync(false);
        var config = Encoding.UTF8.GetString(file.Data!);
        Assert.Contains("dev tun", config);
        Assert.Contains("ifconfig 10.8.1.6 255.255.255.0", config);
    }

    [Fact]
    public async Task ConnectsAndDisconnectsLayer2OnTheDeviceWithTheModule()
    {
        using var client = await server.SignedInClientAsync();
        var request = new Layer2ConnectRequest { Email = ServerFixture.Email, MacAddress = "00:FF:10:20:30:40" };
        // Device 102 lacks the layer 2 module, so the server refuses with its NO_LAYER2_MODULE
        // code.
        var refused = await client.ConnectToLayer2Async("1", "102", request);
        Assert.Equal("NO_LAYER2_MODULE", refused.Error!.Code);

        var tunnel = await client.ConnectToLayer2Async("1", "101", request);
        Assert.Equal("101", tunnel.Data!.Data.Relationships.Device.Id);
        // True fetches the layer 2 config, whose address differs from the realm config's 10.8.1.6.
        var config = Encoding.UTF8.GetString((await client.DownloadOvpnFileAsync(true)).Data!);
        Assert.Contains("ifconfig 192.168.70.20 255.255.255.0", config);

        Assert.True((await client.DisconnectFromLayer2Async("1", "101", request)).IsSuccess);
        // After the disconnect no layer 2 config can be downloaded, so later tests start without a
        // layer 2 tunnel.
        Assert.False((await client.DownloadOvpnFileAsync(true)).IsSuccess);
    }

    [Fact]
    public async Task ACancelledCallReportsCancelled()
    {
        using var client = await server.SignedInClientAsync();
        var request = new Layer2ConnectRequest { Email = ServerFixture.Email, MacAddress = "00:FF:10:20:30:40" };
        // A token that is already cancelled makes the client return a CANCELLED error instead of
        // throwing.
        var response = await client.ConnectToLayer2Async("1", "101", request, new CancellationToken(true));
        Assert.Equal("CANCELLED", response.Error!.Code);
    }

    [Fact]
    public async Task AnUnparsableBodyIsAJsonError()
    {
        // The one-off server answers with HTML, which the client cannot parse as JSON. The await
        // using disposes that server at the end of the test.
        await using var answering = await ServerFixture.AnsweringAsync("<html>maintenance</html>");
        using var client = new ApiClient(answering.Urls.First());
        var response = await client.GetRealmsAsync();
        Assert.Equal("JSON_ERROR", response.Error!.Code);
    }

    [Fact]
    public async Task AConfigThatIsNotBase64IsAFileError()
    {
        // The body is valid JSON but its ovpn_cert field is not Base64, so decoding that field
        // into the file bytes fails and the client reports FILE_ERROR.
        await using var answering = await ServerFixture.AnsweringAsync("{\"ovpn_cert\":\"not base64!\"}");
        using var client = new ApiClient(answering.Urls.First());
        var response = await client.DownloadOvpnFileAsync(false);
        Assert.False(response.IsSuccess);
        Assert.Equal("FILE_ERROR", response.Error!.Code);
    }
}
