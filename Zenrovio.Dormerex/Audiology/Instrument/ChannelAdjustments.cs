/*
 * A string-keyed dictionary of channel adjustments. Its indexer returns null for a missing key,
 * and foreach over the concrete type yields the adjustments themselves rather than key/value
 * pairs. Dispose empties the dictionary once and marks it disposed, and subclasses can extend that
 * work through PerformDispose.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class ChannelAdjustments : Dictionary<string, IChannelAdjustment>, IEnumerable<IChannelAdjustment>, IDisposable
    {
        /// <summary>
        /// Set before PerformDispose runs, so a nested Dispose call made during disposal returns at
        /// once.
        /// </summary>
        private bool _disposing;

        protected bool Disposed { get; private set; }

        /// <summary>
        /// Returns the adjustment for the key, or null if there is none
        /// </summary>
        public new IChannelAdjustment this[string key]
        {
            get
            {
                // Uses TryGetValue, so a missing key yields null instead of throwing
                // KeyNotFoundException.
                IChannelAdjustment adjustment = null;
                TryGetValue(key, out adjustment);
                return adjustment;
            }
        }

        public void Dispose()
        {
            // After the first call, later calls do nothing.
            if (!_disposing && !Disposed)
            {
                _disposing = true;
                PerformDispose();
            }
        }

        /// <summary>
        /// An override should call the base method, because Disposed is set only here.
        /// </summary>
        protected virtual void PerformDispose()
        {
            Clear();
            Disposed = true;
        }

        public new IEnumerator<IChannelAdjustment> GetEnumerator()
        {
            // Matches IEnumerable<IChannelAdjustment>, so generic enumeration returns Values in
            // dictionary order.
            return Values.GetEnumerator();
        }
    }
}
