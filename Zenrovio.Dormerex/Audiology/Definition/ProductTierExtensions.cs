namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System.Collections.Generic;

    /// <summary>
    /// Extensions for the product tier enum
    /// </summary>
    public static class ProductTierExtensions
    {
        /// <summary>
        /// Ordered Product Tiers
        /// </summary>
        private static readonly IList<ProductTier> OrderedTiers = new List<ProductTier> { ProductTier.Economy, ProductTier.EntryLevel, ProductTier.Low, ProductTier.Mid, ProductTier.High, ProductTier.Flagship };

        /// <summary>
        /// Test if a ProductTier is greater than some other product tier.
        /// </summary>
        /// <param name="initialTier">The initial product tier being tested for range.</param>
        /// <param name="tier">The tier to test </param>
        /// <returns>true if greater than</returns>
        public static bool IsGreaterThan(this ProductTier initialTier, ProductTier tier)
        {
            // Order comes from OrderedTiers, not the enum values. A tier missing from the list has
            // index -1 and ranks below Economy, and equal tiers give false here.
            return OrderedTiers.IndexOf(initialTier) > OrderedTiers.IndexOf(tier);
        }

        /// <summary>
        /// Test if a ProductTier is greater than or equal to some other product tier.
        /// </summary>
        /// <param name="initialTier">The initial product tier being tested for range.</param>
        /// <param name="tier">The product tier being tested against.</param>
        /// <returns>Whether the initial tier is greater than or equal to the test tier.</returns>
        public static bool IsGreaterThanOrEqualTo(this ProductTier initialTier, ProductTier tier)
        {
            // Equal tiers give true. A missing tier is below every listed tier, and two missing
            // tiers compare equal.
            return OrderedTiers.IndexOf(initialTier) >= OrderedTiers.IndexOf(tier);
        }

        /// <summary>
        /// Test if a ProductTier is less than or equal to some other product tier.
        /// </summary>
        /// <param name="initialTier">The initial product tier being tested for range.</param>
        /// <param name="tier">The product tier being tested against.</param>
        /// <returns>Whether the initial tier is less than or equal to the test tier.</returns>
        public static bool IsLessThanOrEqualTo(this ProductTier initialTier, ProductTier tier)
        {
            // A missing tier has index -1, so it is less than or equal to every listed tier.
            return OrderedTiers.IndexOf(initialTier) <= OrderedTiers.IndexOf(tier);
        }
    }
}
