namespace It.Quarara.Client.Services.Interfaces
{
    /// <summary>
    /// Represents an interface for building an instance of the <see cref="ILogger"/>.
    /// </summary>
    public interface ILoggerBuilder : IDisposable
    {
        /// <summary>
        /// Builds an instance of <see cref="ILogger"/> using the specified logger.
        /// </summary>
        /// <param name="type">The logger used to build the instance.</param>
        /// <returns>An instance of <see cref="ILogger"/>.</returns>
        ILogger Build(Type type);

        /// <summary>
        /// Exports log entries for a specified number of past days into a zip file.
        /// </summary>
        /// <param name="days">The number of days of log entries to export.</param>
        /// <param name="zipPath">The full path of the zip file to be created.</param>
        /// <param name="callback">Callback function.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        void Export(int days, string zipPath, Action<int, int>? callback = null, CancellationToken? cancellationToken = null);
    }
}
