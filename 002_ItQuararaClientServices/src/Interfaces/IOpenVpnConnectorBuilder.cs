namespace It.Quarara.Client.Services.Interfaces
{
    /// <summary>
    /// Builder interface for configuring and creating OpenVpnConnector instances.
    /// </summary>
    public interface IOpenVpnConnectorBuilder
    {
        /// <summary>
        /// Builds and returns a new OpenVpnConnector instance with the specified configurations.
        /// </summary>
        /// <param name="isL2">Flag indicating whether the connection is Layer 2.</param> 
        /// <returns>OpenVpnConnector: New configured OpenVpnConnector instance.</returns>
        IOpenVpnConnector Build(bool isL2, string username, string password);
    }
}
