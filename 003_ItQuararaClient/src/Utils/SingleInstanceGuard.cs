/*
 * Keeps one running copy of the desktop client per Windows session. The first process to take a
 * named mutex keeps it, and any later process instead signals a named event and gets null back.
 * The owner runs a background thread that waits on that event. On each signal, that thread asks
 * the UI thread to bring the main window back from the tray, or else to activate the login window.
 * Disposing sets the event so the listener wakes, then closes both handles.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace It.Quarara.Client.Utils;

internal sealed class SingleInstanceGuard : IDisposable
{
    private const string MutexName = @"Local\Quarara.DesktopClient.SingleInstance.Mutex";
    private const string SignalEventName = @"Local\Quarara.DesktopClient.SingleInstance.Signal";

    private readonly System.Threading.Mutex _mutex;
    private readonly System.Threading.EventWaitHandle _signalEvent;
    private readonly System.Threading.Thread _listenerThread;

    private SingleInstanceGuard(System.Threading.Mutex mutex, System.Threading.EventWaitHandle signalEvent)
    {
        _mutex = mutex;
        _signalEvent = signalEvent;
        _listenerThread = new System.Threading.Thread(Listen) { IsBackground = true, Name = "SingleInstanceSignalListener" };
        _listenerThread.Start();
    }

    internal static SingleInstanceGuard? Acquire()
    {
        // The event is opened before the mutex is tested, so a second instance already holds a
        // handle it can signal. ManualReset keeps it set until the listener resets it.
        var signalEvent = new System.Threading.EventWaitHandle(initialState: false, System.Threading.EventResetMode.ManualReset, SignalEventName);
        var mutex = new System.Threading.Mutex(initiallyOwned: false, MutexName);
        bool isFirstInstance;
        try
        {
            // A zero timeout makes this a non-blocking test: it is true only when no other process
            // holds the mutex.
            isFirstInstance = mutex.WaitOne(timeout: TimeSpan.Zero);
        }
        catch (System.Threading.AbandonedMutexException)
        {
            // An abandoned mutex means the previous owner ended without releasing it. The wait
            // still grants ownership, so this process becomes the first instance.
            isFirstInstance = true;
        }

        if (isFirstInstance)
            return new SingleInstanceGuard(mutex, signalEvent);

        // Wakes the running instance's listener before this process closes its own handles.
        signalEvent.Set();
        mutex.Dispose();
        signalEvent.Dispose();
        return null;
    }

    private void Listen()
    {
        while (true)
        {
            try
            {
                _signalEvent.WaitOne();
                // Resetting right after the wait makes one signal cause one BringToFront, and the
                // next WaitOne blocks again.
                _signalEvent.Reset();
                Application.Current.Dispatcher.BeginInvoke(new Action(BringToFront));
            }
            catch
            {
                // Any failure ends the loop and the thread, for instance once Dispose has closed
                // the handle.
                break;
            }
        }
    }

    private void BringToFront()
    {
        try
        {
            var main = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (main is not null)
            {
                main.ShowFromTray();
                return;
            }

            var login = Application.Current.Windows.OfType<LoginWindow>().FirstOrDefault();
            login?.Activate();
        }
        catch (Exception)
        {
            // never crash on that
        }
    }

    public void Dispose()
    {
        _signalEvent.Set();
        _signalEvent.Dispose();
        _mutex.Dispose();
    }
}
