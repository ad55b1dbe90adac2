/*
 * Extension methods that disable a UI element while work runs on the thread pool, then re-enable
 * it. The four public overloads adapt synchronous, asynchronous, value-returning and void
 * callbacks to one private method; the void ones return a discarded false. That method switches
 * IsEnabled through MainThreadRunner, so the change happens on the UI thread whichever thread the
 * caller is on.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using It.Quarara.Client.Services;
using It.Quarara.Client.Services.Interfaces;

namespace It.Quarara.Client.Utils.UI;

internal static class DisableHolder
{
    internal static readonly ILogger Logger = ServicesProvider.LoggerBuilder.Build(typeof(DisableHolder));
    public static async Task<T> DisableAndRun<T>(this UIElement element, Func<T> callback)
    {
        async Task<T> AsyncCallback() => await Task.Run(callback);
        return await element.DoDisableAndRun(AsyncCallback);
    }
    
    public static async Task<T> DisableAndRun<T>(this UIElement element, Func<Task<T>> asyncCallback) 
        => await element.DoDisableAndRun(asyncCallback);

    public static async Task DisableAndRun(this UIElement element, Func<Task> asyncVoidCallback)
        => await element.DoDisableAndRun<bool>(async () =>
        {
            await asyncVoidCallback();
            return false;
        });

    public static async Task DisableAndRun(this UIElement element, Action voidCallback)
        => await element.DoDisableAndRun<bool>(async () =>
        {
            await Task.Run(voidCallback);
            return false;
        });
    
    private static async Task<T> DoDisableAndRun<T>(this UIElement element, Func<Task<T>> asyncCallback)
    {
        Task<bool> ToggleEnabled(bool status)
            => MainThreadRunner.Run<bool>(() => element.IsEnabled = status);
        
        await ToggleEnabled(false);
       // Put this in a try finally clause so that the element is re-enabled even if an error occurs
        try
        {
            // Task.Run unwraps the returned task, so the element stays disabled until the
            // asynchronous work itself completes. Any exception reaches the caller only after the
            // element is re-enabled.
            return await Task.Run(asyncCallback);
        }
        finally
        {
            await ToggleEnabled(true);
        }
    }
}
