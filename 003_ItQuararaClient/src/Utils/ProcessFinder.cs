using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Interfaces;

namespace It.Quarara.Client.Utils;

/// <summary>
/// Finds running processes by name and command line through WMI.
/// </summary>
internal static class ProcessFinder
{
    private static readonly ILogger Logger = ServicesProvider.LoggerBuilder.Build(typeof(ProcessFinder));

    internal record FoundProcess(uint Pid, string CommandLine);

    /// <summary>
    /// Returns the processes with the given executable name whose command line passes the filter.
    /// When the search fails it throws only if asked to; otherwise it logs and finds nothing.
    /// </summary>
    internal static List<FoundProcess> FindProcess(string processName, Func<string, bool> commandLineFilter, bool throwOnError)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT Name, ProcessId, CommandLine FROM Win32_Process");
            using var processes = searcher.Get();
            return processes.Cast<ManagementBaseObject>()
                .Where(process => string.Equals(process["Name"] as string, processName, StringComparison.OrdinalIgnoreCase))
                .Select(process => new FoundProcess((uint)process["ProcessId"], process["CommandLine"] as string ?? string.Empty))
                .Where(process => commandLineFilter(process.CommandLine))
                .ToList();
        }
        catch (Exception e) when (!throwOnError)
        {
            Logger.Error($"Could not search for {processName} processes", exception: e);
            return [];
        }
    }
}
