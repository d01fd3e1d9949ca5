/*
 * Sorts a ProductFamily value into one of four ProductFamilyGroup buckets: Topaz, Opal, RenoRIC or
 * Destiny. The single extension method tries the Topaz family predicates first, then the Opal
 * predicates, and only when both fail does it look the value up in a switch. The first test that
 * matches decides the group.
 */
namespace Zenrovio.Dormerex.Audiology.Definition {
    public static class ProductFamilyGroupExtensions {

        /// <summary>
        /// Called as an extension on a ProductFamily value. Every path ends in a return, so the
        /// method always yields one of the four groups and never throws for an unknown value.
        /// </summary>
        public static ProductFamilyGroup GetProductFamilyGroup(this ProductFamily pfToConvert) {
            // These predicates run before the Opal ones, so a family that passes both a Topaz and
            // an Opal predicate is reported as Topaz.
            if (
                pfToConvert.IsTopazOneProductFamily() ||
                pfToConvert.IsTopazTwoProductFamily() ||
                pfToConvert.IsTopazThreeProductFamily() ||
                pfToConvert.IsTopazFourProductFamily() ||
                pfToConvert.IsTopazFourMandarinProductFamily() ||
                pfToConvert.IsGeckoProductFamily() ||
                pfToConvert.IsHydraProductFamily() ||
                pfToConvert.IsTopazFourOrHawkProductFamily() ||
                pfToConvert.IsIbexProductFamily() ||
                pfToConvert.IsIbexMandarinProductFamily() ||
                pfToConvert.IsJaguarProductFamily() ||
                pfToConvert.IsKuduProductFamily() ||
                pfToConvert.IsLionProductFamily() ||
                pfToConvert.IsLynxProductFamily() ||
                pfToConvert.IsPelvitixMedBoneProductFamily() ||
                pfToConvert.IsNewtProductFamily() ||
                pfToConvert.IsNightHawkProductFamily() ||
                pfToConvert.IsPigProductFamily()
            ) {
                return ProductFamilyGroup.Topaz;
            }

            // Reached only when no Topaz predicate matched. An Opal match returns here, so the
            // switch below only sees families that none of these predicates accept.
            if (
                pfToConvert.IsOpalOneProductFamily() ||
                pfToConvert.IsOpalTwoProductFamily() ||
                pfToConvert.IsGorillaProductFamily() ||
                pfToConvert.IsImpalaProductFamily() ||
                pfToConvert.IsIndriProductFamily() ||
                pfToConvert.IsInchwormOrLeechProductFamily() ||
                pfToConvert.IsVelradexProductFamily() ||
                pfToConvert.IsKoalaProductFamily() ||
                pfToConvert.IsLemurProductFamily() ||
                pfToConvert.IsNarwhalProductFamily() ||
                pfToConvert.IsOtterProductFamily()
            ) {
                return ProductFamilyGroup.Opal;
            }

            // Families outside both predicate sets are resolved here by their exact enum value.
            switch (pfToConvert) {
                case ProductFamily.CatenaInstrument:
                case ProductFamily.AvanteInstrument:
                case ProductFamily.AliasInstrument:
                case ProductFamily.CatenaPDIInstrument:
                case ProductFamily.AvantePDIInstrument:
                case ProductFamily.AliasPDIInstrument:
                case ProductFamily.Destiny200Instrument:
                case ProductFamily.Destiny200PDIInstrument:
                case ProductFamily.Destiny1600Instrument:
                case ProductFamily.Destiny1600PDIInstrument:
                case ProductFamily.D8EconomyPDIInstrument:
                case ProductFamily.D8EconomyInstrument:
                case ProductFamily.D4EconomyInstrument:
                case ProductFamily.D4EconomyPDIInstrument:
                case ProductFamily.D200EconomyInstrument:
                case ProductFamily.MagnumEar2Platinum:
                case ProductFamily.MagnumEar2Gold:
                case ProductFamily.MagnumEar2Silver:
                case ProductFamily.IndustrialHearingProtection:
                    return ProductFamilyGroup.Destiny;

                // The PDI RenoRIC instruments and the five Humpback tiers make up the RenoRIC
                // group.
                case ProductFamily.RenoRIC1600PDIInstrument:
                case ProductFamily.RenoRIC800PDIInstrument:
                case ProductFamily.RenoRIC400PDIInstrument:
                case ProductFamily.RenoRIC200PDIInstrument:
                case ProductFamily.HumpbackFlagship:
                case ProductFamily.HumpbackHighEnd:
                case ProductFamily.HumpbackMidLevel:
                case ProductFamily.HumpbackLowEnd:
                case ProductFamily.HumpbackEntryLevel:
                    return ProductFamilyGroup.RenoRIC;

                // Any value not named in the cases above falls back to Destiny, which is the same
                // result the listed Destiny cases return.
                default:
                    return ProductFamilyGroup.Destiny;
            }
        }
    }
}
