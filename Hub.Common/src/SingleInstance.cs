/*
 * Checks, through a named system mutex, whether another holder of the same name already exists.
 * The constructor decides this once, and disposing closes the mutex handle.
 */
using System;
using System.Threading;

namespace Hub.Common;

public class SingleInstance : IDisposable
{
    public bool AlreadyRunning { get; }

    private readonly Mutex mutex;
    private bool disposed = false;

    public SingleInstance(string name)
    {
        AlreadyRunning = false;
        mutex = new Mutex(initiallyOwned: false, name: name, out bool created);
        // True when the mutex already existed before this call, or when a zero-timeout wait fails
        // to take ownership, so the check never blocks.
        AlreadyRunning = !created || !mutex.WaitOne(TimeSpan.Zero, exitContext: false);
    }

    ~SingleInstance()
    {
        Dispose(disposing: false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
            return;

        // The mutex handle is disposed only on an explicit Dispose call, not from the finalizer.
        if (disposing)
        {
            mutex.Dispose();
        }

        disposed = true;
    }
}
