/*
 * Works out, from an instrument's audiology definition, which frequency-to-channel table the
 * verify comfort screen uses and which calibration flags the instrument needs. Both public methods
 * branch on firmware first (Roxo, then Tatra, then an ordered comparison) and throw
 * InvalidOperationException when no branch matches. CalibrationsFor builds a flag set and passes
 * Roxo devices through ApplyRoxoCalibrationRules, which asks ProductFamilySupportsREMCapability
 * whether real ear measurement calibration applies; the product family then adjusts the set. No
 * state is kept between calls, and each call builds a new list or flag value.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Product features for instruments.
    /// </summary>
    public static partial class ProductFeatures
    {
        /// <summary>
        /// The frequency to channel relationships the verify comfort screen is based on.
        /// </summary>
        /// <param name="definition">The instrument's audiology definition.</param>
        /// <returns>A List of the frequency to channel relationships the verify comfort screen is based on.</returns>
        /// <exception cref="System.InvalidOperationException">Unknown channel count when determining channel relationships.</exception>
        public static List<FrequencyChannelRelationship> VerifyComfortFrequencyChannelRelationshipsFor(AudiologyInstrumentDefinition definition)
        {
            // Roxo is checked first and returns on every path, so later firmware comparisons
            // never see Roxo devices. Each entry maps a test frequency in Hz to the zero-based
            // channel indices that serve it.
            if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Roxo)
            {
                // OTE Roxo devices have no 250 and 500 Hz entries, so channels 0 and 1 are never
                // listed for them.
                if (definition.AudiologyInstrumentConfig.ShellCode == ShellCode.OTE)
                {
					// Five entries cover channel indices 2 to 7, and ChannelCount is not read on
					// any Roxo path.
					return new List<FrequencyChannelRelationship>
                    {
                        new FrequencyChannelRelationship(1000, new[] { 2 }),
                        new FrequencyChannelRelationship(2000, new[] { 3 }),
                        new FrequencyChannelRelationship(3000, new[] { 4 }),
                        new FrequencyChannelRelationship(4000, new[] { 5 }),
                        new FrequencyChannelRelationship(6000, new[] { 6, 7 }),
                    };
                }

                // For non-OTE Roxo devices, 6000 Hz is served by two channels (6 and 7), so the
                // highest index listed is 7.
                return new List<FrequencyChannelRelationship>
                {
                    new FrequencyChannelRelationship(250, new[] { 0 }),
                    new FrequencyChannelRelationship(500, new[] { 1 }),
                    new FrequencyChannelRelationship(1000, new[] { 2 }),
                    new FrequencyChannelRelationship(2000, new[] { 3 }),
                    new FrequencyChannelRelationship(3000, new[] { 4 }),
                    new FrequencyChannelRelationship(4000, new[] { 5 }),
                    new FrequencyChannelRelationship(6000, new[] { 6, 7 }),
                };
            }

            // Every path in this branch returns or throws, so the Tesla comparison below never
            // sees a Tatra device.
            if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Tatra)
            {
                // Each non-empty Tatra table lists every index from 0 to ChannelCount - 1 exactly
                // once, with the higher frequencies grouping several channels.
                switch (definition.ChannelCount)
                {
                    case 12:
                        // With 12 channels, 2000 and 3000 Hz take two channels each and 4000 Hz
                        // takes three, leaving index 11 for 6000 Hz.
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2 }),
                            new FrequencyChannelRelationship(1500, new[] { 3 }),
                            new FrequencyChannelRelationship(2000, new[] { 4, 5 }),
                            new FrequencyChannelRelationship(3000, new[] { 6, 7 }),
                            new FrequencyChannelRelationship(4000, new[] { 8, 9, 10 }),
                            new FrequencyChannelRelationship(6000, new[] { 11 }),
                        };
                    // With 8 channels, each frequency from 200 to 6000 Hz gets a single channel,
                    // indices 0 to 7.
                    case 8:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2 }),
                            new FrequencyChannelRelationship(1500, new[] { 3 }),
                            new FrequencyChannelRelationship(2000, new[] { 4 }),
                            new FrequencyChannelRelationship(3000, new[] { 5 }),
                            new FrequencyChannelRelationship(4000, new[] { 6 }),
                            new FrequencyChannelRelationship(6000, new[] { 7 }),
                        };
                    // The 6-channel table drops 1500 and 6000 Hz, which leaves six one-channel
                    // entries.
                    case 6:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2 }),
                            new FrequencyChannelRelationship(2000, new[] { 3 }),
                            new FrequencyChannelRelationship(3000, new[] { 4 }),
                            new FrequencyChannelRelationship(4000, new[] { 5 }),
                        };
                    // A four-channel Tatra device gets an empty list rather than an exception, so
                    // callers receive no relationships.
                    case 4:
                        return new List<FrequencyChannelRelationship>();
                    // For example, with 16 channels 4000 Hz takes indices 8 to 11 and 6000 Hz
                    // takes 12 to 15.
                    case 16:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2 }),
                            new FrequencyChannelRelationship(1500, new[] { 3 }),
                            new FrequencyChannelRelationship(2000, new[] { 4, 5 }),
                            new FrequencyChannelRelationship(3000, new[] { 6, 7 }),
                            new FrequencyChannelRelationship(4000, new[] { 8, 9, 10, 11 }),
                            new FrequencyChannelRelationship(6000, new[] { 12, 13, 14, 15 }),
                        };
                    // Any other channel count, such as 10, throws here and never reaches the Tesla
                    // tables.
                    default:
                        throw new System.InvalidOperationException("Unknown channel count when determining channel relationships.");
                }
            }

            // This is an ordered comparison rather than an equality test, so firmware that
            // compares at or above Tesla shares these tables.
            if (definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.Tesla))
            {
                // Apart from the 12-channel table, these tables add an 8000 Hz entry, and each one
                // again covers indices 0 to ChannelCount - 1 once.
                switch (definition.ChannelCount)
                {
                    // The 24-channel table ends with five channels, 19 to 23, for 8000 Hz.
                    case 24:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2, 3 }),
                            new FrequencyChannelRelationship(1500, new[] { 4, 5 }),
                            new FrequencyChannelRelationship(2000, new[] { 6, 7 }),
                            new FrequencyChannelRelationship(3000, new[] { 8, 9, 10 }),
                            new FrequencyChannelRelationship(4000, new[] { 11, 12, 13, 14 }),
                            new FrequencyChannelRelationship(6000, new[] { 15, 16, 17, 18 }),
                            new FrequencyChannelRelationship(8000, new[] { 19, 20, 21, 22, 23 }),
                        };
                    // For example, with 20 channels 6000 Hz takes 15 to 17 and 8000 Hz takes 18
                    // and 19.
                    case 20:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2, 3 }),
                            new FrequencyChannelRelationship(1500, new[] { 4, 5 }),
                            new FrequencyChannelRelationship(2000, new[] { 6, 7 }),
                            new FrequencyChannelRelationship(3000, new[] { 8, 9, 10 }),
                            new FrequencyChannelRelationship(4000, new[] { 11, 12, 13, 14 }),
                            new FrequencyChannelRelationship(6000, new[] { 15, 16, 17 }),
                            new FrequencyChannelRelationship(8000, new[] { 18, 19 }),
                        };
                    // At 16 channels, each frequency from 1000 Hz upward takes exactly two
                    // channels.
                    case 16:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2, 3 }),
                            new FrequencyChannelRelationship(1500, new[] { 4, 5 }),
                            new FrequencyChannelRelationship(2000, new[] { 6, 7 }),
                            new FrequencyChannelRelationship(3000, new[] { 8, 9 }),
                            new FrequencyChannelRelationship(4000, new[] { 10, 11 }),
                            new FrequencyChannelRelationship(6000, new[] { 12, 13 }),
                            new FrequencyChannelRelationship(8000, new[] { 14, 15 }),
                        };
                    // The 12-channel table has no 8000 Hz entry, and 3000 and 4000 Hz get one
                    // channel each.
                    case 12:
                        return new List<FrequencyChannelRelationship>
                        {
                            new FrequencyChannelRelationship(200, new[] { 0 }),
                            new FrequencyChannelRelationship(500, new[] { 1 }),
                            new FrequencyChannelRelationship(1000, new[] { 2, 3 }),
                            new FrequencyChannelRelationship(1500, new[] { 4, 5 }),
                            new FrequencyChannelRelationship(2000, new[] { 6, 7 }),
                            new FrequencyChannelRelationship(3000, new[] { 8 }),
                            new FrequencyChannelRelationship(4000, new[] { 9 }),
                            new FrequencyChannelRelationship(6000, new[] { 10, 11 }),
                        };
                    // Ten channels give an empty list, as four channels do on Tatra.
                    case 10:
                        return new List<FrequencyChannelRelationship>();
                    // Channel counts other than 24, 20, 16, 12 and 10 throw.
                    default:
                        throw new System.InvalidOperationException("Unknown channel count when determining channel relationships.");
                }
            }

            // This is reached only for firmware older than Tesla that is neither Roxo nor Tatra.
            throw new System.InvalidOperationException("Unknown firmware type when determining channel relationships.");
        }

        /// <summary>
        /// The calibrations needed for the given instrument.
        /// </summary>
        /// <param name="definition">The instrument's audiology definition.</param>
        /// <returns>The calibrations required for that instrument.</returns>
        public static CalibrationType CalibrationsFor(AudiologyInstrumentDefinition definition)
        {
            // This is the starting set. The Roxo path adjusts it, while the Tatra-or-newer path
            // replaces it entirely.
            CalibrationType result = CalibrationType.InputStage |
                                     CalibrationType.OutputStage |
                                     CalibrationType.ArtifactCancelationCalibration |
                                     CalibrationType.ManualCalibration;

            // This helper adds OutputStage when it is absent. The flag check keeps the XOR from
            // clearing OutputStage when it is already set.
            void EnableOutputStage()
            {
                if (!result.HasFlag(CalibrationType.OutputStage))
                {
                    result ^= CalibrationType.OutputStage;
                }
            }

            // The two feature checks below only affect Roxo devices, because the Tatra branch
            // overwrites the result.
            if (definition.SupportsAudiologyFeature(AudiologyFeature.DualOmniDirectionality))
            {
                // ApplyRoxoCalibrationRules may OR this flag in again, which has no further
                // effect.
                result |= CalibrationType.DualOmniMismatch;
            }

            if (definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
            {
                // ApplyRoxoCalibrationRules only ever adds this flag, so a Roxo device with the
                // RealEarMeasurement feature keeps it even when ProductFamilySupportsREMCapability
                // returns false.
                result |= CalibrationType.RealEarMeasurmentCalibrated;
            }

            if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Roxo)
            {
                // The state passed in still holds OutputStage from the starting set, so the XOR
                // inside the rules clears it, and the family cases below decide whether to put it
                // back.
                result = ApplyRoxoCalibrationRules(result, definition);

                // The product family decides whether OutputStage comes back and whether any
                // calibration survives at all.
                switch (definition.AudiologyInstrumentConfig.ProductFamily)
                {
                    case ProductFamily.AvanteInstrument:
                    case ProductFamily.AvantePDIInstrument:
                        // A non-OTE Avante device returns with OutputStage cleared, while OTE
                        // Avante goes on to restore it.
                        if (definition.AudiologyInstrumentConfig.ShellCode != ShellCode.OTE)
                        {
                            return result;
                        }
                        EnableOutputStage();
                        return result;
                    case ProductFamily.Destiny200Instrument:
                    case ProductFamily.Destiny200PDIInstrument:
                    case ProductFamily.RenoRIC400PDIInstrument:
                    case ProductFamily.RenoRIC200PDIInstrument:
                        // These families always get OutputStage back; a Destiny200 device, for
                        // example, ends with the four starting flags plus whatever the feature and
                        // rule checks added.
                        EnableOutputStage();
                        return result;
                    // Economy Roxo devices need no calibration at all, whatever features were
                    // added above.
                    case ProductFamily.D8EconomyInstrument:
                    case ProductFamily.D4EconomyInstrument:
                        return CalibrationType.None;
                    // Any other Roxo family, RenoRIC800PDIInstrument included, keeps OutputStage
                    // cleared.
                    default:
                        return result;
                }
            }

            // This also covers Tesla and later firmware, because Roxo has already returned.
            if (definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.Tatra))
            {
                // The rebuilt set drops OutputStage, ArtifactCancelationCalibration,
                // DualOmniMismatch and RealEarMeasurmentCalibrated, so the EnableOutputStage call
                // below always adds OutputStage when it is reached.
                result = CalibrationType.InputStage | CalibrationType.ManualCalibration;

                // FixedDirectional is not checked here as it is in the Roxo rules, so any
                // Directional circuit gets compensation.
                if (definition.SupportsCircuitFeature(CircuitFeatures.Directional))
                {
                    result |= CalibrationType.DirectionalCompensation;
                }

                // Only entry-level and economy tiers run the OutputStage step, which adds
                // OutputStage to the rebuilt set.
                if (definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.EntryLevel ||
                    definition.AudiologyInstrumentConfig.ProductFamily.Tier() == ProductTier.Economy)
                {
                    EnableOutputStage();
                }
                return result;
            }

            // This is reached for any non-Roxo firmware that does not compare at or above Tatra.
            throw new System.InvalidOperationException("Unknown firmware type when determining calibration capabilities.");
        }

        /// <summary>
        /// Layers the Roxo directional, OutputStage and REM rules onto the incoming flags and
        /// returns the new value, leaving the family-specific changes to the caller.
        /// </summary>
        private static CalibrationType ApplyRoxoCalibrationRules(CalibrationType state, AudiologyInstrumentDefinition definition)
        {
            var result = state;

            // Because && binds tighter than ||, this reads as (Roxo and RIC and Directional) or
            // Davinci675, so the Davinci675 style qualifies whatever its firmware, shell code or
            // circuit features.
            if (definition.AudiologyInstrumentConfig.Firmware == Firmware.Roxo &&
                (definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC &&
                 definition.SupportsCircuitFeature(CircuitFeatures.Directional)) ||
                 definition.AudiologyInstrumentConfig.Style == Style.Davinci675)
            {
                // A device that passes the first test never gets DirectionalCompensation from this
                // method.
                result |= CalibrationType.DualOmniMismatch;
            }
            else if (!definition.SupportsCircuitFeature(CircuitFeatures.FixedDirectional) &&
                     definition.SupportsCircuitFeature(CircuitFeatures.Directional))
            {
                result |= CalibrationType.DirectionalCompensation;
            }

            // XOR toggles the flag rather than clearing it: with the starting set from
            // CalibrationsFor, OutputStage is present and gets removed, while a state without it
            // would have it added.
            result ^= CalibrationType.OutputStage;

            // This adds REM calibration based on product family and style, independently of the
            // AudiologyFeature check in CalibrationsFor.
            if (ProductFamilySupportsREMCapability(definition.AudiologyInstrumentConfig))
            {
                result |= CalibrationType.RealEarMeasurmentCalibrated;
            }

            return result;
        }

        /// <summary>
        /// Determines if the product family supports REM
        /// </summary>
        /// <param name="config">Instrument configuration that has product family</param>
        /// <returns>true if the RIC is a PDI, RENO400, RENO800 or Custom</returns>
        public static bool ProductFamilySupportsREMCapability(AudiologyInstrumentConfig config)
        {
            // The result stays false for any product family the switch does not name, such as
            // RenoRIC200PDIInstrument.
            var retVal = false;
            var isCustomProduct = config.ProductType == ProductType.Custom;
            // This is computed up front but read only by the PDI families below; a custom product
            // passes without any style check.
            var styleChecks = isCustomProduct || config.Style == Style.Davinci13 || config.Style == Style.BTE13 || config.Style == Style.BTE312;

            switch (config.ProductFamily)
            {
                // These two Reno RIC PDI families support REM whatever their product type or
                // style.
                case ProductFamily.RenoRIC800PDIInstrument:
                case ProductFamily.RenoRIC400PDIInstrument:
                    retVal = true;
                    break;
                // Non-PDI Catena, Avante and Alias need a custom product, so a standard
                // AvanteInstrument in BTE13 returns false.
                case ProductFamily.CatenaInstrument:
                case ProductFamily.AvanteInstrument:
                case ProductFamily.AliasInstrument:
                    retVal = isCustomProduct;
                    break;
                // PDI Catena, Avante and Alias pass when the product is custom or uses Davinci13,
                // BTE13 or BTE312, so a standard AliasPDIInstrument in BTE675 returns false.
                case ProductFamily.CatenaPDIInstrument:
                case ProductFamily.AvantePDIInstrument:
                case ProductFamily.AliasPDIInstrument:
                    retVal = styleChecks;
                    break;
            }

            return retVal;
        }
    }
}
