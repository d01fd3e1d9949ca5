/*
 * Resolves synonym text by asking an ordered list of SynonymLookup objects in turn and returning
 * the first non-null answer, or an empty string when none answers. SynonymDelegation wraps a plain
 * function as one of those lookups.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.SynonymResolution
{
    public class SynonymChainOfResponsibility : SynonymLookup
    {
        public void AppendAtLowestResponsibility(SynonymLookup lookup)
        {
            priorityOrderedLookups.Add(lookup);
        }

        public void AddAtHighestResponsibility(SynonymLookup lookup)
        {
            // Inserting at index 0 puts this lookup ahead of every lookup added before it.
            priorityOrderedLookups.Insert(0, lookup);
        }

        public int Count => priorityOrderedLookups.Count;

        public override string GetTextFor(Synonyms synonym)
        {
            foreach (var lookup in priorityOrderedLookups)
            {
                var text = lookup.GetTextFor(synonym);
                // An empty string from a lookup counts as an answer and stops the search; only
                // null passes to the next lookup.
                if (text != null) return text;
            }

            return string.Empty;
        }

        private List<SynonymLookup> priorityOrderedLookups = new List<SynonymLookup>();
    }

    public class SynonymDelegation : SynonymLookup
    {
        private readonly System.Func<Synonyms, string> lookupDelegate;

        public SynonymDelegation(System.Func<Synonyms, string> lookupFunction)
        {
            lookupDelegate = lookupFunction;
        }

        public override string GetTextFor(Synonyms synonym)
        {
            return lookupDelegate.Invoke(synonym);
        }
    }
}
