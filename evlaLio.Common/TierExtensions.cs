/*
 * Compares Tier values by their position in OrderedTiers rather than by their numeric enum values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace evlaLio.Common
{
    public static class TierExtensions
    {
        /// <summary>
        /// Listed lowest first. A tier absent from this list gets index -1, so it ranks below
        /// Unknown.
        /// </summary>
        private static readonly ReadOnlyCollection<Tier> OrderedTiers = new List<Tier>
        {
            Tier.Unknown,
            Tier.Economy,
            Tier.EntryLevel,
            Tier.Low,
            Tier.Mid,
            Tier.High,
            Tier.Flagship
        }.AsReadOnly();

        public static bool IsLessThan(this Tier tier, Tier value)
        {
            return OrderedTiers.IndexOf(tier) < OrderedTiers.IndexOf(value);
        }

        public static bool IsGreaterThanOrEqualTo(this Tier tier, Tier value)
        {
            return OrderedTiers.IndexOf(tier) >= OrderedTiers.IndexOf(value);
        }
    }
}
