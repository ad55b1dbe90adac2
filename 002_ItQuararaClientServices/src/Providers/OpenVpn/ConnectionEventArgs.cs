namespace It.Quarara.Client.Services.Providers.OpenVpn;

/// <summary>
/// Raised when a tunnel comes up or goes down.
/// </summary>
public class ConnectionEventArgs : EventArgs;

/// <summary>
/// Raised when a tunnel fails; Message is what openvpn said.
/// </summary>
public class ConnectionErrorEventArgs(string message) : EventArgs
{
    public string Message { get; } = message;
}
