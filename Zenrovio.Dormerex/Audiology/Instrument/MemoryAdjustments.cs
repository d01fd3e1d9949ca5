/*
 * Name-keyed dictionary of memory adjustments whose indexer returns null for an unknown key, whose
 * foreach yields the adjustments rather than key/value pairs, and whose Dispose disposes each
 * disposable adjustment and empties the dictionary. After disposal, the indexer, enumeration,
 * serialization, ToString, Equals and GetHashCode all throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public sealed class MemoryAdjustments : Dictionary<String, IMemoryAdjustment>, IEnumerable<IMemoryAdjustment>, IDisposable
    {
        #region Member Variables
        private bool _disposed = false;
        private bool _disposing = false;
        #endregion

        #region Properties

        /// <summary>
        /// This read-only indexer hides the base one, so the null-on-missing behaviour applies only
        /// when the object is typed as MemoryAdjustments.
        /// </summary>
        public IMemoryAdjustment this[String key]
        {
            get
            {
                CheckDisposed();

                if (base.ContainsKey(key))
                    return base[key];

                return null;
            }
        }

        #endregion

        #region Public Methods
        public new IEnumerator<IMemoryAdjustment> GetEnumerator()
        {
            CheckDisposed();

            // Enumerates values only, so a foreach over this type yields IMemoryAdjustment items.
            return base.Values.GetEnumerator();
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // _disposing is set before the loop, so a repeated or re-entrant Dispose call does
            // nothing.
            if (!_disposing)
            {
                _disposing = true;
                // The enumeration check still passes here because _disposed is set only after the
                // loop and Clear.
                foreach (var adjustment in this)
                {
                    var disposable = adjustment as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                this.Clear();
                _disposed = true;
            }
        }

        #endregion

        #region Overrides
        private void CheckDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException("MemoryAdjustments");
        }
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            CheckDisposed();
            base.GetObjectData(info, context);
        }
        public override void OnDeserialization(object sender)
        {
            CheckDisposed();
            base.OnDeserialization(sender);

        }
        public override string ToString()
        {
            CheckDisposed();
            return base.ToString();
        }
        public override bool Equals(object obj)
        {
            CheckDisposed();
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Throwing after disposal means a disposed instance held in a hashed collection throws
            // on lookup.
            CheckDisposed();
            return base.GetHashCode();
        }
        #endregion
    }
}
