using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Display list of fitting rules. Lookups of a missing name return null.
    /// </summary>
    public class FittingRuleList : Dictionary<string, FittingRuleItem>, IEnumerable<FittingRuleItem>
    {
        /// <summary>
        /// Gets Fitting rule with  specified key.
        /// </summary>
        /// <value></value>
        public new FittingRuleItem this[string key]
        {
            get
            {
                return ContainsKey(key) ? base[key] : null;
            }
        }

        /// <summary>
        /// Enumerates the fitting rule items.
        /// </summary>
        public new IEnumerator<FittingRuleItem> GetEnumerator()
        {
            // Enumerating this list yields the items, not key/value pairs.
            return Values.GetEnumerator();
        }
    }
}
