/*
 * Base class that disposes everything added to the shared disposables collection when Dispose is
 * called.
 */
using System.Reactive.Disposables;

namespace LbxFile;

public class DisposableModelBase : IDisposable
{
    private bool _disposedValue;

    /// <summary>
    /// Form intern anväcnde IDisposable Objekt
    /// </summary>
    protected CompositeDisposable disposables = [];

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated calls do nothing; Dispose(false) only sets the flag.
        if (!_disposedValue)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
