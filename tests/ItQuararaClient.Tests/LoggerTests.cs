/*
 * Checks the file logger and the shared assembly version helpers, each test working in its own
 * temp folder. A LoggerBuilder is bound to one log path. Build hands out loggers tagged with a
 * caller type, and Export zips the log files of the last few days while reporting progress. The
 * first test reads the file only after the builder has been disposed.
 */
using System.IO.Compression;
using It.Quarara.Client.Services.Providers.Logger;
using It.Quarara.Client.SharedUtils;

namespace ItQuararaClient.Tests;

public class LoggerTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets a fresh folder and never sees another
    /// test's files.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    private string LogPath => Path.Combine(_folder, "client.log");

    [Fact]
    public void WritesSixLevelsWithTheCallersName()
    {
        using (var builder = new LoggerBuilder(LogPath))
        {
            var logger = builder.Build(typeof(LoggerTests));
            logger.Verbose("one");
            logger.Debug("two");
            logger.Info("three");
            logger.Warning("four");
            logger.Error("five", exception: new InvalidOperationException("broken"));
            logger.Fatal("six");
        }

        // Single() asserts that exactly one file was written, without assuming its name is
        // client.log.
        var lines = File.ReadAllText(Directory.GetFiles(_folder).Single());
        foreach (var entry in new[] { "[VRB]", "[DBG]", "[INF]", "[WRN]", "[ERR]", "[FTL]" })
            Assert.Contains($"{entry} ItQuararaClient.Tests.LoggerTests.{nameof(WritesSixLevelsWithTheCallersName)}: ", lines);
        Assert.Contains("System.InvalidOperationException: broken", lines);
    }

    [Fact]
    public void ExportZipsTheLogFilesOfTheLastDays()
    {
        // An old file named like a dated log, backdated ten days, must fall outside a three-day
        // export.
        var old = Path.Combine(_folder, "client20200101.log");
        File.WriteAllText(old, "old");
        File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
        var zipPath = Path.Combine(_folder, "export.zip");
        var progress = new List<(int, int)>();

        using (var builder = new LoggerBuilder(LogPath))
        {
            builder.Build(typeof(LoggerTests)).Info("exported");
            builder.Export(3, zipPath, (done, total) => progress.Add((done, total)));
        }

        using var zip = ZipFile.OpenRead(zipPath);
        var entry = Assert.Single(zip.Entries);
        Assert.NotEqual("client20200101.log", entry.Name);
        Assert.Contains("exported", new StreamReader(entry.Open()).ReadToEnd());
        // Only the current log file qualifies, so progress is reported once, as one done out of a
        // total of one.
        Assert.Equal([(1, 1)], progress);
    }

    [Fact]
    public void ExportStopsOnCancel()
    {
        var calls = 0;
        using var builder = new LoggerBuilder(LogPath);
        builder.Build(typeof(LoggerTests)).Info("exported");
        // A token that is already cancelled throws before any file is handled, so the progress
        // callback is never called.
        Assert.Throws<OperationCanceledException>(() =>
            builder.Export(3, Path.Combine(_folder, "export.zip"), (_, _) => calls++, new CancellationToken(true)));
        Assert.Equal(0, calls);
    }

    [Fact]
    public void TheVersionIsTheSharedLibrarys()
    {
        Assert.Equal("1.0.0", AssemblyUtilities.GetAssemblyVersion());
        // The informational version may carry a suffix after the number, so only the prefix is
        // checked.
        Assert.StartsWith("1.0.0", AssemblyUtilities.GetInformationalVersion());
    }
}
