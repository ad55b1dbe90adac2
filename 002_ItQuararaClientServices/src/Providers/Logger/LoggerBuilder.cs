using System.IO.Compression;
using It.Quarara.Client.Services.Interfaces;
using Serilog;
using Serilog.Events;

namespace It.Quarara.Client.Services.Providers.Logger;

/// <summary>
/// Writes every logger it builds to one file on Serilog, a new file a day, named after the given
/// path with the date before its extension.
/// </summary>
public sealed class LoggerBuilder : ILoggerBuilder
{
    private const string Template = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {SourceContext}.{Caller}: {Message:lj}{NewLine}{Exception}";

    private readonly string _path;
    private readonly Serilog.Core.Logger _serilog;

    public LoggerBuilder(string path)
    {
        _path = path;
        _serilog = new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .WriteTo.File(path, outputTemplate: Template, rollingInterval: RollingInterval.Day)
            .CreateLogger();
    }

    /// <inheritdoc />
    public Interfaces.ILogger Build(Type type) => new SerilogLogger(_serilog.ForContext(type));

    /// <inheritdoc />
    public void Export(int days, string zipPath, Action<int, int>? callback = null, CancellationToken? cancellationToken = null)
    {
        var folder = Path.GetDirectoryName(Path.GetFullPath(_path))!;
        var pattern = Path.GetFileNameWithoutExtension(_path) + "*" + Path.GetExtension(_path);
        var since = DateTime.Now.AddDays(-days);
        var files = Directory.GetFiles(folder, pattern).Where(file => File.GetLastWriteTime(file) >= since).ToList();

        using var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create);
        for (var i = 0; i < files.Count; i++)
        {
            cancellationToken?.ThrowIfCancellationRequested();
            // The file being written stays open in the sink, so it is read with sharing.
            using (var source = new FileStream(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var entry = zip.CreateEntry(Path.GetFileName(files[i])).Open())
            {
                source.CopyTo(entry);
            }

            callback?.Invoke(i + 1, files.Count);
        }
    }

    public void Dispose() => _serilog.Dispose();

    private sealed class SerilogLogger(Serilog.ILogger logger) : Interfaces.ILogger
    {
        public void Verbose(string what, string? callerName = null) => Write(LogEventLevel.Verbose, what, callerName);
        public void Debug(string what, string? callerName = null) => Write(LogEventLevel.Debug, what, callerName);
        public void Info(string what, string? callerName = null) => Write(LogEventLevel.Information, what, callerName);
        public void Warning(string what, string? callerName = null, Exception? exception = null) => Write(LogEventLevel.Warning, what, callerName, exception);
        public void Error(string what, string? callerName = null, Exception? exception = null) => Write(LogEventLevel.Error, what, callerName, exception);
        public void Fatal(string what, string? callerName = null, Exception? exception = null) => Write(LogEventLevel.Fatal, what, callerName, exception);

        private void Write(LogEventLevel level, string what, string? callerName, Exception? exception = null)
            => logger.ForContext("Caller", callerName).Write(level, exception, "{What}", what);
    }
}
