/*
 * Runs an action on the thread pool after a delay, unless the token was cancelled by then; a pool
 * thread is blocked for the whole wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace evlaLio.Logic
{
    public static class ThreadingHelper
    {
        public static void ExecuteAfter(Action action, TimeSpan waitSpan, CancellationToken? cancellationToken = null)
        {
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(waitSpan);
                // Cancellation is checked only once after the sleep; a token cancelled after the
                // action starts does not stop it.
                if (cancellationToken == null || !cancellationToken.HasValue ||
                    !cancellationToken.Value.IsCancellationRequested)
                {
                    action();
                }
            });
        }
    }
}
