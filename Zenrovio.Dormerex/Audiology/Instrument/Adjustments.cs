/*
 * Keeps adjustments in a string-keyed dictionary whose indexer, Add, Remove and enumerator are
 * replaced: a missing key yields the default value, enumeration yields the stored adjustments
 * rather than key-value pairs, and each successful add or remove raises AdjustmentAddedOrRemoved
 * for listeners inside the assembly.
 */
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This event happens when an adjustment is added or deleted from the Adjustments collection
    /// </summary>
    internal class AdjustmentAddedOrRemovedEventArgs<T> : System.EventArgs
    {
        readonly bool m_added;
        readonly T m_adjustment;
        public AdjustmentAddedOrRemovedEventArgs(bool added, T adjustment)
        {
            m_added = added;
            m_adjustment = adjustment;
        }
        public bool Added
        {
            get { return m_added; }
        }
        public T Adjustment
        {
            get { return m_adjustment; }
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class Adjustments<T> : Dictionary<string, T>, IEnumerable<T>, System.Collections.Specialized.INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void neverCalledButEliminatesAnEventNeverUsedWarning()
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
        }

        internal event AdjustmentAddedOrRemovedEventHandler<T> AdjustmentAddedOrRemoved;

        /// <summary>
        /// These members hide rather than override the dictionary's own, so calls made through a
        /// Dictionary&lt;string, T&gt; reference skip the default-value lookup and the event.
        /// </summary>
        public new T this[string key]
        {
            get
            {
                if (ContainsKey(key))
                    return base[key];
                else
                    return default(T);
            }
        }
        /// <summary>
        /// A duplicate key makes base.Add throw before the event, so no event is raised for it.
        /// </summary>
        public new void Add(string key, T adjustment)
        {
            base.Add(key, adjustment);
            if (AdjustmentAddedOrRemoved != null)
                AdjustmentAddedOrRemoved(this, new AdjustmentAddedOrRemovedEventArgs<T>(true, adjustment));
        }
        public new void Remove(string key)
        {
            // A missing key, or a key stored with a null value, leaves the collection unchanged
            // and raises nothing.
            T adjustment = this[key];
            if (adjustment != null)
            {
                base.Remove(key);
                if (AdjustmentAddedOrRemoved != null)
                    AdjustmentAddedOrRemoved(this, new AdjustmentAddedOrRemovedEventArgs<T>(false, adjustment));
            }
        }
        public new System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return Values.GetEnumerator();
        }
    }
}
