using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class MultiAdjustmentAddedOrRemovedEventArgs : EventArgs
    {
        #region Public Constructor
        /// <summary>
        /// Constructor for the MultiAdjustmentAddedOrRemovedEventArgs class
        /// </summary>
        /// <param name="added"><c>True</c> if the multiAdjustment was added, <c>false</c> if it was removed</param>
        /// <param name="multiAdjustment">The multiAdjustment that was added or removed</param>
        public MultiAdjustmentAddedOrRemovedEventArgs(bool added, IMultiAdjustment multiAdjustment)
        {
            m_added = added;
            m_multiAdjustment = multiAdjustment;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// <c>True</c> if the multiAdjustment was added, <c>false</c> if it was removed
        /// </summary>
        private readonly bool m_added;

        /// <summary>
        /// The MultiAdjustment that was added or removed
        /// </summary>
        private readonly IMultiAdjustment m_multiAdjustment;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this <see cref="MultiAdjustmentAddedOrRemovedEventArgs"/> was added.
        /// </summary>
        /// <value><c>true</c> if added; otherwise, <c>false</c>.</value>
        public bool Added
        {
            get { return m_added; }
        }

        /// <summary>
        /// Gets the adjustment.
        /// </summary>
        /// <value>The MultiAdjustment.</value>
        public IMultiAdjustment MultiAdjustment
        {
            get { return m_multiAdjustment; }
        }
        #endregion
    }

    /// <summary>
    /// A dictionary of grouped adjustments keyed by string. Only Add and Remove through these
    /// hiding members raise MultiAdjustmentAddedOrRemoved. Calls through a Dictionary or
    /// IDictionary reference bypass them.
    /// </summary>
    public class MultiAdjustments : Dictionary<string, IMultiAdjustment>, IEnumerable<IMultiAdjustment>, IDisposable
    {
        #region Events

        /// <summary>
        /// Event that is fired to let the instrument set to reset itself after a change has been done
        /// </summary>
        public event MultiAdjustmentAddedOrRemovedEventHandler MultiAdjustmentAddedOrRemoved;
        #endregion
        /// <summary>
        /// An unknown key returns null instead of throwing KeyNotFoundException. This indexer has
        /// no setter, so assignment via the base indexer raises no event.
        /// </summary>
        public new IMultiAdjustment this[string key]
        {
            get
            {
                IMultiAdjustment result = null;
                TryGetValue(key, out result);
                return result;
            }
        }

        public new void Add(string key, IMultiAdjustment multiAdjustment)
        {
            // A duplicate key throws here before the event fires, so listeners are never told
            // about a rejected add.
            base.Add(key, multiAdjustment);

            if (MultiAdjustmentAddedOrRemoved != null)
            {
                MultiAdjustmentAddedOrRemoved(this, new MultiAdjustmentAddedOrRemovedEventArgs(true, multiAdjustment));
            }
        }

        public new void Remove(string key)
        {
            // A missing key, or a key stored with a null value, is skipped silently and raises no
            // event.
            IMultiAdjustment multiAdjustment = this[key];
            if (multiAdjustment != null)
            {
                base.Remove(key);

                if (MultiAdjustmentAddedOrRemoved != null)
                {
                    MultiAdjustmentAddedOrRemoved(this, new MultiAdjustmentAddedOrRemovedEventArgs(false, multiAdjustment));
                }
            }
        }

        /// <summary>
        /// Enumerating gives the values rather than key/value pairs, but only when the static type
        /// is MultiAdjustments.
        /// </summary>
        new public IEnumerator<IMultiAdjustment> GetEnumerator()
        {
            return Values.GetEnumerator();
        }
        public void Dispose()
        {
            // Each member is disposed before the collection empties. Clear raises no removal
            // event.
            foreach (var multiAdjustment in Values)
            {
                multiAdjustment.Dispose();
            }
            Clear();
        }

    }
}
