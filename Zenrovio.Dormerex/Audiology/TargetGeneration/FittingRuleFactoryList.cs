using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Holds the available fitting rules by name.
    /// </summary>
    internal class FittingRuleFactoryList : Dictionary<string, FittingRule>, IEnumerable<FittingRule>
    {
        /// <summary>
        /// Gets the fitting rule with the specified key, or null if there is none.
        /// </summary>
        public new FittingRule this[string key]
        {
            get
            {
                // A missing key returns null rather than throwing.
                return ContainsKey(key) ? base[key] : null;
            }
        }

        /// <summary>
        /// Enumerates the fitting rules.
        /// </summary>
        public new IEnumerator<FittingRule> GetEnumerator()
        {
            // Enumerating this list yields the rules, not key/value pairs.
            return Values.GetEnumerator();
        }
    }
}
