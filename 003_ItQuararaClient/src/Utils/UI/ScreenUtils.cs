/*
 * Remembers each window type's position, size and state per monitor layout in a JSON file, and
 * restores them on later launches. Both public methods read the whole file, keyed first by a
 * string built from all current screens and then by the window's type name. Saving replaces that
 * one entry and rewrites the file. Restoring applies the stored bounds on the UI thread, and only
 * when they still overlap some screen's working area. Errors are logged, never thrown: restore
 * then returns false and save just logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Interfaces;
using Newtonsoft.Json;

namespace It.Quarara.Client.Utils.UI;

public class ScreenCacheModel
{
    /// <summary>
    /// The outer key is the screen layout key and the inner key the window key, so a different
    /// monitor setup starts with no saved positions.
    /// </summary>
    public Dictionary<string, Dictionary<string, WindowConfiguration>> Cache { get; set; } = new ();
}

internal static class ScreenUtils
{
    private static readonly ILogger Logger = ServicesProvider.LoggerBuilder.Build(typeof(ScreenUtils));
    
    internal static bool ApplyScreenPositionFromCache(this Window window)
    {
        var windowKey = window.GetWindowKey();
        Logger.Debug("Setting screen position for " + windowKey, nameof(ApplyScreenPositionFromCache));
        try
        {
            var screensKey = GetScreensKey();
            // A missing file gives an empty cache, so a first run stops at the screensKey lookup
            // just below.
            var cache = LoadCacheFromDisk().Cache;

            if (!cache.TryGetValue(screensKey, out var windowForScreen))
            {
                Logger.Verbose("No config for screen configuration " + screensKey, nameof(ApplyScreenPositionFromCache));
                return false;
            }

            if (!windowForScreen.TryGetValue(windowKey, out var windowConfig))
            {
                Logger.Verbose("No config for screen configuration " + screensKey + " - " + windowKey, nameof(ApplyScreenPositionFromCache));
                return false;
            }

            // When called from another thread, .Result blocks that thread until the UI thread has
            // run the delegate. On the UI thread, MainThreadRunner invokes the delegate directly
            // instead.
            return MainThreadRunner.Run(() =>
            {
                if (!windowConfig.IsWindowVisibleOnAnyScreen())
                {
                    Logger.Warning("The cached window position is outside the screens", nameof(ApplyScreenPositionFromCache));
                    return false;
                }

                window.Left = windowConfig.Left;
                window.Top = windowConfig.Top;
                window.Width = windowConfig.Width;
                window.Height = windowConfig.Height;
                window.WindowState = windowConfig.WindowState;
                return true;
            }).Result;
        }
        catch (Exception e)
        {
            Logger.Error("Failed to set cached screen position for " + windowKey, nameof(ApplyScreenPositionFromCache), e);
        }

        return false;
    }
    
    internal static void SaveWindowPositionInCache(this Window window)
    {
        var windowKey = window.GetWindowKey();
        var screensKey = GetScreensKey();
        var windowConfiguration = new WindowConfiguration
        {
            Left = window.Left,
            Top = window.Top,
            Width = window.Width,
            Height = window.Height,
            WindowState = window.WindowState
        };
        
        try
        {
            Logger.Verbose("Reading screens cache", nameof(SaveWindowPositionInCache));
            var cache = LoadCacheFromDisk();
            Logger.Verbose("Reading current screens to save for window " + windowKey + ", screens " + screensKey, nameof(SaveWindowPositionInCache));
            if (!cache.Cache.TryGetValue(screensKey, out var windowConfigForScreens))
            {
                Logger.Info("Creating screen model for " + screensKey, nameof(SaveWindowPositionInCache));
                windowConfigForScreens = new Dictionary<string, WindowConfiguration>();
                cache.Cache.Add(screensKey, windowConfigForScreens);
            }

            // Indexer assignment overwrites an earlier entry for this window, where Add would
            // throw on the duplicate key.
            windowConfigForScreens[windowKey] = windowConfiguration;
            
            var serializeObject = JsonConvert.SerializeObject(cache, Formatting.Indented);
            // Writes out the whole cache, every layout and window, not only the changed entry.
            File.WriteAllText(Constants.ScreensFilePath, serializeObject);
            Logger.Debug("Screens cache saved successfully", nameof(SaveWindowPositionInCache));
        }
        catch (Exception e)
        {
            Logger.Error("Failed to save screen cache", nameof(SaveWindowPositionInCache), e);
        }
    }
    
    private static ScreenCacheModel LoadCacheFromDisk()
    {
        if (!File.Exists(Constants.ScreensFilePath))
        {
            Logger.Verbose("Screen cache file " + Constants.ScreensFilePath + " does not exist", nameof(LoadCacheFromDisk));
            return new ScreenCacheModel();
        }

        Logger.Debug("Reading credentials cache file " + Constants.ScreensFilePath, nameof(LoadCacheFromDisk));
        var cacheContent = File.ReadAllText(Constants.ScreensFilePath);
        // DeserializeObject returns null for content such as the JSON literal null. Malformed JSON
        // throws instead, and the callers catch that.
        var screenCache = JsonConvert.DeserializeObject<ScreenCacheModel>(cacheContent);
        
        if(screenCache is not null)
            return screenCache;

        Logger.Warning("Could not read screen cache file", nameof(LoadCacheFromDisk));
        return new ScreenCacheModel();
    }
    
    private static string GetWindowKey(this Window window)
    {
        var fullName = window.GetType().FullName;
        if (fullName is not null)
            return fullName.Replace('.', '_');
        
        Logger.Warning($"Could not read name from type {window.GetType()}", nameof(GetWindowKey));
        return "unknown";
    }

    private static string GetScreensKey()
        => string.Join('_', WindowConfiguration.FromScreens(System.Windows.Forms.Screen.AllScreens).Select(w => w.ToKey()));
    
    private static bool IsWindowVisibleOnAnyScreen(this WindowConfiguration windowConfiguration)
    {
        // Doubles are truncated to int, and any overlap counts as visible. For example, a window
        // at Left -900 and Width 1000 on a screen starting at 0 overlaps by 100 units and is
        // restored.
        var windowRect = new System.Drawing.Rectangle(
            (int)windowConfiguration.Left,
            (int)windowConfiguration.Top,
            (int)windowConfiguration.Width,
            (int)windowConfiguration.Height
        );

        return System.Windows.Forms.Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(windowRect));
    }
}
