/*
 * Runs one action on the left and right values at the same time and reports failures through a
 * callback instead of throwing.
 */
using System;
using System.Threading.Tasks;

namespace evlaLio.Common
{
    public class ParallelPair<T> : Pair<T>
    {
        /// <summary>
        /// Parallel.Invoke waits for all started actions. Their exceptions come back in an
        /// AggregateException; each inner exception goes to exceptionAction and the result is
        /// false. With both values null, nothing runs and true is returned.
        /// </summary>
        public bool ForEach(Action<T> action, Action<Exception> exceptionAction)
        {
            var successful = true;

            try
            {
                if (left != null && right != null)
                {
                    Parallel.Invoke(
                        () => { action(left); },
                        () => { action(right); });
                }
                else if (left != null)
                {
                    Parallel.Invoke(() => { action(left); });
                }
                else if (right != null)
                {
                    Parallel.Invoke(() => { action(right); });
                }
            }
            catch (AggregateException ae)
            {
                foreach (var ie in ae.InnerExceptions)
                {
                    exceptionAction(ie);
                }
                successful = false;
            }

            return successful;
        }
    }
}
