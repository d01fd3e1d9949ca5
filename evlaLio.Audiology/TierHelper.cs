/*
 * Maps instrument product identifiers onto the app's Tier values. FromProductFamilyId parses a
 * family name, takes that family's product tier and passes it to FromHiaProductTier, whose switch
 * translates each known tier; anything unmatched ends as NotSpecifiedTier.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using System;
using System.Diagnostics;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    public static class TierHelper
    {
        /// <summary>
        /// Converts the HIA product tier into a Tier.
        /// </summary>
        public static Tier FromHiaProductTier(Zenrovio.Dormerex.Audiology.Definition.ProductTier productTier)
        {
            switch (productTier)
            {
                case ProductTier.NightHawk:
                    return Tier.NightHawk;

                case ProductTier.TeslaGreen:
                    return Tier.TeslaIota;

                case ProductTier.TeslaGray:
                    return Tier.TeslaLambda;

                case ProductTier.TeslaBlack:
                    return Tier.TeslaKappa;

                case ProductTier.TeslaBlue:
                    return Tier.TeslaEpsilon;

                case ProductTier.TeslaBaseline:
                    return Tier.TeslaTheta;

                // Debug.Assert only fires in debug builds, so release builds return
                // NotSpecifiedTier without any signal.
                default:
                    {
                        Debug.Assert(false, "ProductTier (HIA) not handled");
                        return Tier.NotSpecifiedTier;
                    }
            }
        }


        /// <summary>
        /// Converts the input productFamilyId string into a Tier.
        /// </summary>
        public static Tier FromProductFamilyId(string productFamilyId)
        {
            ProductFamily productFamily;
            // A null or unmatched name makes TryParse fail, which is logged and returns
            // NotSpecifiedTier.
            if (!Enum.TryParse<ProductFamily>(productFamilyId, out productFamily))
            {
                Logger.Error(String.Format("Product family id {0}  does not match a known HIA ProductFamily", productFamilyId));
                return Tier.NotSpecifiedTier;
            }

            // Families whose tier the switch does not map also end as NotSpecifiedTier.
            return FromHiaProductTier(productFamily.Tier());
        }

    }
}
