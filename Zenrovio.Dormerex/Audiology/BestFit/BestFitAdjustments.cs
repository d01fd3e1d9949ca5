using System.Collections;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// A strongly typed collection of BestFit Adjustment Data
    /// </summary>
    public class BestFitAdjustments : System.Collections.CollectionBase
    {
        /// <summary>
        /// Adds a BestFitAdjusmentData object to this Collection
        /// </summary>
        /// <param name="value">The BestFitAdjustmentData to be added to this Collection</param>
        /// <seealso cref="BestFitAdjustmentData"/>
        public void Add(BestFitAdjustmentData value)
        {
            // The typed parameter only limits the element type. A null reference still passes
            // through to the underlying list.
            base.List.Add(value);
        }

        /// <summary>
        /// Removes a BestFitAdjusmentData object to this Collection
        /// </summary>
        /// <param name="value">The BestFitAdjustmentData to be removed from this Collection</param>
        /// <seealso cref="BestFitAdjustmentData"/>
        public void Remove(BestFitAdjustmentData value)
        {
            // Removes the first entry equal to value. CollectionBase throws ArgumentException when
            // the value is not in the list.
            base.List.Remove(value);
        }

        /// <summary>
        /// Accesses a BestFitAdjusmentData object to this Collection
        /// </summary>
        /// <param name="index">The index of the BestFitAjustmentData to access</param>
        /// <seealso cref="BestFitAdjustmentData"/>
        public BestFitAdjustmentData this[int index]
        {
            get
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the
                // underlying list.
                return (BestFitAdjustmentData)List[index];
            }
            set
            {
                // Replaces the entry in place, so Count does not change.
                List[index] = value;
            }
        }
    }
}
