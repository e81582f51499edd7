/*
 * Runs asynchronous work under a semaphore. LockAsync waits for a slot, awaits the worker, and
 * releases in finally, so a throwing worker does not leave later callers waiting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CaldaVex.Base
{
    public class AsyncLock
    {
        private SemaphoreSlim _semaphore;

        /// <summary>
        /// With the default counts, only one worker runs at a time.
        /// </summary>
        public AsyncLock(int initialNumThreads = 1, int maxNumThreads = 1)
        {
            _semaphore = new SemaphoreSlim(initialNumThreads, maxNumThreads);
        }

        public async Task LockAsync(Func<Task> worker)
        {
            await _semaphore.WaitAsync();
            try
            {
                await worker();
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
