using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Definition
{



    /// <summary>
    /// Product Family Extensions
    /// </summary>
    public static class ProductFamilyExtensions
    {
        /// <Summary>
        /// Convert from one model to another
        /// </Summary>
        public static Firmware ToFirmware(this ProductFamily pfToConvert)
        {
            // The group decides the firmware before any per-family test runs. A family whose group
            // is Destiny or RenoRIC gets Roxo even if it would also pass IsFaraday or IsTatra.
            ProductFamilyGroup productFamilyGroup = pfToConvert.GetProductFamilyGroup();

            if (productFamilyGroup == ProductFamilyGroup.Destiny || productFamilyGroup == ProductFamilyGroup.RenoRIC)
            {
                return Firmware.Roxo;
            }
            else if (productFamilyGroup == ProductFamilyGroup.Topaz || productFamilyGroup == ProductFamilyGroup.Opal)
            {
                // Faraday is tested before Tatra. Pig families, the only Faraday ones, are not in
                // the Tatra list, so swapping the two checks leaves results unchanged today. A
                // family added to both sets would take Faraday only while this order holds.
                if (pfToConvert.IsFaraday()) { return Firmware.Faraday; }
                if (IsTatra(pfToConvert)) { return Firmware.Tatra; }

                // A Topaz or Opal group family that matches neither set falls through to Tesla.
                // For example, Koala, Narwhal and Otter, which are in neither set, get Tesla.
                return Firmware.Tesla;
            }
            else
            {
                // Any group other than the four named ones throws, so callers must handle
                // ApplicationException for unmapped families. InvariantCulture keeps the message
                // text independent of device locale.
                throw new System.ApplicationException(string.Format(CultureInfo.InvariantCulture, "Could not convert product family type \'{0}\' to firmware type", pfToConvert.ToString()));
            }
        }

        /// <summary>
        /// Return true if product family is a tatra customer device. false otherwise
        /// </summary>
        /// <param name="pfToConvert"></param>
        /// <returns></returns>
        static bool IsTatra(ProductFamily pfToConvert)
        {
            // A family matching any of these sub-family predicates counts as Tatra.
            // IsTopazFourOrHawkProductFamily only repeats the TopazFour and TopazFourMandarin
            // checks already made above, so removing it changes nothing. Lion, Jaguar and Hydra
            // are 2.4GHz families; Jaguar and Hydra are listed here, but Lion is not.
            if (pfToConvert.IsTopazOneProductFamily() || pfToConvert.IsTopazTwoProductFamily()
                || pfToConvert.IsTopazThreeProductFamily()
                || pfToConvert.IsTopazFourProductFamily()
                || pfToConvert.IsTopazFourMandarinProductFamily()
                || pfToConvert.IsGeckoProductFamily()
                || pfToConvert.IsHydraProductFamily()
                || pfToConvert.IsTopazFourOrHawkProductFamily()
                || pfToConvert.IsIbexProductFamily()
                || pfToConvert.IsIbexMandarinProductFamily()
                || pfToConvert.IsJaguarProductFamily()
                || pfToConvert.IsOpalOneProductFamily()
                || pfToConvert.IsOpalTwoProductFamily()
                || pfToConvert.IsGorillaProductFamily()
                || pfToConvert.IsImpalaProductFamily()
                || pfToConvert.IsIndriProductFamily()
                || pfToConvert.IsInchwormProductFamily()
                || pfToConvert.IsLeechProductFamily()
                || pfToConvert.IsVelradexProductFamily()
                || pfToConvert.IsLynxProductFamily()
                || pfToConvert.IsLemurProductFamily())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns if a family is a Tour Wireless 4.
        /// </summary>
        public static bool IsTourWireless4ProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.TourWireless4SingleQuest ||
                   family == ProductFamily.TourWireless4Quest;
        }

        /// <summary>
        /// Returns if a family is a Tour Wireless 6.
        /// </summary>
        public static bool IsTourWireless6ProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.TourWireless6Explore ||
                   family == ProductFamily.TourWireless6Quest;
        }

        /// <summary>
        /// Returns if a family is a Tour Wireless.
        /// </summary>
        public static bool IsTourWirelessProductFamily(this ProductFamily family)
        {
            // This is the union of IsTourWireless4ProductFamily and IsTourWireless6ProductFamily,
            // written out member by member. A new Tour Wireless member must be added here as well
            // as in its generation check.
            return family == ProductFamily.TourWireless6Explore ||
                   family == ProductFamily.TourWireless6Quest ||
                   family == ProductFamily.TourWireless4Quest ||
                   family == ProductFamily.TourWireless4SingleQuest;
        }

        /// <summary>
        /// Returns if a family is an Ignite Wireless.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsIgniteWirelessProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.IgniteWireless1Instrument ||
                   family == ProductFamily.IgniteWireless2Instrument ||
                   family == ProductFamily.IgniteWireless3Instrument ||
                   family == ProductFamily.IgniteWireless4Instrument;
        }

        /// <summary>
        /// Is the model passed in a low end or entry level Opal family.
        /// </summary>
        /// <param name="family">
        /// Family of instrument we're checking.
        /// </param>
        /// <returns>
        /// bool - True/False if the family is in the low end or entry level Opal families.
        /// </returns>
        public static bool IsOpalLowEndOrEntryLevelProductFamily(this ProductFamily family)
        {
            // This covers the 6-channel and 4-channel (low end and entry level) members of each
            // family listed. Lemur, Impala, Inchworm, Indri and Gorilla are included though their
            // names are not Opal. Gorilla is only in its PDI form.
            return family == ProductFamily.Opal6Instrument ||
                family == ProductFamily.Opal6PDIInstrument ||
                family == ProductFamily.Opal4Instrument ||
                family == ProductFamily.Opal4PDIInstrument ||
                family == ProductFamily.LemurLowEnd ||
                family == ProductFamily.LemurEntryLevel ||
                family == ProductFamily.ImpalaLowEndInstrument ||
                family == ProductFamily.ImpalaEntryLevelInstrument ||
                family == ProductFamily.OpalTwo6Instrument ||
                family == ProductFamily.OpalTwo6PDIInstrument ||
                family == ProductFamily.OpalTwo4Instrument ||
                family == ProductFamily.OpalTwo4PDIInstrument ||
                family == ProductFamily.InchwormLowEndInstrument ||
                family == ProductFamily.InchwormEntryLevelInstrument ||
                family == ProductFamily.IndriLowEndInstrument ||
                family == ProductFamily.IndriEntryLevelInstrument ||
                family == ProductFamily.GorillaLowEndPDIInstrument ||
                family == ProductFamily.GorillaEntryLevelPDIInstrument;
        }

        /// <summary>
        /// Is this an Opal One family
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static bool IsOpalOneProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.Opal6Instrument
                || family == ProductFamily.Opal6PDIInstrument
                || family == ProductFamily.Opal8Instrument
                || family == ProductFamily.Opal8PDIInstrument
                || family == ProductFamily.Opal12Instrument
                || family == ProductFamily.Opal12PDIInstrument
                || family == ProductFamily.Opal16Instrument
                || family == ProductFamily.Opal16PDIInstrument
                || family == ProductFamily.Opal4Instrument
                || family == ProductFamily.Opal4PDIInstrument;
        }

        /// <summary>
        /// Is this an Opal Two family
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static bool IsOpalTwoProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.OpalTwo6Instrument
                || family == ProductFamily.OpalTwo6PDIInstrument
                || family == ProductFamily.OpalTwo8Instrument
                || family == ProductFamily.OpalTwo8PDIInstrument
                || family == ProductFamily.OpalTwo12Instrument
                || family == ProductFamily.OpalTwo12PDIInstrument
                || family == ProductFamily.OpalTwo16Instrument
                || family == ProductFamily.OpalTwo16PDIInstrument
                || family == ProductFamily.OpalTwo4Instrument
                || family == ProductFamily.OpalTwo4PDIInstrument;
        }

        /// <summary>
        /// Returns if a family is an Opal.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's an opal.
        /// </returns>
        public static bool IsOpalProductFamily(this ProductFamily family)
        {
            // Only Opal One members count as Opal. OpalTwo members return false here and therefore
            // also in Is900MhzWirelessProductFamily, which builds on this method.
            return family.IsOpalOneProductFamily();
        }

        /// <summary>
        /// Returns if a family is a 2.4GHz wireless (Hydra, Jaguar, Lion, Night Hawk, Pig, and Pelvitix MedBone).
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's a 2.4GHz wireless.
        /// </returns>
        public static bool Is2_4GhzWirelessProductFamily(this ProductFamily family)
        {
            // Pig appears here and also in IsNFMIProductFamily, so a Pig family is both 2.4GHz and
            // NFMI.
            return family.IsHydraProductFamily() || family.IsJaguarProductFamily() || family.IsLionProductFamily()
                || family.IsPelvitixMedBoneProductFamily() || family.IsNightHawkProductFamily() || family.IsPigProductFamily();
        }

        /// <summary>
        /// Returns if a family is a 900MHz wireless (Koala, Narwhal, Otter, and Opal).
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's a 900Mhz wireless.
        /// </returns>
        public static bool Is900MhzWirelessProductFamily(this ProductFamily family)
        {
            // Opal is tested through IsOpalProductFamily, so only Opal One families qualify.
            // OpalTwo families are not 900MHz by this test.
            return family.IsOpalProductFamily() || family.IsKoalaProductFamily() || family.IsNarwhalProductFamily() || family.IsOtterProductFamily();
        }

        /// <summary>
        /// Checks if the product family is an NFMI family.
        /// </summary>
        public static bool IsNFMIProductFamily(this ProductFamily family)
        {
            // NFMI is currently the same set as Pig. Adding a family to Pig makes it NFMI and
            // Faraday as well.
            return family.IsPigProductFamily();
        }

        /// <summary>
        /// Returns if a family is a Gorilla.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsGorillaProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.GorillaFlagshipPDIInstrument
                   || family == ProductFamily.GorillaHighEndPDIInstrument
                   || family == ProductFamily.GorillaMidLevelPDIInstrument
                   || family == ProductFamily.GorillaLowEndPDIInstrument
                   || family == ProductFamily.GorillaEntryLevelPDIInstrument;
        }

        /// <summary>
        /// Returns if a family is an S series.
        /// </summary>
        public static bool IsSseriesProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.SFlagship
                   || family == ProductFamily.SHighEnd
                   || family == ProductFamily.SMidLevel
                   || family == ProductFamily.SLowEnd
                   || family == ProductFamily.SEntryLevel
                   || family == ProductFamily.SFlagshipPDI
                   || family == ProductFamily.SHighEndPDI
                   || family == ProductFamily.SMidLevelPDI
                   || family == ProductFamily.SLowEndPDI
                   || family == ProductFamily.SEntryLevelPDI;
        }

        /// <summary>
        /// Checks if is hydra product family.
        /// </summary>
        public static bool IsHydraProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.HydraHighEndPDIInstrument
                || family == ProductFamily.HydraMidLevelPDIInstrument
                || family == ProductFamily.HydraFlagshipPDIInstrument;
        }

        /// <summary>
        /// Returns if a family is an Impala.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's an Impala.
        /// </returns>
        public static bool IsImpalaProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.ImpalaFlagshipInstrument
                   || family == ProductFamily.ImpalaHighEndInstrument
                   || family == ProductFamily.ImpalaMidLevelInstrument
                   || family == ProductFamily.ImpalaLowEndInstrument
                   || family == ProductFamily.ImpalaEntryLevelInstrument;
        }

        /// <summary>
        /// Returns if a family is a Ibex.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsIbexProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.IbexFlagshipInstrument
                   || family == ProductFamily.IbexHighEndInstrument
                   || family == ProductFamily.IbexMidLevelInstrument
                   || family == ProductFamily.IbexLowEndInstrument
                   || family == ProductFamily.IbexEntryLevelInstrument;
        }

        /// <summary>
        /// Returns if a family is an Ibex Mandarin Chinese Speaking product.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsIbexMandarinProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.IbexMandarinFlagshipInstrument
                   || family == ProductFamily.IbexMandarinHighEndInstrument
                   || family == ProductFamily.IbexMandarinMidLevelInstrument
                   || family == ProductFamily.IbexMandarinLowEndInstrument
                   || family == ProductFamily.IbexMandarinEntryLevelInstrument;
        }

        /// <summary>
        /// Returns if a family is a Indri.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsIndriProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.IndriFlagshipInstrument
                   || family == ProductFamily.IndriHighEndInstrument
                   || family == ProductFamily.IndriMidLevelInstrument
                   || family == ProductFamily.IndriLowEndInstrument
                   || family == ProductFamily.IndriEntryLevelInstrument;
        }

        /// <summary>
        /// Returns if a family is an Inchworm.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsInchwormProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.InchwormFlagshipInstrument
                   || family == ProductFamily.InchwormHighEndInstrument
                   || family == ProductFamily.InchwormMidLevelInstrument
                   || family == ProductFamily.InchwormLowEndInstrument
                   || family == ProductFamily.InchwormEntryLevelInstrument;
        }

        /// <summary>
        /// Returns if a family is an Leech.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsLeechProductFamily(this ProductFamily family)
        {
            // Leech has a single member. IsTopazBased12Instrument and the High tier are the only
            // tier lists that contain it.
            return family == ProductFamily.LeechHighEnd;
        }

        public static bool IsInchwormOrLeechProductFamily(this ProductFamily family)
        {
            // Used where Leech is handled like Inchworm, a single-member family grouped with a
            // five-tier one.
            return family.IsInchwormProductFamily() || family.IsLeechProductFamily();
        }

        /// <summary>
        /// Returns if a family is a Humpback.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsHumpbackProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.HumpbackFlagship
                   || family == ProductFamily.HumpbackHighEnd
                   || family == ProductFamily.HumpbackMidLevel
                   || family == ProductFamily.HumpbackLowEnd
                   || family == ProductFamily.HumpbackEntryLevel;
        }

        /// <summary>
        /// Returns if a family is a Jaguar.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's an Jaguar.
        /// </returns>
        public static bool IsJaguarProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.JaguarFlagship
                   || family == ProductFamily.JaguarHighEnd
                   || family == ProductFamily.JaguarMidLevel
                   || family == ProductFamily.JaguarLowEnd
                   || family == ProductFamily.JaguarEntryLevel;
        }

        /// <summary>
        /// Returns if a family is an Koala.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's an Koala.
        /// </returns>
        public static bool IsKoalaProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.KoalaFlagship
                   || family == ProductFamily.KoalaHighEnd
                   || family == ProductFamily.KoalaMidLevel
                   || family == ProductFamily.KoalaLowEnd
                   || family == ProductFamily.KoalaEntryLevel;
        }

        /// <summary>
        /// Returns if a family is an Kudu.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's an Kudu.
        /// </returns>
        public static bool IsKuduProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.KuduFlagship
                   || family == ProductFamily.KuduHighEnd
                   || family == ProductFamily.KuduMidLevel
                   || family == ProductFamily.KuduLowEnd
                   || family == ProductFamily.KuduEntryLevel;
        }

        /// <summary>
        /// Returns if a family is a Lion.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's a Lion.
        /// </returns>
        public static bool IsLionProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.LionFlagship
                   || family == ProductFamily.LionHighEnd
                   || family == ProductFamily.LionMidLevel
                   || family == ProductFamily.LionLowEnd
                   || family == ProductFamily.LionEntryLevel;
        }

        /// <summary>
        /// Returns if a family is an Lemur.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        /// <returns>
        /// True if it's a Lemur.
        /// </returns>
        public static bool IsLemurProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.LemurFlagship
                   || family == ProductFamily.LemurHighEnd
                   || family == ProductFamily.LemurMidLevel
                   || family == ProductFamily.LemurLowEnd
                   || family == ProductFamily.LemurEntryLevel;
        }

        /// <summary>
        /// Returns if a family is an Lynx.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsLynxProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.LynxFlagship
                   || family == ProductFamily.LynxHighEnd
                   || family == ProductFamily.LynxMidLevel
                   || family == ProductFamily.LynxLowEnd
                   || family == ProductFamily.LynxEntryLevel;
        }

        public static bool IsEconomyProductFamily(this ProductFamily family)
        {
            // Economy here means the Lynx and Lemur families at all five tiers. It is unrelated to
            // ProductTier.Economy, which Tier returns only for TopazFour4EcoPDIInstrument.
            return family.IsLynxProductFamily() || family.IsLemurProductFamily();
        }

        public static bool IsKoalaOrNewerProductFamily(this ProductFamily family)
        {
            // This chain expands through IsLionOrNewer, IsNarwhalOrNewer and IsOtterOrNewer. It
            // covers Koala, Kudu, Lion, PelvitixMedBone, NightHawk, Newt, Narwhal, Otter and Pig.
            // Jaguar, Hydra and the Topaz lines are not included.
            return family.IsKoalaProductFamily() || family.IsKuduProductFamily() || family.IsLionOrNewerProductFamily();
        }

        public static bool IsNarwhalOrNewerProductFamily(this ProductFamily family)
        {
            // Otter and Pig come in through IsOtterOrNewerProductFamily. This method does not call
            // IsLionOrNewerProductFamily, which calls this one, so there is no recursion loop.
            // Keep it that way when editing either method.
            return family.IsNightHawkProductFamily() || family.IsNewtProductFamily()
                || family.IsNarwhalProductFamily() || family.IsOtterOrNewerProductFamily();
        }

        public static bool IsLionOrNewerProductFamily(this ProductFamily family)
        {
            // Pig is reached twice, directly and through IsNarwhalOrNewer then IsOtterOrNewer.
            // Removing the direct Pig test would not change the result.
            return family.IsLionProductFamily() || family.IsPelvitixMedBoneProductFamily()
                || family.IsNarwhalOrNewerProductFamily() || family.IsPigProductFamily();
        }

        public static bool IsOtterOrNewerProductFamily(this ProductFamily family)
        {
            // The "or newer" chain assumes Pig is the only family newer than Otter. A newer family
            // must be added here and in IsPigOrNewerProductFamily to propagate to every OrNewer
            // test.
            return family.IsOtterProductFamily() || family.IsPigProductFamily();
        }

        public static bool IsPigOrNewerProductFamily(this ProductFamily family)
        {
            // Pig is the newest family in this chain, so the set has a single member.
            return family.IsPigProductFamily();
        }

        public static bool IsKoalaOrNarwhalProductFamily(this ProductFamily family)
        {
            return family.IsKoalaProductFamily() || family.IsNarwhalProductFamily();
        }

        public static bool IsNarwhalOrNewtProductFamily(this ProductFamily family)
        {
            return family.IsNarwhalProductFamily() || family.IsNewtProductFamily();
        }

        public static bool IsTeslaBasedWirelessProductFamily(this ProductFamily family)
        {
            // This is the same set of families as Is900MhzWirelessProductFamily minus Opal.
            return family.IsKoalaProductFamily() || family.IsNarwhalProductFamily() || family.IsOtterProductFamily();
        }

        public static bool IsTuringOrFaradayProductFamily(this ProductFamily family)
        {
            // This is the 2.4GHz set from Is2_4GhzWirelessProductFamily minus Jaguar and Hydra.
            return family.IsLionProductFamily() || family.IsNightHawkProductFamily()
                || family.IsPelvitixMedBoneProductFamily() || family.IsPigProductFamily();
        }

        public static bool IsFaraday(this ProductFamily family)
        {
            // IsFaraday is the Pig set. ToFirmware relies on it to choose Faraday firmware for
            // Genesis and Tesla group families.
            return family.IsPigProductFamily();
        }

        public static bool IsKuduOrNewtProductFamily(this ProductFamily family)
        {
            return family.IsKuduProductFamily() || family.IsNewtProductFamily();
        }

        public static bool IsLionOrNightHawkProductFamily(this ProductFamily family)
        {
            return family.IsLionProductFamily() || family.IsNightHawkProductFamily();
        }

        /// <summary>
        /// Checks if is med bone product family.
        /// </summary>
        public static bool IsPelvitixMedBoneProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.PelvitixMedBone;
        }

        /// <summary>
        /// Ototronix is the Velradex family.
        /// </summary>
        public static bool IsOtotronixProductFamily(this ProductFamily family)
        {
            return family.IsVelradexProductFamily();
        }

        /// <summary>
        /// Checks if is velradex product family.
        /// </summary>
        public static bool IsVelradexProductFamily(this ProductFamily family)
        {
            // The family is tested by the member MaxumFlagshipInstrument, not by a member whose
            // name contains Velradex. It is the only member in this set.
            return family == ProductFamily.MaxumFlagshipInstrument;
        }

        /// <summary>Is this an Topaz One family</summary>
        public static bool IsTopazOneProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.TopazOneFlagshipInstrument
                || family == ProductFamily.TopazOneHighEndInstrument
                || family == ProductFamily.TopazOneMidLevelInstrument
                || family == ProductFamily.TopazOneLowEndInstrument
                || family == ProductFamily.TopazOneEntryLevelInstrument
                || family == ProductFamily.TopazOneFlagshipPDIInstrument
                || family == ProductFamily.TopazOneHighEndPDIInstrument
                || family == ProductFamily.TopazOneMidLevelPDIInstrument
                || family == ProductFamily.TopazOneLowEndPDIInstrument
                || family == ProductFamily.TopazOneEntryLevelPDIInstrument;
        }

        /// <summary>Is this an Topaz Two family</summary>
        public static bool IsTopazTwoProductFamily(this ProductFamily family)
        {
            // TopazTwo has a PDI variant only at the Flagship tier. The other four tiers have only
            // the non-PDI member.
            return family == ProductFamily.TopazTwoFlagshipInstrument
                || family == ProductFamily.TopazTwoHighEndInstrument
                || family == ProductFamily.TopazTwoMidLevelInstrument
                || family == ProductFamily.TopazTwoLowEndInstrument
                || family == ProductFamily.TopazTwoEntryLevelInstrument
                || family == ProductFamily.TopazTwoFlagshipPDIInstrument;
        }

        /// <summary>Is this an Topaz Three family</summary>
        public static bool IsTopazThreeProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.TopazThree16Instrument
                || family == ProductFamily.TopazThree16PDIInstrument
                || family == ProductFamily.TopazThree12Instrument
                || family == ProductFamily.TopazThree12PDIInstrument
                || family == ProductFamily.TopazThree8Instrument
                || family == ProductFamily.TopazThree8PDIInstrument
                || family == ProductFamily.TopazThree6Instrument
                || family == ProductFamily.TopazThree6PDIInstrument
                || family == ProductFamily.TopazThree4Instrument
                || family == ProductFamily.TopazThree4PDIInstrument;
        }

        /// <summary>
        /// Returns if a family is a Gecko.
        /// </summary>
        /// <param name="family">The family.</param>
        public static bool IsGeckoProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.GeckoFlagshipPDIInstrument
                   || family == ProductFamily.GeckoHighEndPDIInstrument
                   || family == ProductFamily.GeckoMidLevelPDIInstrument
                   || family == ProductFamily.GeckoLowEndPDIInstrument
                   || family == ProductFamily.GeckoEntryLevelPDIInstrument;
        }

        /// <summary>
        /// Returns if a family is a Topaz Four.
        /// </summary>
        public static bool IsTopazFourProductFamily(this ProductFamily family)
        {
            // TopazFour has three 4-channel members: plain, PDI and the Eco PDI part.
            return family == ProductFamily.TopazFour16Instrument
                   || family == ProductFamily.TopazFour16PDIInstrument
                   || family == ProductFamily.TopazFour12Instrument
                   || family == ProductFamily.TopazFour12PDIInstrument
                   || family == ProductFamily.TopazFour8Instrument
                   || family == ProductFamily.TopazFour8PDIInstrument
                   || family == ProductFamily.TopazFour6Instrument
                   || family == ProductFamily.TopazFour6PDIInstrument
                   || family == ProductFamily.TopazFour4EcoPDIInstrument
                   || family == ProductFamily.TopazFour4Instrument
                   || family == ProductFamily.TopazFour4PDIInstrument;
        }

        /// <summary>
        /// Returns if a family is a Topaz Four Mandarin.
        /// </summary>
        public static bool IsTopazFourMandarinProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.TopazFourMandarin16Instrument
                   || family == ProductFamily.TopazFourMandarin16PDIInstrument
                   || family == ProductFamily.TopazFourMandarin12Instrument
                   || family == ProductFamily.TopazFourMandarin12PDIInstrument
                   || family == ProductFamily.TopazFourMandarin8Instrument
                   || family == ProductFamily.TopazFourMandarin8PDIInstrument
                   || family == ProductFamily.TopazFourMandarin6Instrument
                   || family == ProductFamily.TopazFourMandarin6PDIInstrument
                   || family == ProductFamily.TopazFourMandarin4Instrument
                   || family == ProductFamily.TopazFourMandarin4PDIInstrument;
        }

        /// <summary>
        /// Return true if the product family is Topaz four or mandarin based
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static bool IsTopazFourOrHawkProductFamily(this ProductFamily family)
        {
            // Despite the Hawk in the name, this is TopazFour or TopazFourMandarin only. NightHawk
            // families are not included.
            return family.IsTopazFourProductFamily() || family.IsTopazFourMandarinProductFamily();
        }

        /// <summary>
        /// Returns if the family is a Night Hawk.
        /// </summary>
        /// <param name="family">The ProductFamily to check.</param>
        /// <returns>
        /// True if it's a Night Hawk.
        /// </returns>
        public static bool IsNightHawkProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.NightHawkFlagship
                || family == ProductFamily.NightHawkHighEnd
                || family == ProductFamily.NightHawkMidLevel
                || family == ProductFamily.NightHawkLowEnd
                || family == ProductFamily.NightHawkEntryLevel;
        }

        /// <summary>
        /// Returns if the family is a Newt (Combination of 2.4GHz ITC and 2.4GHz RIE).
        /// </summary>
        /// <param name="family">The ProductFamily to check.</param>
        /// <returns>
        /// True if it's a Newt.
        /// </returns>
        public static bool IsNewtProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.NewtFlagship
                    || family == ProductFamily.NewtHighEnd
                    || family == ProductFamily.NewtMidLevel
                    || family == ProductFamily.NewtLowEnd
                    || family == ProductFamily.NewtEntryLevel;
        }

        /// <summary>
        /// Returns if the family is a Narwhal 900Mhz Wireless in an ITC Style.
        /// </summary>
        /// <param name="family">The ProductFamily to check.</param>
        /// <returns>
        /// True if it's a Narwhal.
        /// </returns>
        public static bool IsNarwhalProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.NarwhalFlagship
                    || family == ProductFamily.NarwhalHighEnd
                    || family == ProductFamily.NarwhalMidLevel
                    || family == ProductFamily.NarwhalLowEnd
                    || family == ProductFamily.NarwhalEntryLevel;
        }

        /// <summary>
        /// Returns if the family is a Otter 900Mhz Wireless in an BTE or Minifit Style.
        /// </summary>
        /// <param name="family">The ProductFamily to check.</param>
        /// <returns>
        /// True if it's a Otter.
        /// </returns>
        public static bool IsOtterProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.OtterFlagship
                    || family == ProductFamily.OtterHighEnd
                    || family == ProductFamily.OtterMidLevel
                    || family == ProductFamily.OtterLowEnd
                    || family == ProductFamily.OtterEntryLevel;
        }

        /// <summary>
        /// Returns if a family is a Pig.
        /// </summary>
        public static bool IsPigProductFamily(this ProductFamily family)
        {
            return family == ProductFamily.PigFlagship
                   || family == ProductFamily.PigHighEnd
                   || family == ProductFamily.PigMidLevel
                   || family == ProductFamily.PigLowEnd
                   || family == ProductFamily.PigEntryLevel;
        }

        /// <summary>
        /// Checks if the product family is flagship16, earlier 16, then topaz based.
        /// </summary>
        public static bool IsTopazBased16Instrument(this ProductFamily family)
        {
            // This is the 16-channel or flagship member of each Topaz-based line. The order has no
            // effect. Topaz16Instrument and the Topaz16NX members belong to no named sub-family
            // predicate in this class, and the Tier switch is the only other place they appear.
            return family == ProductFamily.PelvitixMedBone
                || family == ProductFamily.NightHawkFlagship
                || family == ProductFamily.NewtFlagship
                || family == ProductFamily.NarwhalFlagship
                || family == ProductFamily.Topaz16Instrument
                || family == ProductFamily.Topaz16PDIInstrument
                || family == ProductFamily.MaxumFlagshipInstrument
                || family == ProductFamily.IbexFlagshipInstrument
                || family == ProductFamily.Opal16Instrument
                || family == ProductFamily.Opal16PDIInstrument
                || family == ProductFamily.LynxFlagship
                || family == ProductFamily.LemurFlagship
                || family == ProductFamily.Topaz16NXInstrument
                || family == ProductFamily.Topaz16NXPDIInstrument
                || family == ProductFamily.GeckoFlagshipPDIInstrument
                || family == ProductFamily.HydraFlagshipPDIInstrument
                || family == ProductFamily.OtterFlagship
                || family == ProductFamily.ImpalaFlagshipInstrument
                || family == ProductFamily.OpalTwo16Instrument
                || family == ProductFamily.OpalTwo16PDIInstrument
                || family == ProductFamily.LionFlagship
                || family == ProductFamily.TopazFour16Instrument
                || family == ProductFamily.TopazFour16PDIInstrument
                || family == ProductFamily.IbexMandarinFlagshipInstrument
                || family == ProductFamily.InchwormFlagshipInstrument
                || family == ProductFamily.TopazFourMandarin16Instrument
                || family == ProductFamily.TopazFourMandarin16PDIInstrument
                || family == ProductFamily.TopazThree16Instrument
                || family == ProductFamily.TopazThree16PDIInstrument
                || family == ProductFamily.PigFlagship
                || family == ProductFamily.IndriFlagshipInstrument
                || family == ProductFamily.JaguarFlagship
                || family == ProductFamily.GorillaFlagshipPDIInstrument
                || family == ProductFamily.KuduFlagship
                || family == ProductFamily.KoalaFlagship;
        }

        /// <summary>
        /// Checks if the product family is flagship12, earlier 12, then topaz based.
        /// </summary>
        public static bool IsTopazBased12Instrument(this ProductFamily family)
        {
            // This is the 12-channel or high-end member of each Topaz-based line. It is kept
            // parallel to the Tier High list, minus the Catena and Humpback entries.
            return family == ProductFamily.NightHawkHighEnd
               || family == ProductFamily.NewtHighEnd
               || family == ProductFamily.NarwhalHighEnd
               || family == ProductFamily.Topaz12Instrument
               || family == ProductFamily.Topaz12PDIInstrument
               || family == ProductFamily.LeechHighEnd
               || family == ProductFamily.IbexHighEndInstrument
               || family == ProductFamily.Opal12Instrument
               || family == ProductFamily.Opal12PDIInstrument
               || family == ProductFamily.LynxHighEnd
               || family == ProductFamily.LemurHighEnd
               || family == ProductFamily.Topaz12NXInstrument
               || family == ProductFamily.Topaz12NXPDIInstrument
               || family == ProductFamily.GeckoHighEndPDIInstrument
               || family == ProductFamily.HydraHighEndPDIInstrument
               || family == ProductFamily.OtterHighEnd
               || family == ProductFamily.ImpalaHighEndInstrument
               || family == ProductFamily.OpalTwo12Instrument
               || family == ProductFamily.OpalTwo12PDIInstrument
               || family == ProductFamily.LionHighEnd
               || family == ProductFamily.TopazFour12Instrument
               || family == ProductFamily.TopazFour12PDIInstrument
               || family == ProductFamily.IbexMandarinHighEndInstrument
               || family == ProductFamily.InchwormHighEndInstrument
               || family == ProductFamily.TopazFourMandarin12Instrument
               || family == ProductFamily.TopazFourMandarin12PDIInstrument
               || family == ProductFamily.TopazThree12Instrument
               || family == ProductFamily.TopazThree12PDIInstrument
               || family == ProductFamily.PigHighEnd
               || family == ProductFamily.IndriHighEndInstrument
               || family == ProductFamily.JaguarHighEnd
               || family == ProductFamily.GorillaHighEndPDIInstrument
               || family == ProductFamily.KuduHighEnd
               || family == ProductFamily.KoalaHighEnd;
        }

        /// <summary>
        /// Checks if the product family is flagship8, earlier 8, then topaz based.
        /// </summary>
        public static bool IsTopazBased8Instrument(this ProductFamily family)
        {
            // This is the 8-channel or mid-level member of each Topaz-based line. It is parallel
            // to the Tier Mid list, minus the older Alias, Reno, D8, MagnumEar2 and Humpback
            // entries.
            return family == ProductFamily.NightHawkMidLevel
                || family == ProductFamily.NewtMidLevel
                || family == ProductFamily.NarwhalMidLevel
                || family == ProductFamily.Topaz8Instrument
                || family == ProductFamily.Topaz8PDIInstrument
                || family == ProductFamily.IbexMidLevelInstrument
                || family == ProductFamily.Opal8Instrument
                || family == ProductFamily.Opal8PDIInstrument
                || family == ProductFamily.LynxMidLevel
                || family == ProductFamily.LemurMidLevel
                || family == ProductFamily.Topaz8NXInstrument
                || family == ProductFamily.Topaz8NXPDIInstrument
                || family == ProductFamily.GeckoMidLevelPDIInstrument
                || family == ProductFamily.HydraMidLevelPDIInstrument
                || family == ProductFamily.OtterMidLevel
                || family == ProductFamily.ImpalaMidLevelInstrument
                || family == ProductFamily.OpalTwo8Instrument
                || family == ProductFamily.OpalTwo8PDIInstrument
                || family == ProductFamily.LionMidLevel
                || family == ProductFamily.TopazFour8Instrument
                || family == ProductFamily.TopazFour8PDIInstrument
                || family == ProductFamily.IbexMandarinMidLevelInstrument
                || family == ProductFamily.InchwormMidLevelInstrument
                || family == ProductFamily.TopazFourMandarin8Instrument
                || family == ProductFamily.TopazFourMandarin8PDIInstrument
                || family == ProductFamily.TopazThree8Instrument
                || family == ProductFamily.TopazThree8PDIInstrument
                || family == ProductFamily.PigMidLevel
                || family == ProductFamily.IndriMidLevelInstrument
                || family == ProductFamily.JaguarMidLevel
                || family == ProductFamily.GorillaMidLevelPDIInstrument
                || family == ProductFamily.KuduMidLevel
                || family == ProductFamily.KoalaMidLevel;
        }

        /// <summary>
        /// Checks if the product family is flagship6, earlier 6, then topaz based.
        /// </summary>
        public static bool IsTopazBased6Instrument(this ProductFamily family)
        {
            // This is the 6-channel or low-end member of each line. There is no Topaz NX or Hydra
            // member here, because those lines define none at this tier.
            return family == ProductFamily.NightHawkLowEnd
                || family == ProductFamily.NewtLowEnd
                || family == ProductFamily.NarwhalLowEnd
                || family == ProductFamily.Topaz6Instrument
                || family == ProductFamily.Topaz6PDIInstrument
                || family == ProductFamily.IbexLowEndInstrument
                || family == ProductFamily.Opal6Instrument
                || family == ProductFamily.Opal6PDIInstrument
                || family == ProductFamily.LynxLowEnd
                || family == ProductFamily.LemurLowEnd
                || family == ProductFamily.GeckoLowEndPDIInstrument
                || family == ProductFamily.OtterLowEnd
                || family == ProductFamily.ImpalaLowEndInstrument
                || family == ProductFamily.OpalTwo6Instrument
                || family == ProductFamily.OpalTwo6PDIInstrument
                || family == ProductFamily.LionLowEnd
                || family == ProductFamily.TopazFour6Instrument
                || family == ProductFamily.TopazFour6PDIInstrument
                || family == ProductFamily.IbexMandarinLowEndInstrument
                || family == ProductFamily.InchwormLowEndInstrument
                || family == ProductFamily.TopazFourMandarin6Instrument
                || family == ProductFamily.TopazFourMandarin6PDIInstrument
                || family == ProductFamily.TopazThree6Instrument
                || family == ProductFamily.TopazThree6PDIInstrument
                || family == ProductFamily.PigLowEnd
                || family == ProductFamily.IndriLowEndInstrument
                || family == ProductFamily.JaguarLowEnd
                || family == ProductFamily.GorillaLowEndPDIInstrument
                || family == ProductFamily.KuduLowEnd
                || family == ProductFamily.KoalaLowEnd;
        }

        /// <summary>
        /// Checks if the product family is flagship4, earlier 4, then topaz based.
        /// </summary>
        public static bool IsTopazBased4Instrument(this ProductFamily family)
        {
            // This is the 4-channel or entry-level member of each line. TopazFour4EcoPDIInstrument
            // is included here even though Tier returns Economy for it, not EntryLevel.
            return family == ProductFamily.NightHawkEntryLevel
                || family == ProductFamily.NewtEntryLevel
                || family == ProductFamily.NarwhalEntryLevel
                || family == ProductFamily.Topaz4Instrument
                || family == ProductFamily.Topaz4PDIInstrument
                || family == ProductFamily.IbexEntryLevelInstrument
                || family == ProductFamily.Opal4Instrument
                || family == ProductFamily.Opal4PDIInstrument
                || family == ProductFamily.LynxEntryLevel
                || family == ProductFamily.LemurEntryLevel
                || family == ProductFamily.GeckoEntryLevelPDIInstrument
                || family == ProductFamily.OtterEntryLevel
                || family == ProductFamily.ImpalaEntryLevelInstrument
                || family == ProductFamily.OpalTwo4Instrument
                || family == ProductFamily.OpalTwo4PDIInstrument
                || family == ProductFamily.LionEntryLevel
                || family == ProductFamily.TopazFour4EcoPDIInstrument
                || family == ProductFamily.TopazFour4Instrument
                || family == ProductFamily.TopazFour4PDIInstrument
                || family == ProductFamily.IbexMandarinEntryLevelInstrument
                || family == ProductFamily.InchwormEntryLevelInstrument
                || family == ProductFamily.TopazFourMandarin4Instrument
                || family == ProductFamily.TopazFourMandarin4PDIInstrument
                || family == ProductFamily.TopazThree4Instrument
                || family == ProductFamily.TopazThree4PDIInstrument
                || family == ProductFamily.PigEntryLevel
                || family == ProductFamily.IndriEntryLevelInstrument
                || family == ProductFamily.JaguarEntryLevel
                || family == ProductFamily.GorillaEntryLevelPDIInstrument
                || family == ProductFamily.KuduEntryLevel
                || family == ProductFamily.KoalaEntryLevel;
        }

        /// <summary>
        /// Checks if the product family is based on topaz one, two, three or four, but 16NX or newer.
        /// </summary>
        public static bool IsTopazBased16NXInstrumentOrNewer16(this ProductFamily family)
        {
            //Topaz One is anything not 16NX or newer.
            return family.IsTopazBased16Instrument() && !family.IsTopazOneProductFamily();
        }

        /// <summary>
        /// Checks if the product family is based on topaz one, two, three or four, but 12NX or newer.
        /// </summary>
        public static bool IsTopazBased12NXInstrumentOrNewer12(this ProductFamily family)
        {
            //Topaz One is anything not 12NX or newer.
            return family.IsTopazBased12Instrument() && !family.IsTopazOneProductFamily();
        }

        /// <summary>
        /// Checks if the product family is based on topaz one, two, three or four, but 8NX or newer.
        /// </summary>
        public static bool IsTopazBased8NXInstrumentOrNewer8(this ProductFamily family)
        {
            //Topaz One is anything not 8NX or newer.
            return family.IsTopazBased8Instrument() && !family.IsTopazOneProductFamily();
        }

        /// <summary>
        /// Checks if the product family is only based on topaz family, excluding anything that is newer than topaz.
        /// </summary>
        /// <param name="family">
        /// The family.
        /// </param>
        public static bool IsTopazOnlyBased4Instrument(this ProductFamily family)
        {
            // Only the Topaz, TopazThree, TopazFour and TopazFourMandarin 4-channel members are
            // included, with the Eco part. Newer lines at this tier, such as Opal4 or
            // KoalaEntryLevel, return false here but true in IsTopazBased4Instrument.
            return family == ProductFamily.Topaz4Instrument
                   || family == ProductFamily.Topaz4PDIInstrument
                   || family == ProductFamily.TopazFour4EcoPDIInstrument
                   || family == ProductFamily.TopazFour4Instrument
                   || family == ProductFamily.TopazFour4PDIInstrument
                   || family == ProductFamily.TopazFourMandarin4Instrument
                   || family == ProductFamily.TopazFourMandarin4PDIInstrument
                   || family == ProductFamily.TopazThree4Instrument
                   || family == ProductFamily.TopazThree4PDIInstrument;
        }

        /// <summary>
        /// Gets the tier (or cost, name is stupid) of the product family.
        /// </summary>
        public static ProductTier Tier(this ProductFamily family)
        {
            // The case lists mirror the IsTopazBasedN lists, with one tier per channel count: 16
            // is Flagship, 12 is High, 8 is Mid, 6 is Low and 4 is EntryLevel. The tier lists also
            // contain families that appear in none of the Topaz-based sets: Humpback,
            // IndustrialHearingProtection, Topaz One and Topaz Two. When a family is added, keep both sets of lists in
            // step.
            switch (family)
            {
                // Flagship tier. A member may appear under only one case label, so each family
                // maps to exactly one tier.
                case ProductFamily.PelvitixMedBone:
                case ProductFamily.NightHawkFlagship:
                case ProductFamily.NewtFlagship:
                case ProductFamily.NarwhalFlagship:
                case ProductFamily.Destiny1600Instrument:
                case ProductFamily.Destiny1600PDIInstrument:
                case ProductFamily.RenoRIC1600PDIInstrument:
                case ProductFamily.Topaz16Instrument:
                case ProductFamily.Topaz16PDIInstrument:
                case ProductFamily.IndustrialHearingProtection:
                case ProductFamily.MaxumFlagshipInstrument:
                case ProductFamily.IbexFlagshipInstrument:
                case ProductFamily.Opal16Instrument:
                case ProductFamily.Opal16PDIInstrument:
                case ProductFamily.LynxFlagship:
                case ProductFamily.LemurFlagship:
                case ProductFamily.Topaz16NXInstrument:
                case ProductFamily.Topaz16NXPDIInstrument:
                case ProductFamily.GeckoFlagshipPDIInstrument:
                case ProductFamily.HydraFlagshipPDIInstrument:
                case ProductFamily.OtterFlagship:
                case ProductFamily.ImpalaFlagshipInstrument:
                case ProductFamily.OpalTwo16Instrument:
                case ProductFamily.OpalTwo16PDIInstrument:
                case ProductFamily.LionFlagship:
                case ProductFamily.TopazFour16Instrument:
                case ProductFamily.TopazFour16PDIInstrument:
                case ProductFamily.IbexMandarinFlagshipInstrument:
                case ProductFamily.InchwormFlagshipInstrument:
                case ProductFamily.TopazFourMandarin16Instrument:
                case ProductFamily.TopazFourMandarin16PDIInstrument:
                case ProductFamily.TopazThree16Instrument:
                case ProductFamily.TopazThree16PDIInstrument:
                case ProductFamily.PigFlagship:
                case ProductFamily.IndriFlagshipInstrument:
                case ProductFamily.JaguarFlagship:
                case ProductFamily.GorillaFlagshipPDIInstrument:
                case ProductFamily.KuduFlagship:
                case ProductFamily.KoalaFlagship:
                case ProductFamily.HumpbackFlagship:
                case ProductFamily.TopazOneFlagshipInstrument:
                case ProductFamily.TopazOneFlagshipPDIInstrument:
                case ProductFamily.TopazTwoFlagshipInstrument:
                case ProductFamily.TopazTwoFlagshipPDIInstrument:
                    return ProductTier.Flagship;

                // High tier. LeechHighEnd is here because Leech has only a HighEnd member.
                case ProductFamily.NightHawkHighEnd:
                case ProductFamily.NewtHighEnd:
                case ProductFamily.NarwhalHighEnd:
                case ProductFamily.CatenaInstrument:
                case ProductFamily.CatenaPDIInstrument:
                case ProductFamily.Topaz12Instrument:
                case ProductFamily.Topaz12PDIInstrument:
                // Leech contributes only a HighEnd member, so no other tier list contains Leech.
                case ProductFamily.LeechHighEnd:
                case ProductFamily.IbexHighEndInstrument:
                case ProductFamily.Opal12Instrument:
                case ProductFamily.Opal12PDIInstrument:
                case ProductFamily.LynxHighEnd:
                case ProductFamily.LemurHighEnd:
                case ProductFamily.Topaz12NXInstrument:
                case ProductFamily.Topaz12NXPDIInstrument:
                case ProductFamily.GeckoHighEndPDIInstrument:
                case ProductFamily.HydraHighEndPDIInstrument:
                case ProductFamily.OtterHighEnd:
                case ProductFamily.ImpalaHighEndInstrument:
                case ProductFamily.OpalTwo12Instrument:
                case ProductFamily.OpalTwo12PDIInstrument:
                case ProductFamily.LionHighEnd:
                case ProductFamily.TopazFour12Instrument:
                case ProductFamily.TopazFour12PDIInstrument:
                case ProductFamily.IbexMandarinHighEndInstrument:
                case ProductFamily.InchwormHighEndInstrument:
                case ProductFamily.TopazFourMandarin12Instrument:
                case ProductFamily.TopazFourMandarin12PDIInstrument:
                case ProductFamily.TopazThree12Instrument:
                case ProductFamily.TopazThree12PDIInstrument:
                case ProductFamily.PigHighEnd:
                case ProductFamily.IndriHighEndInstrument:
                case ProductFamily.JaguarHighEnd:
                case ProductFamily.GorillaHighEndPDIInstrument:
                case ProductFamily.KuduHighEnd:
                case ProductFamily.KoalaHighEnd:
                case ProductFamily.HumpbackHighEnd:
                case ProductFamily.TopazOneHighEndInstrument:
                case ProductFamily.TopazOneHighEndPDIInstrument:
                case ProductFamily.TopazTwoHighEndInstrument:
                    return ProductTier.High;

                // Mid tier, including the MagnumEar2 Platinum, Gold and Silver members, which all
                // map here.
                case ProductFamily.NightHawkMidLevel:
                case ProductFamily.NewtMidLevel:
                case ProductFamily.NarwhalMidLevel:
                case ProductFamily.AliasInstrument:
                case ProductFamily.AliasPDIInstrument:
                case ProductFamily.RenoRIC800PDIInstrument:
                case ProductFamily.D8EconomyPDIInstrument:
                case ProductFamily.D8EconomyInstrument:
                case ProductFamily.Topaz8Instrument:
                case ProductFamily.Topaz8PDIInstrument:
                case ProductFamily.MagnumEar2Platinum:
                case ProductFamily.MagnumEar2Gold:
                case ProductFamily.MagnumEar2Silver:
                case ProductFamily.IbexMidLevelInstrument:
                case ProductFamily.Opal8Instrument:
                case ProductFamily.Opal8PDIInstrument:
                case ProductFamily.LynxMidLevel:
                case ProductFamily.LemurMidLevel:
                case ProductFamily.Topaz8NXInstrument:
                case ProductFamily.Topaz8NXPDIInstrument:
                case ProductFamily.GeckoMidLevelPDIInstrument:
                case ProductFamily.HydraMidLevelPDIInstrument:
                case ProductFamily.OtterMidLevel:
                case ProductFamily.ImpalaMidLevelInstrument:
                case ProductFamily.OpalTwo8Instrument:
                case ProductFamily.OpalTwo8PDIInstrument:
                case ProductFamily.LionMidLevel:
                case ProductFamily.TopazFour8Instrument:
                case ProductFamily.TopazFour8PDIInstrument:
                case ProductFamily.IbexMandarinMidLevelInstrument:
                case ProductFamily.InchwormMidLevelInstrument:
                case ProductFamily.TopazFourMandarin8Instrument:
                case ProductFamily.TopazFourMandarin8PDIInstrument:
                case ProductFamily.TopazThree8Instrument:
                case ProductFamily.TopazThree8PDIInstrument:
                case ProductFamily.PigMidLevel:
                case ProductFamily.IndriMidLevelInstrument:
                case ProductFamily.JaguarMidLevel:
                case ProductFamily.GorillaMidLevelPDIInstrument:
                case ProductFamily.KuduMidLevel:
                case ProductFamily.KoalaMidLevel:
                case ProductFamily.HumpbackMidLevel:
                case ProductFamily.TopazOneMidLevelInstrument:
                case ProductFamily.TopazOneMidLevelPDIInstrument:
                case ProductFamily.TopazTwoMidLevelInstrument:
                    return ProductTier.Mid;

                // Low tier. There is no Hydra member here because Hydra defines only Flagship,
                // HighEnd and MidLevel.
                case ProductFamily.NightHawkLowEnd:
                case ProductFamily.NewtLowEnd:
                case ProductFamily.NarwhalLowEnd:
                case ProductFamily.AvanteInstrument:
                case ProductFamily.AvantePDIInstrument:
                case ProductFamily.RenoRIC400PDIInstrument:
                case ProductFamily.D4EconomyInstrument:
                case ProductFamily.D4EconomyPDIInstrument:
                case ProductFamily.Topaz6Instrument:
                case ProductFamily.Topaz6PDIInstrument:
                case ProductFamily.IbexLowEndInstrument:
                case ProductFamily.Opal6Instrument:
                case ProductFamily.Opal6PDIInstrument:
                case ProductFamily.LynxLowEnd:
                case ProductFamily.LemurLowEnd:
                case ProductFamily.GeckoLowEndPDIInstrument:
                case ProductFamily.OtterLowEnd:
                case ProductFamily.ImpalaLowEndInstrument:
                case ProductFamily.OpalTwo6Instrument:
                case ProductFamily.OpalTwo6PDIInstrument:
                case ProductFamily.LionLowEnd:
                case ProductFamily.TopazFour6Instrument:
                case ProductFamily.TopazFour6PDIInstrument:
                case ProductFamily.IbexMandarinLowEndInstrument:
                case ProductFamily.InchwormLowEndInstrument:
                case ProductFamily.TopazFourMandarin6Instrument:
                case ProductFamily.TopazFourMandarin6PDIInstrument:
                case ProductFamily.TopazThree6Instrument:
                case ProductFamily.TopazThree6PDIInstrument:
                case ProductFamily.PigLowEnd:
                case ProductFamily.IndriLowEndInstrument:
                case ProductFamily.JaguarLowEnd:
                case ProductFamily.GorillaLowEndPDIInstrument:
                case ProductFamily.KuduLowEnd:
                case ProductFamily.KoalaLowEnd:
                case ProductFamily.HumpbackLowEnd:
                case ProductFamily.TopazOneLowEndInstrument:
                case ProductFamily.TopazOneLowEndPDIInstrument:
                case ProductFamily.TopazTwoLowEndInstrument:
                    return ProductTier.Low;

                // EntryLevel tier. D200EconomyInstrument returns EntryLevel, not Economy, despite
                // its name.
                case ProductFamily.NightHawkEntryLevel:
                case ProductFamily.NewtEntryLevel:
                case ProductFamily.NarwhalEntryLevel:
                case ProductFamily.Destiny200Instrument:
                case ProductFamily.Destiny200PDIInstrument:
                case ProductFamily.RenoRIC200PDIInstrument:
                case ProductFamily.D200EconomyInstrument:
                case ProductFamily.Topaz4Instrument:
                case ProductFamily.Topaz4PDIInstrument:
                case ProductFamily.IbexEntryLevelInstrument:
                case ProductFamily.Opal4Instrument:
                case ProductFamily.Opal4PDIInstrument:
                case ProductFamily.LynxEntryLevel:
                case ProductFamily.LemurEntryLevel:
                case ProductFamily.GeckoEntryLevelPDIInstrument:
                case ProductFamily.OtterEntryLevel:
                case ProductFamily.ImpalaEntryLevelInstrument:
                case ProductFamily.OpalTwo4Instrument:
                case ProductFamily.OpalTwo4PDIInstrument:
                case ProductFamily.LionEntryLevel:
                case ProductFamily.TopazFour4Instrument:
                case ProductFamily.TopazFour4PDIInstrument:
                case ProductFamily.IbexMandarinEntryLevelInstrument:
                case ProductFamily.InchwormEntryLevelInstrument:
                case ProductFamily.TopazFourMandarin4Instrument:
                case ProductFamily.TopazFourMandarin4PDIInstrument:
                case ProductFamily.TopazThree4Instrument:
                case ProductFamily.TopazThree4PDIInstrument:
                case ProductFamily.PigEntryLevel:
                case ProductFamily.IndriEntryLevelInstrument:
                case ProductFamily.JaguarEntryLevel:
                case ProductFamily.GorillaEntryLevelPDIInstrument:
                case ProductFamily.KuduEntryLevel:
                case ProductFamily.KoalaEntryLevel:
                case ProductFamily.HumpbackEntryLevel:
                case ProductFamily.TopazOneEntryLevelInstrument:
                case ProductFamily.TopazOneEntryLevelPDIInstrument:
                case ProductFamily.TopazTwoEntryLevelInstrument:
                    return ProductTier.EntryLevel;

                // TopazFour4EcoPDIInstrument is the only member mapped to Economy. It is absent
                // from the EntryLevel list above, even though IsTopazBased4Instrument and
                // IsTopazOnlyBased4Instrument group it with the 4-channel parts. Adding it to
                // EntryLevel as well would not compile, because C# rejects duplicate case labels.
                case ProductFamily.TopazFour4EcoPDIInstrument:
                    return ProductTier.Economy;

                default:
                    // Any family not listed in one of the cases throws here, including values with
                    // no named member. Each new ProductFamily member needs a case added, or every
                    // Tier call for it fails at run time.
                    throw new System.Exception("The ProductFamily " + family.ToString() + " does not have its Tier defined yet.  Edit the ProductFamilyExtensions class.");
            }
        }

        /// <summary>
        /// Is this a PDI product family.  (Impression in ear.)
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static bool IsPDIProductFamily(this ProductFamily family)
        {
            // Enum ToString yields the member name, or the number for a value with no named
            // member. A number contains none of the substrings, so such a value falls through to
            // false.
            string productFamilyName = family.ToString();

            // The match is on the enum member's name text, not on a list of values, so any member
            // whose name contains "PDI", "Flagship", "HighEnd", "MidLevel", "LowEnd" or
            // "EntryLevel" counts. That covers every tiered family, such as KoalaFlagship or
            // PigLowEnd, whether or not "PDI" appears. Renaming an enum member changes this
            // result. PelvitixMedBone is listed by value because its name contains none of these
            // substrings.
            if (productFamilyName.Contains("PDI") ||
                productFamilyName.Contains("Flagship") ||
                productFamilyName.Contains("HighEnd") ||
                productFamilyName.Contains("MidLevel") ||
                productFamilyName.Contains("LowEnd") ||
                productFamilyName.Contains("EntryLevel") == true ||
                family.IsPelvitixMedBoneProductFamily() == true)
                return true;

            return false;
        }

        /// <summary>
        /// Indicates whether the Product Family is a rechargeable.
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static bool IsRechargeableProductFamily(this ProductFamily family)
        {
            // The rechargeable set is exactly the Otter set. Every Otter tier returns true, and no
            // other family does.
            return family.IsOtterProductFamily();
        }
    }
}
