using System.Collections;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Collection class for RuleData
    /// </summary>
    public class Rules : System.Collections.CollectionBase
    {
        /// <summary>
        /// Add a rule
        /// </summary>
        /// <param name="rule"></param>
        public void Add(RuleData rule)
        {
            // CollectionBase stores items as object, so each RuleData is boxed here and unboxed by
            // the indexer.
            List.Add(rule);
        }

        /// <summary>
        /// Remove a rule
        /// </summary>
        /// <param name="rule"></param>
        public void Remove(RuleData rule)
        {
            // Remove matches by struct value equality across all fields, so it removes the first
            // rule identical in every field, not one matched by name.
            List.Remove(rule);
        }

        /// <summary>
        /// Indexer for a rule
        /// </summary>
        public RuleData this[int index]
        {
            get { return (RuleData)List[index]; }
            set { List[index] = value; }
        }
    }
}
