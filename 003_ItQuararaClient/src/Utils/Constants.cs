/*
 * Holds the client's fixed file names, portal address and delay value, and builds every per-user
 * path under one folder in local application data. Logs, certificates and the three cache files
 * therefore all share that root.
 */
using System;
using System.IO;

namespace It.Quarara.Client.Utils;

internal static class Constants
{
   
    internal const string RealmCertificateName = "Realm.ovpn";
    internal const string L2CertificateName = "L2.ovpn";
    
    internal const string QuararaPortalUrl = "https://portal.quarara.example";
    
    internal const int RealmConnectionDelay = 2000;
    
    /// <summary>
    /// The path is recomputed on each access, so it follows the current user's profile. For
    /// example, the certificate paths end in Certificates\Realm.ovpn and Certificates\L2.ovpn
    /// beneath it.
    /// </summary>
    internal static string LocalAppDataFolder
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quarara", "DesktopClient");
    
    internal static string LogPath
        => Path.Combine(LocalAppDataFolder,"Logs", "ObleNex.log");
    
    internal static string CertificateFolderPath
        => Path.Combine(LocalAppDataFolder, "Certificates");

    internal static string RealmCertificatePath
        => Path.Combine(CertificateFolderPath, RealmCertificateName);

    internal static string L2CertificatePath
        => Path.Combine(CertificateFolderPath, L2CertificateName);

    /// <summary>
    /// The credentials, screens and settings caches all live in the same Temp subfolder.
    /// </summary>
    internal static string CacheFilePath
        => Path.Combine(LocalAppDataFolder, "Temp", "CredentialsCache.sev");
    
    internal static string ScreensFilePath
        => Path.Combine(LocalAppDataFolder, "Temp", "Screens.sev");
    
    internal static string SettingsFilePath
        => Path.Combine(LocalAppDataFolder, "Temp", "Settings.sev");
}
