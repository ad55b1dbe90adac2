/*
 * Runs a delegate on a WPF dispatcher, the application's own by default. It calls the delegate
 * directly when already on that dispatcher's thread, and otherwise queues it with InvokeAsync and
 * awaits the result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace It.Quarara.Client.Utils.UI;

internal static class MainThreadRunner
{
    internal static async Task<T?> Run<T>(this Func<T> function, Dispatcher? dispatcher = null)
    {
        dispatcher ??= Application.Current.Dispatcher;
        if (dispatcher.CheckAccess())
            return function.Invoke();
        return await dispatcher.InvokeAsync(function);
    }
    
    /// <summary>
    /// The action is wrapped in a function returning 0 so it can reuse the value-returning
    /// overload.
    /// </summary>
    internal static async Task Run(this Action function, Dispatcher? dispatcher = null)
    {
        await Run(() =>
        {
            function.Invoke();
            return 0;
        }, dispatcher);
    }
}
