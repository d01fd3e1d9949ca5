/*
 * Decides which firmware generation an HIA instrument runs by reading its product family group,
 * its firmware family and the IDs in its firmware config, and re-identifies an existing instrument
 * in place. Each generation test comes as a pair: an overload taking IAudiologyInstrument casts it
 * to HIAInstrument and forwards its config and engineering instrument to an overload that does the
 * real check. The "or higher" tests form a chain. Each takes the previous "or higher" result and
 * removes instruments that match the previous exact generation, so the Denver, Evanston, Florence
 * and Geneva checks depend on all the links before them.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        #region constants
        /// <summary>
        /// Static logger shared by every builder instance, named after HIAInstrumentBuilder rather
        /// than after the concrete derived type.
        /// </summary>
        protected static readonly ILog m_log = BasicLogManager.GetLogger(typeof(HIAInstrumentBuilder));
        #endregion

        #region public methods
        /// <summary>
        /// Builds a new engineering instrument from the old one's firmware data and the new
        /// engineering identity, and wires it into the instrument through HIABuilderAdapter. It
        /// then replaces the audiology config and finally raises notifications. ai must be an
        /// HIAInstrument, or the cast throws InvalidCastException.
        /// </summary>
        public void ChangeInstrument(Instrument.IAudiologyInstrument ai, IAudiologyIdentityMda newIdentity, Zenrovio.Dormerex.Engineering.Instrument.IEngineeringIdentityMda newEngineeringIdentity)
        {
            HIAInstrument hiaInst = (HIAInstrument)ai;

            // The current firmware data is passed along, so the new engineering identity is the
            // only new input here.
            Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument newEngInstrument = Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrumentBuilder.Construct(hiaInst.EngineeringInstrument.FirmwareData,
                    newEngineeringIdentity, false);

            //Setup engineering instrument
            HIABuilderAdapter builderAdapter = new HIABuilderAdapter();
            // Runs while hiaInst.Definition still holds the old config, so GetModelAdaptor sees
            // the definition from before the change.
            builderAdapter.SetEngineeringInstrument(hiaInst, newEngInstrument, GetModelAdaptor(hiaInst));

            //Setup Audiology Definition
            Definition.AudiologyInstrumentConfig newConfig = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentIdentityToAudiologyInstrumentConfig(newIdentity);
            // The config is derived from the new audiology identity and replaces the old one on
            // the existing definition object.
            hiaInst.Definition.SetAudiologyInstrumentConfig(newConfig);

            //Raise change MDA
            hiaInst.OnSetIdentityMDA(newIdentity);

            //Raise MatrixChange
            hiaInst.MatrixChangeRefresh();
        }

        #endregion

        #region Fronting

        /// <summary>
        /// Does nothing in this class; being virtual, a derived builder can supply the behavior.
        /// </summary>
        protected virtual void FillAllMaxGainAdjustmentsWithGainAtCompThresholdValues (IMemory memory, double[] defaultGainAtCompThresholdValuesFromProductCatalog)
        {
        }

        /// <summary>
        /// Empty virtual hook, like the one above.
        /// </summary>
        protected virtual void SetMaxGainValuesPerChannel(double[] defaultMaxGainValuesFromProductCatalog)
        {

        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// For the Argentum group the result is true when FirmwareID is at least 3, or failing that
        /// when PlatformID is at least 7. For example, FirmwareID 2 with PlatformID 7 gives true,
        /// and FirmwareID 2 with PlatformID 6 gives false. Every Tatra-group instrument passes and
        /// any other group fails.
        /// </summary>
        public static bool IsTatraFirmwareVersionOnInstrumentHigherThan1_1(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            
            if (aic.ProductFamilyGroup == ProductFamilyGroup.Argentum)
            {
                if (ei.FirmwareData.FirmwareConfig.FirmwareID >= 3)
                {
                    return true;
                }
                else if (ei.FirmwareData.FirmwareConfig.PlatformID >= 7)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (aic.ProductFamilyGroup == ProductFamilyGroup.Tatra)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Forwarding overloads like this one cast ai to HIAInstrument, so they throw
        /// InvalidCastException for any other IAudiologyInstrument implementation.
        /// </summary>
        public static bool IsTatraFirmwareVersionOnInstrumentHigherThan1_1(IAudiologyInstrument ai)
        {
            return IsTatraFirmwareVersionOnInstrumentHigherThan1_1(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument); 
        }
        public static bool IsTatraFirmwareVersionOnInstrument1_2(Instrument.IAudiologyInstrument ai)
        {
            return IsTatraFirmwareVersionOnInstrument1_2(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }
        /// <summary>
        /// Only an Argentum-group instrument with FirmwareID exactly 3 matches; PlatformID is not
        /// consulted.
        /// </summary>
        public static bool IsTatraFirmwareVersionOnInstrument1_2(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            if (aic.ProductFamilyGroup == ProductFamilyGroup.Argentum)
            {
                if (ei.FirmwareData.FirmwareConfig.FirmwareID == 3)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static bool IsDenverFirmwareVersion(Instrument.IAudiologyInstrument ai)
        {
            return IsDenverFirmwareVersion(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }

        /// <summary>
        /// Decided by the firmware config alone: PlatformID 6 together with FirmwareID 4.
        /// </summary>
        public static bool IsDenverFirmwareVersion(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            Zenrovio.Dormerex.Engineering.Firmware.FirmwareConfig config = ei.FirmwareData.FirmwareConfig;
            if ((config.PlatformID == 6) &&
                (config.FirmwareID == 4))
            {
                return true;
            }
            return false;
        }

        public static bool IsDenverFirmwareVersionOrHigher(Instrument.IAudiologyInstrument ai)
        {
            return IsDenverFirmwareVersionOrHigher(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }

        /// <summary>
        /// True for non-Legacy firmware that passes the HigherThan1_1 test but is not the 1_2 exact
        /// match. For example, in the Argentum group FirmwareID 3 is 1_2 and gives false,
        /// FirmwareID 4 gives true, and FirmwareID 2 with PlatformID 6 fails HigherThan1_1 and
        /// gives false.
        /// </summary>
        public static bool IsDenverFirmwareVersionOrHigher(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            if (aic.Firmware != Firmware.Legacy)
            {
                if(!IsTatraFirmwareVersionOnInstrument1_2(aic, ei) && IsTatraFirmwareVersionOnInstrumentHigherThan1_1(aic, ei))
                    return true;
                else
                    return false;
            }
            return false;
        }

        public static bool IsEvanstonFirmwareVersion(Instrument.IAudiologyInstrument ai)
        {
            return IsEvanstonFirmwareVersion(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }

        public static bool IsEvanstonFirmwareVersion(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            Zenrovio.Dormerex.Engineering.Firmware.FirmwareConfig config = ei.FirmwareData.FirmwareConfig;
            if (config.IsMersenneFWconfig() || config.IsMarconiFWconfig())
            {
                return true;
            }
            return false;
        }

        public static bool IsEvanstonFirmwareVersionOrHigher(IAudiologyInstrument ai)
        {
            return IsEvanstonFirmwareVersionOrHigher(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }

        /// <summary>
        /// For Argentum firmware the result is Denver-or-higher minus exact Denver, so PlatformID 6
        /// with FirmwareID 4 returns false. Any firmware at or above Tatra returns true without
        /// looking at the config IDs. Anything else, Legacy included, returns false.
        /// </summary>
        public static bool IsEvanstonFirmwareVersionOrHigher(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            if (aic.Firmware == Firmware.Argentum)
            {
                if( !IsDenverFirmwareVersion(aic, ei) && IsDenverFirmwareVersionOrHigher(aic, ei))
                    return true;
                else
                    return false;
            }
            else if (aic.Firmware.IsGreaterThanOrEqualTo(Firmware.Tatra))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so CPEDSupported is asked, with the platform ID and the
        /// instrument's firmware version, only after the Evanston-or-higher test has passed.
        /// </summary>
        public static bool IsEvanstonFirmwareVersionOrHigherAndSupportsCPED(IAudiologyInstrument ai)
        {
            if( IsEvanstonFirmwareVersionOrHigher(ai) 
               && AudienceLocaleSupportedFeature.CPEDSupported( ((HIAInstrument)ai).EngineeringInstrument.FirmwareData.FirmwareConfig.PlatformID, ai.GetFirmwareVersion()) )
            {
                return true;
            }
            return false;
        }

        public static bool IsFlorenceFirmwareVersion(IAudiologyInstrument ai)
        {
            return IsFlorenceFirmwareVersion(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }

        /// <summary>
        /// True when either the Mersenne or the Marconi Florence predicate holds on the firmware
        /// config.
        /// </summary>
        public static bool IsFlorenceFirmwareVersion(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            Zenrovio.Dormerex.Engineering.Firmware.FirmwareConfig config = ei.FirmwareData.FirmwareConfig;
            if (config.IsMersenneFlorenceFWconfig() || config.IsMarconiFlorenceFWconfig())
            {
                return true;
            }
            return false;
        
        }

        /// <summary>
        /// Evanston-or-higher minus exact Evanston. For firmware at or above Tatra this is true
        /// unless IsMersenneFWconfig or IsMarconiFWconfig holds.
        /// </summary>
        public static bool IsFlorenceFirmwareVersionOrHigher(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            if (!IsEvanstonFirmwareVersion(aic, ei) && IsEvanstonFirmwareVersionOrHigher(aic, ei))
            {
                return true;
            }
            return false;
        }

        public static bool IsFlorenceFirmwareVersionOrHigher(IAudiologyInstrument ai)
        {
            return IsFlorenceFirmwareVersionOrHigher(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }


        public static bool IsGenevaFirmwareVersion(IAudiologyInstrument ai)
        {
            return IsGenevaFirmwareVersion(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);
        }

        public static bool IsGenevaFirmwareVersion(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            Zenrovio.Dormerex.Engineering.Firmware.FirmwareConfig config = ei.FirmwareData.FirmwareConfig;
            if (config.IsMersenneGenevaFWconfig() || config.IsMarconiGenevaFWconfig())
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The same step again: Florence-or-higher minus the two Florence configs, so the result
        /// inherits every earlier link of the chain.
        /// </summary>
        public static bool IsGenevaFirmwareVersionOrHigher(AudiologyInstrumentConfig aic, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            if (!IsFlorenceFirmwareVersion(aic, ei) && IsFlorenceFirmwareVersionOrHigher(aic, ei))
            {
                return true;
            }
            return false;

        }

        public static bool IsGenevaFirmwareVersionOrHigher(IAudiologyInstrument ai)
        {
            return IsGenevaFirmwareVersionOrHigher(ai.Definition.AudiologyInstrumentConfig, ((HIAInstrument)ai).EngineeringInstrument);

        }

        public static bool IsTeslaFirmwareVersion(IAudiologyInstrument ai)
        {
            return IsTeslaFirmwareVersion(ai, ((HIAInstrument)ai).EngineeringInstrument);
        }

        /// <summary>
        /// Tesla, Turing and Faraday each come down to a single predicate on the firmware config
        /// and take no part in the or-higher chain.
        /// </summary>
        public static bool IsTeslaFirmwareVersion(IAudiologyInstrument ai, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            return ei.FirmwareData.FirmwareConfig.IsTeslaFWconfig();
        }
        
        public static bool IsTuringFirmwareVersion(IAudiologyInstrument ai)
        {
            return IsTuringFirmwareVersion(ai, ((HIAInstrument)ai).EngineeringInstrument);
        }
        
        public static bool IsTuringFirmwareVersion(IAudiologyInstrument ai, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            return ei.FirmwareData.FirmwareConfig.IsTuringFWconfig();
        }

        public static bool IsFaradayFirmwareVersion(IAudiologyInstrument ai)
        {
            return IsFaradayFirmwareVersion(ai, ((HIAInstrument)ai).EngineeringInstrument);
        }
        
        public static bool IsFaradayFirmwareVersion(IAudiologyInstrument ai, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            return ei.FirmwareData.FirmwareConfig.IsFaradayFWconfig();
        }

        /// <summary>
        /// True only for non-Legacy firmware whose product family is none of the listed ones. Topaz
        /// Three is the exception and still qualifies when the style is CIC. For example, a Topaz
        /// Three family with any other style gives false, and with CIC gives true.
        /// </summary>
        private static bool ShouldLoadPublicBrandingWithCreationParameters(AudiologyInstrumentConfig config)
        {
            bool ret = false;
            if (config.ProductFamily.ToFirmware() != Definition.Firmware.Legacy) //Legacy
            {
                if (!config.ProductFamily.IsTopazOneProductFamily() &&
                    !config.ProductFamily.IsTopazTwoProductFamily() &&
                    (!config.ProductFamily.IsTopazThreeProductFamily() || config.Style == Definition.Style.CIC ) &&
                    !config.ProductFamily.IsOpalOneProductFamily() &&
                    !config.ProductFamily.IsHumpbackProductFamily() &&
                    !config.ProductFamily.IsHydraProductFamily() &&
                    !config.ProductFamily.IsOtotronixProductFamily())
                {
                    ret = true;
                }
            }
            return ret;
        }


        /// <summary>
        /// Needs both the DualOmni circuit feature and a StyleID of 34 or 36. The StyleID is read
        /// through the IAudiologyInstrument view of the definition.
        /// </summary>
        public static bool IsDualOmniConfiguration(HIAInstrument hiaInst)
        {
            return ( hiaInst.Definition.SupportsCircuitFeature(CircuitFeatures.DualOmni) && 
                (((IAudiologyInstrument)hiaInst).Definition.AudiologyInstrumentConfig.StyleID == 34 ||
                 ((IAudiologyInstrument)hiaInst).Definition.AudiologyInstrumentConfig.StyleID == 36));
        }
        
        #endregion

        #region Caching/Saving/Building
        
        private int _ultraLowFeqLastBandIndex = 1;

        /// <summary>
        /// Plain get and set over _useParameterCaching, with no validation or notification.
        /// </summary>
        public bool UseParameterCaching
        {
            get { return _useParameterCaching; }
            set { _useParameterCaching = value; }
        }
        #endregion

    }
}
