// Stand-in for the Quarara server that ApiClient calls; it is not the real server. A plain minimal
// API, meant for 127.0.0.1, that answers every path ApiClient uses from data.json beside it. It
// checks credentials, the MFA token and code, the Bearer token and the realm and device ids it is
// sent, remembers each session's connected realm and Layer 2 tunnel, and builds the OpenVPN config
// it hands out from them.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;

await QuararaServer.Create(args).RunAsync();

public static class QuararaServer
{
    public static WebApplication Create(string[] args)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
        var sessions = new ConcurrentDictionary<string, Session>();
        var mfaTokens = new ConcurrentDictionary<string, JsonNode>();
        var app = WebApplication.CreateBuilder(args).Build();

        JsonNode? Find(string list, string key, string? value)
            => data[list]!.AsArray().FirstOrDefault(item => item![key]!.ToString() == value);

        Session SessionOf(HttpContext context)
            => sessions.GetValueOrDefault(context.Request.Headers.Authorization.ToString().Replace("Bearer ", ""))!;

        IResult SignedIn(JsonNode user)
        {
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = new Session(user);
            return Results.Json(new JsonObject { ["token"] = token, ["locale"] = user["locale"]!.ToString() });
        }

        app.MapGet("/api/client/releases/check", (string platform, string architecture, string current_version) =>
        {
            if (!Version.TryParse(current_version.Split('+')[0], out var current))
                return Error(422, "INVALID_VERSION", $"Version {current_version} is not valid");
            var releases = data["releases"]!;
            return Results.Json(new JsonObject
            {
                ["update_available"] = current < Version.Parse(releases["latest"]!.ToString()),
                ["url"] = releases["url"]!.ToString(),
                ["version"] = releases["latest"]!.ToString(),
                ["is_mandatory"] = current < Version.Parse(releases["minimum"]!.ToString()),
            });
        });

        app.MapPost("/api/client/sessions", (JsonObject body) =>
        {
            var user = Find("users", "email", body["email"]?.ToString());
            if (user is null || user["password"]!.ToString() != body["password"]?.ToString())
                return Results.Json(new JsonObject { ["errors"] = "Invalid email or password" }, statusCode: 401);
            if (user["otp_code"] is null)
                return SignedIn(user);
            var mfaToken = Guid.NewGuid().ToString("N");
            mfaTokens[mfaToken] = user;
            return Results.Json(new JsonObject { ["mfa_required"] = true, ["mfa_token"] = mfaToken });
        });

        app.MapPost("/api/client/sessions/mfa_verify", (JsonObject body) =>
        {
            if (!mfaTokens.TryGetValue(body["mfa_token"]?.ToString() ?? "", out var user))
                return Results.Json(new JsonObject { ["errors"] = "Invalid or expired MFA token" }, statusCode: 401);
            if (user["otp_code"]!.ToString() != body["otp_code"]?.ToString())
                return Results.Json(new JsonObject { ["errors"] = "Invalid OTP code" }, statusCode: 401);
            mfaTokens.TryRemove(body["mfa_token"]!.ToString(), out _);
            return SignedIn(user);
        });

        var api = app.MapGroup("/api/client").AddEndpointFilter(async (context, next) =>
            SessionOf(context.HttpContext) is null ? Error(401, "UNAUTHORIZED", "Missing or invalid token") : await next(context));

        api.MapGet("/realms", () => Results.Json(new JsonArray(data["realms"]!.AsArray()
            .Select(realm => (JsonNode)new JsonObject { ["id"] = realm!["id"]!.GetValue<int>(), ["name"] = realm["name"]!.ToString() }).ToArray())));

        api.MapGet("/realms/{realmId}/devices", (string realmId) =>
        {
            if (Find("realms", "id", realmId) is null)
                return Error(404, "NOT_FOUND", $"Realm {realmId} not found");
            var devices = data["devices"]!.AsArray().Where(device => device!["realm_id"]!.ToString() == realmId).Select(device => (JsonNode)new JsonObject
            {
                ["id"] = device!["id"]!.ToString(),
                ["type"] = device["type"]!.ToString(),
                ["attributes"] = device["attributes"]!.DeepClone(),
                ["relationships"] = new JsonObject { ["realm"] = new JsonObject { ["data"] = new JsonObject { ["id"] = realmId, ["type"] = "realm" } } },
            });
            return Results.Json(new JsonObject { ["data"] = new JsonArray(devices.ToArray()) });
        });

        api.MapGet("/workstations", () => Results.Json(new JsonObject { ["data"] = data["workstations"]!.DeepClone() }));

        api.MapPut("/realms/{realmId}/connect", (string realmId, JsonObject body, HttpContext context) =>
        {
            var session = SessionOf(context);
            var realm = Find("realms", "id", realmId);
            if (realm is null)
                return Error(404, "NOT_FOUND", $"Realm {realmId} not found");
            if (body["username"]?.ToString() != session.User["email"]!.ToString())
                return Error(403, "FORBIDDEN", "The username is not the signed-in user");
            session.Realm = realm;
            return Results.NoContent();
        });

        api.MapPost("/realms/{realmId}/devices/{deviceId}/layer2_connect", (string realmId, string deviceId, JsonObject body, HttpContext context) =>
        {
            var session = SessionOf(context);
            var device = Find("devices", "id", deviceId);
            if (device is null || device["realm_id"]!.ToString() != realmId)
                return Error(404, "NOT_FOUND", $"Device {deviceId} not found in realm {realmId}");
            if (!device["attributes"]!["layer2_module"]!.GetValue<bool>())
                return Error(422, "NO_LAYER2_MODULE", $"Device {deviceId} has no Layer 2 module");
            if (body["email"]?.ToString() != session.User["email"]!.ToString() || string.IsNullOrEmpty(body["mac_address"]?.ToString()))
                return Error(403, "FORBIDDEN", "The email is not the signed-in user's or the MAC address is missing");
            session.Tunnel = device;
            return Results.Json(new JsonObject
            {
                ["data"] = new JsonObject
                {
                    ["id"] = $"tunnel-{deviceId}",
                    ["type"] = "tunnel",
                    ["relationships"] = new JsonObject
                    {
                        ["device"] = new JsonObject { ["id"] = deviceId, ["type"] = "device" },
                        ["concentrator"] = new JsonObject { ["id"] = $"concentrator-{realmId}", ["type"] = "concentrator" },
                        ["user"] = new JsonObject { ["id"] = session.User["email"]!.ToString(), ["type"] = "user" },
                    },
                },
            });
        });

        api.MapPost("/realms/{realmId}/devices/{deviceId}/layer2_disconnect", (string realmId, string deviceId, JsonObject body, HttpContext context) =>
        {
            var session = SessionOf(context);
            if (session.Tunnel?["id"]!.ToString() != deviceId || session.Tunnel["realm_id"]!.ToString() != realmId)
                return Error(404, "NOT_FOUND", $"No Layer 2 tunnel to device {deviceId}");
            session.Tunnel = null;
            return Results.NoContent();
        });

        api.MapGet("/files/ovpn", (HttpContext context) => SessionOf(context).Realm is { } realm
            ? Config(context, "tun", realm["address"]!, realm["netmask"]!, $"realm {realm["name"]}")
            : Error(409, "NOT_CONNECTED", "No realm connected"));

        api.MapGet("/files/l2_ovpn", (HttpContext context) => SessionOf(context).Tunnel?["attributes"]!["layer2"] is { } layer2
            ? Config(context, "tap", layer2["ifaddr"]!, layer2["netmask"]!, $"layer 2 device {SessionOf(context).Tunnel!["id"]}")
            : Error(409, "NOT_CONNECTED", "No Layer 2 tunnel"));

        return app;
    }

    private static IResult Error(int statusCode, string type, string message)
        => Results.Json(new JsonObject { ["error_type"] = type, ["error_message"] = message }, statusCode: statusCode);

    private static IResult Config(HttpContext context, string device, JsonNode address, JsonNode netmask, string what)
    {
        var config = $"# Quarara {what}\nclient\ndev {device}\nproto udp\nremote {context.Request.Host.Host} 1194\nifconfig {address} {netmask}\nauth-user-pass\n";
        return Results.Json(new JsonObject { ["ovpn_cert"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(config)) });
    }

    private sealed class Session(JsonNode user)
    {
        public JsonNode User { get; } = user;
        public JsonNode? Realm { get; set; }
        public JsonNode? Tunnel { get; set; }
    }
}
