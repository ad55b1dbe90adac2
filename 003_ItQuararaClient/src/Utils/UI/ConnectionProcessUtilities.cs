/*
 * Looks for VPN client processes already started with this client's configuration files, and tells
 * the caller whether to go on with a new connection. With none found it returns true at once.
 * Otherwise the user is asked to confirm, and a refusal returns false. On confirmation, each
 * matching process that is still alive is killed and given ten seconds to exit. A process that
 * outlives the wait shows an error dialog and stops the loop, yet the method still returns true.
 */
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace It.Quarara.Client.Utils.UI;

internal static class ConnectionProcessUtilities
{
    private static readonly ILogger Logger = ServicesProvider.LoggerBuilder.Build(typeof(ConnectionProcessUtilities));
    
    internal static bool ShouldKeepWorkingEvenIfConnectionIsOpen()
    {
        var matchingProcesses = ProcessFinder.FindProcess("openvpn.exe", cmdLine =>
        {
            // Only openvpn instances started with one of this client's config files on the Quarara
            // device node count as its connections.
            if (!cmdLine.Contains("--config"))
                return false;
            // Both conditions must hold. For example, a command line with --config Realm.ovpn but
            // without the expected --dev-node argument is not counted.
            return (cmdLine.Contains("Realm.ovpn") || cmdLine.Contains("L2.ovpn")) &&
                   cmdLine.Contains("--dev-node Quarara");
        }, false);

        if (!matchingProcesses.Any())
        {
            Logger.Verbose("No VPN process running", nameof(ShouldKeepWorkingEvenIfConnectionIsOpen));
            // True means go ahead; false is returned only when the user declines the dialog.
            return true;
        }

        Logger.Warning($"Found {matchingProcesses.Count} openvpn processes already running!", nameof(ShouldKeepWorkingEvenIfConnectionIsOpen));
        if (ServicesProvider.DialogsService.Show(
                "A connection with Quarara is already established." + Environment.NewLine +
                "If you continue, the current connection will be terminated." + Environment.NewLine +
                "Do you want to proceed?",
                "VPN connection found",
                QuararaBoxButton.YesNo,
                QuararaBoxImage.Warning) != QuararaBoxResult.Yes)
        {
            Logger.Warning("The user chose not to terminate the active OpenVPN instances. Aborting current operation", nameof(ShouldKeepWorkingEvenIfConnectionIsOpen));

            return false;
        }

        foreach (var matchingProcess in matchingProcesses)
        {
            // Null when the process exited between the search and this call: it needs no ending.
            using var process = GetRunningProcess(matchingProcess.Pid);
            // HasExited covers a process that ended after the search while its pid still resolved.
            if (process == null || process.HasExited)
                continue;
            
            Logger.Warning($"Trying to terminate the process with pid {matchingProcess.Pid}", nameof(ShouldKeepWorkingEvenIfConnectionIsOpen));
            // Give the process running in background 10 seconds to terminate
            process.Kill();
            if (process.WaitForExit(TimeSpan.FromSeconds(10)))
                continue;
            
            Logger.Error($"Failed to terminate the process with pid {matchingProcess.Pid} after timeout", nameof(ShouldKeepWorkingEvenIfConnectionIsOpen));
            ServicesProvider.DialogsService.Show(GetCurrentWindow(), "Failed to disconnect already running VPN connections", "Error",
                QuararaBoxButton.OK, QuararaBoxImage.Error);
            // Returns true even though a process is still running, so the caller proceeds and any
            // remaining matches are left alone.
            return true;
        }

        return true;
    }

    /// <summary>
    /// GetProcessById throws ArgumentException when no process has that id, which becomes null
    /// here. The uint pid is cast to int for the call.
    /// </summary>
    private static Process? GetRunningProcess(uint pid)
    {
        try
        {
            return Process.GetProcessById((int)pid);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// SingleOrDefault gives null when no window is active and throws if more than one reports
    /// IsActive.
    /// </summary>
    private static Window? GetCurrentWindow()
        => Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
}
