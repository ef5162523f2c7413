/*
 * Provides an awaitable lock: LockAsync waits on a one-slot semaphore and returns a handle.
 * Disposing the handle frees the slot, so a using block brackets the critical section.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BFirstDotNet.BfPlatformLib
{
    public sealed class AsyncLock
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        
        public async Task<IDisposable> LockAsync()
        {
            await _semaphore.WaitAsync();
            return new ReleaseHandler(_semaphore);
        }
    }

    internal sealed class ReleaseHandler(SemaphoreSlim semaphore) : IDisposable
    {
        private readonly SemaphoreSlim _semaphore = semaphore;
        private bool _disposed;
        
        public void Dispose()
        {
            // Repeated Dispose calls release only once, which keeps the semaphore count within its
            // maximum of one.
            if (_disposed) return;
            _semaphore.Release();
            _disposed = true;
        }
    }
}
