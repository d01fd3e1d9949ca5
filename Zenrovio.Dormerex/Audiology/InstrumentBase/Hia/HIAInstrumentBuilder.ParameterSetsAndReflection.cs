/*
 * Fetches stored parameter sets from the audiology parameters database and writes them into an
 * instrument, then brings the instrument's adjustment positions back in line with the parameter
 * values it now holds. Each loader or getter creates its own IAudiologyParametersData through
 * AudiologyDataFactory. It builds a firmware configuration string from the engineering instrument
 * and queries with the product family, style, matrix output/gain/slope, design group and circuit
 * feature package taken from the config. The loaders then deserialize every returned string into
 * the engineering instrument in the order received. The full-on-gain loaders save MicAccTestGain,
 * and MicAccTestGain2 on newer firmware definitions, before loading and write them back
 * afterwards. The reflect methods sync instrument adjustments before memory adjustments inside a
 * StreamBoost-update suppression transaction, and only then refresh volume-control and indicator
 * state, which depend on both.
 */
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Builder that handles hearing instruments based upon the Hearing Instrument architecture
    /// </summary>
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        #region Best Fit and Ship Setting
        /// <summary>
        /// Loads the best fit parameters for all memories onto the instrument.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <param name="config">The config.</param>
        public static void LoadBestFitParametersAllMemories(IAudiologyInstrument ai, AudiologyInstrumentConfig config)
        {

            // The cast requires ai to be an HIAInstrument; any other IAudiologyInstrument throws
            // InvalidCastException here, before the database is queried.
            EngineeringInstrument engineeringInstrument = ((HIAInstrument)ai).EngineeringInstrument;

            // A new factory and data object are created on every call, so nothing from a previous
            // lookup is reused; the as-cast yields null if the created object is not an
            // IAudiologyParametersData.
            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;

            // Computed once, outside the loop, because it depends only on the engineering
            // instrument and not on the memory; it is the last lookup key.
            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(engineeringInstrument);

            // MemoryIndex is the only key that changes between iterations, so every memory gets
            // its own best-fit set for the same product configuration; with three memories the
            // database is queried three times.
            foreach (IMemory mem in ai.GetAllMemories())
            {
                string[] strings = speechDB.GetBestFitParameterSet(
                    mem.MemoryIndex,
                    config.ProductFamilyID,
                    config.StyleID,
                    config.Matrix.Output,
                    config.Matrix.Gain,
                    config.Matrix.Slope,
                    config.DesignGroupID,
                    config.CircuitFeaturePackageID,
                    fwConfigString);

                // A null result means no set for this memory; that memory is left untouched and
                // the loop moves on to the next one.
                if (strings != null)
                {
                    foreach (string s in strings)
                    {
                        // Strings are applied one at a time in the order the database returned
                        // them, each with the same false flag.
                        engineeringInstrument.DeserializeParameters(s, false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the best fit parameters for all memories on the instrument.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <param name="config">The config.</param>
        public static Dictionary<int, string[]> GetBestFitParametersAllMemories(IAudiologyInstrument ai, AudiologyInstrumentConfig config)
        {

            // Same cast requirement as the loader above: a non-HIA instrument throws before any
            // lookup.
            EngineeringInstrument engineeringInstrument = ((HIAInstrument)ai).EngineeringInstrument;

            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;

            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(engineeringInstrument);
            // Keyed by MemoryIndex; unlike the loader, a null result is stored as a null entry
            // rather than skipped, so callers must check each value. Indexer assignment means a
            // repeated MemoryIndex overwrites instead of throwing.
            Dictionary<int, string[]> list = new Dictionary<int, string[]>();
            foreach (IMemory mem in ai.GetAllMemories())
            {
                list[mem.MemoryIndex] = speechDB.GetBestFitParameterSet(
                    mem.MemoryIndex,
                    config.ProductFamilyID,
                    config.StyleID,
                    config.Matrix.Output,
                    config.Matrix.Gain,
                    config.Matrix.Slope,
                    config.DesignGroupID,
                    config.CircuitFeaturePackageID,
                    fwConfigString);

            }
            // Nothing has been written to the instrument; the caller decides whether and when to
            // deserialize these sets.
            return list;
        }
        /// <summary>
        /// Loads the full on gain parameters i.e.:
        /// * Both knobs being full clockwise
        /// * Switch turned to full
        /// * any integration checkbox / button
        /// </summary>
        /// <param name="engineeringInstrument">The EngineeringInstrument.</param>
        /// <param name="config">The configuration.</param>
        public static void LoadFullOnGainParameters(EngineeringInstrument engineeringInstrument, AudiologyInstrumentConfig config)
        {
            // Overload working directly on an EngineeringInstrument; the HIAInstrument overload
            // below follows the same steps.
            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;


            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(engineeringInstrument);


            // The lookup takes no memory index, so a single list of strings is applied to the
            // whole instrument.
            List<string> strings = speechDB.GetFullOnGainParameters
            (config.ProductFamilyID,
             config.StyleID,
             config.Matrix.Output,
             config.Matrix.Gain,
             config.Matrix.Slope,
             config.DesignGroupID,
             config.CircuitFeaturePackageID,
             fwConfigString);


            // CompareFWDefVersion returning zero or more is read as a firmware definition at or
            // after FWDEF_1201_0600; only then is MicAccTestGain2 read and restored.
            bool compareFWDefVersions = false;
            if (engineeringInstrument.FirmwareData.FirmwareConfig.CompareFWDefVersion(FWDefVersion.FWDEF_1201_0600) >= 0)
            {
                compareFWDefVersions = true;
            }

            //MicAccTestGain and MicAccTestGain2 contains the HA gain with no SoundGate/equalization which we dont want to overwrite with below parameters.
            double micAccTestGainVal = engineeringInstrument.GetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain, 0);
            // Stays 0 on older firmware definitions; it is never written back there, because the
            // restore below checks the same flag.
            double micAccTestGain2Val = 0;
            // The values must be read before the deserialization loop; reading them afterwards
            // would capture the loaded values instead of the ones to keep.
            if (compareFWDefVersions)
            {
                micAccTestGain2Val = engineeringInstrument.GetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain2, 0);
            }


            // With a null list nothing is deserialized, but the saved gains are still written back
            // below, which then just restores what was there.
            if (strings != null)
            {
                foreach (string s in strings)
                {
                    engineeringInstrument.DeserializeParameters(s, false);
                }
            }

            //retain values which should not overwrite
            engineeringInstrument.SetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain, 0, micAccTestGainVal);
            // Restored after the loop so the saved values win over anything the full-on-gain
            // strings set for these two parameters.
            if (compareFWDefVersions)
            {
                engineeringInstrument.SetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain2, 0, micAccTestGain2Val);
            }
        }

        /// <summary>
        /// Same sequence as the EngineeringInstrument overload, except the two gains are read and
        /// written through the HIAInstrument's own GetParamValue and SetParamValue, while
        /// deserialization still targets its EngineeringInstrument.
        /// </summary>
        public static void LoadFullOnGainParameters(HIAInstrument hiaInstrument, AudiologyInstrumentConfig config)
        {

            // A fresh data object per call, as in every loader in this region.
            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;


            // The firmware configuration string comes from the wrapped engineering instrument,
            // matching the other overload's lookup keys.
            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(hiaInstrument.EngineeringInstrument);


            List<string> strings = speechDB.GetFullOnGainParameters
            (config.ProductFamilyID,
             config.StyleID,
             config.Matrix.Output,
             config.Matrix.Gain,
             config.Matrix.Slope,
             config.DesignGroupID,
             config.CircuitFeaturePackageID,
             fwConfigString);


            //MicAccTestGain and MicAccTestGain2 contains the HA gain with no SoundGate/equalization which we dont want to overwrite with below parameters.
            bool compareFWDefVersions = false;
            // The firmware version check runs on the wrapped engineering instrument's firmware
            // configuration.
            if (hiaInstrument.EngineeringInstrument.FirmwareData.FirmwareConfig.CompareFWDefVersion(FWDefVersion.FWDEF_1201_0600) >= 0)
            {
                compareFWDefVersions = true;
            }
            // Captured before the deserialization loop below so the pre-load value survives it.
            double micAccTestGainVal = hiaInstrument.GetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain, 0);
            // Keeps 0 and is never restored when the firmware definition is older than
            // FWDEF_1201_0600.
            double micAccTestGain2Val = 0;
            if (compareFWDefVersions)
            {
                micAccTestGain2Val = hiaInstrument.GetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain2, 0);
            }


            // A null list skips loading; the restore below still runs.
            if (strings != null)
            {
                foreach (string s in strings)
                {
                    hiaInstrument.EngineeringInstrument.DeserializeParameters(s, false);
                }
            }
            //retain values which should not overwrite
            hiaInstrument.SetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain, 0, micAccTestGainVal);
            // The second gain is written back only under the same version flag that decided
            // whether it was read.
            if (compareFWDefVersions)
            {
                hiaInstrument.SetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain2, 0, micAccTestGain2Val);
            }
        }

        /// <summary>
        /// Removes the parameters passed in RemovalList[key] and reads and loads the remaining Full On Gain parameters on to the instrument
        /// </summary>
        /// <param name="hiaInstrument"></param>
        /// <param name="config"></param>
        /// <param name="RemovalList">This is a dict where a key is a param identifier & the value is the method of removal</param>
        public static void LoadFullOnGainParametersIncludingRemovalList(HIAInstrument hiaInstrument, AudiologyInstrumentConfig config, IDictionary<string, string> RemovalList)
        {

            // Follows the HIAInstrument full-on-gain overload step for step, with one filtering
            // step added between fetching and loading.
            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;


            // Same firmware configuration key as the other full-on-gain loaders, so the fetched
            // list matches theirs before filtering.
            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(hiaInstrument.EngineeringInstrument);


            List<string> strings = speechDB.GetFullOnGainParameters
            (config.ProductFamilyID,
             config.StyleID,
             config.Matrix.Output,
             config.Matrix.Gain,
             config.Matrix.Slope,
             config.DesignGroupID,
             config.CircuitFeaturePackageID,
             fwConfigString);

            // Filtering happens before the gains are saved and before anything is deserialized;
            // the filtered result replaces the fetched list and is still guarded by the null check
            // below.
            strings = hiaInstrument.EngineeringInstrument.RemoveNodesFromParameterString(strings, RemovalList);


            //MicAccTestGain and MicAccTestGain2 contains the HA gain with no SoundGate/equalization which we dont want to overwrite with below parameters.
            bool compareFWDefVersions = false;
            // Same FWDEF_1201_0600 threshold as the other full-on-gain loaders.
            if (hiaInstrument.EngineeringInstrument.FirmwareData.FirmwareConfig.CompareFWDefVersion(FWDefVersion.FWDEF_1201_0600) >= 0)
            {
                compareFWDefVersions = true;
            }
            // Saved after filtering but still before deserialization, which is the ordering that
            // matters for preserving it.
            double micAccTestGainVal = hiaInstrument.GetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain, 0);
            double micAccTestGain2Val = 0;
            if (compareFWDefVersions)
            {
                micAccTestGain2Val = hiaInstrument.GetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain2, 0);
            }


            // Only the strings left after removal reach the instrument.
            if (strings != null)
            {
                foreach (string s in strings)
                {
                    hiaInstrument.EngineeringInstrument.DeserializeParameters(s, false);
                }
            }
            //retain values which should not overwrite
            hiaInstrument.SetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain, 0, micAccTestGainVal);
            // The restore mirrors the read: skipped together on older firmware definitions.
            if (compareFWDefVersions)
            {
                hiaInstrument.SetParamValue(MemoryTypeID.RegISTMemory, ParamIdentifier.MicAccTestGain2, 0, micAccTestGain2Val);
            }
        }

        /// <summary>
        /// Loads the ship setting parameters onto the instrument.
        /// </summary>
        /// <param name="engineeringInstrument">The EngineeringInstrument.</param>
        /// <param name="config">The configuration.</param>
        public static void LoadShipSettingParameters(EngineeringInstrument engineeringInstrument, AudiologyInstrumentConfig config)
        {
            // Ship settings are looked up with the same keys as full-on gain but without a memory
            // index, and nothing is saved and restored around the load.
            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;

            // The firmware configuration string is taken from the instrument being loaded, so the
            // lookup matches its firmware.
            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(engineeringInstrument);

            List<string> strings = speechDB.GetShipSettingParameters
            (config.ProductFamilyID,
             config.StyleID,
             config.Matrix.Output,
             config.Matrix.Gain,
             config.Matrix.Slope,
             config.DesignGroupID,
             config.CircuitFeaturePackageID,
             fwConfigString);

            // A null list leaves the instrument unchanged.
            if (strings != null)
            {
                foreach (string s in strings)
                {
                    // Strings are applied in the returned order with the same false flag used by
                    // the other loaders.
                    engineeringInstrument.DeserializeParameters(s, false);
                }
            }
        }

        /// <summary>
        /// Gets the ship setting parameters.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <param name="config">The configuration.</param>
        public static List<string> GetShipSettingParameters(IAudiologyInstrument ai, AudiologyInstrumentConfig config)
        {
            // Read-only counterpart of LoadShipSettingParameters; the cast throws for anything
            // other than an HIAInstrument.
            EngineeringInstrument engineeringInstrument = ((HIAInstrument)ai).EngineeringInstrument;

            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;

            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(engineeringInstrument);

            // The database result, null included, is returned as it is without being applied.
            return speechDB.GetShipSettingParameters
            (config.ProductFamilyID,
             config.StyleID,
             config.Matrix.Output,
             config.Matrix.Gain,
             config.Matrix.Slope,
             config.DesignGroupID,
             config.CircuitFeaturePackageID,
             fwConfigString);
        }

        /// <summary>
        /// Gets the branding parameters.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <param name="config">The config.</param>
        public static List<string> GetBrandingParameters(IAudiologyInstrument ai, AudiologyInstrumentConfig config)
        {
            // Only the engineering instrument's firmware configuration is used from ai; nothing is
            // written to it.
            EngineeringInstrument engineeringInstrument = ((HIAInstrument)ai).EngineeringInstrument;

            var factory = new AudiologyDataFactory();
            var speechDB = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;

            string fwConfigString = CommonAdjustmentFunctions.GetFWConfigString(engineeringInstrument);

            // Same lookup keys as the ship-setting query; the list is returned unapplied.
            return speechDB.GetBrandingParameters
            (config.ProductFamilyID,
             config.StyleID,
             config.Matrix.Output,
             config.Matrix.Gain,
             config.Matrix.Slope,
             config.DesignGroupID,
             config.CircuitFeaturePackageID,
             fwConfigString);
        }
        #endregion

        #region Update Adjustments
        /// <summary>
        /// Syncs instrument-level adjustments first and all memory adjustments second, passing
        /// isTestMode only to the memory pass, then refreshes the state that depends on both.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        public static void ReflectInstrumentAndMemoryAdjustments(HIAInstrument hiaInstrument, bool trusted, bool isTestMode = false)
        {
            // The using block disposes the transaction even if a sync throws, so the suppression
            // never outlives this call.
            using (hiaInstrument.BeginSuppressUpdatesToStreamBoostMemoryTransaction())
            {
                // Must run before the memory pass, because the final refreshes below read state
                // produced by both passes.
                ReflectInstrumentAdjustments(hiaInstrument, trusted);
                ReflectAllMemoryAdjustments(hiaInstrument, trusted, isTestMode);

                //update those adjustments which depend upon instrument and memory adjustments
                hiaInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                // Called with false and a list holding only IndicatorID.NONE, after
                // ReflectInstrumentAdjustments already ran it with !trusted and a longer list;
                // this second call follows the memory pass.
                CommonAdjustmentFunctions.CalculateAvailableIndicatorAndAlertState(hiaInstrument, false, new List<IndicatorID>() { IndicatorID.NONE });
            }
        }

        /// <summary>
        /// Reflects the adjustments from parameters just loaded into the instrument, which are
        /// trusted (nothing is written back): the instrument's own adjustments too when
        /// checkForInstrumentEventsAlso is set, and the adjustments of every memory, or of the
        /// fitted memories only when allMemories is false.
        /// </summary>
        public static void ReflectInstrumentAndMemoryAdjustments(IAudiologyInstrument instrument, bool checkForInstrumentEventsAlso, bool allMemories)
        {
            // Throws InvalidCastException for instruments that are not HIAInstrument.
            var hiaInstrument = (HIAInstrument)instrument;
            using (hiaInstrument.BeginSuppressUpdatesToStreamBoostMemoryTransaction())
            {
                // When false, instrument-level adjustments keep their positions, but
                // volume-control and indicator state are still refreshed at the end.
                if (checkForInstrumentEventsAlso)
                {
                    ReflectInstrumentAdjustments(hiaInstrument, true);
                }
                if (allMemories)
                {
                    // Every sync in this overload is called with trusted set to true.
                    ReflectAllMemoryAdjustments(hiaInstrument, true);
                }
                else
                {
                    // This branch walks the Memories collection and calls ReflectMemoryAdjustments
                    // for each entry, instead of ReflectAllMemoryAdjustments.
                    foreach (var memory in hiaInstrument.Memories)
                    {
                        ReflectMemoryAdjustments(memory, true);
                    }
                }
                // Runs after both the instrument and the memory passes because it depends on both.
                hiaInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                CommonAdjustmentFunctions.CalculateAvailableIndicatorAndAlertState(hiaInstrument, false, new List<IndicatorID>() { IndicatorID.NONE });
            }
        }

        /// <summary>
        /// Puts every instrument-level adjustment in line with current parameter values, in a fixed
        /// order where later syncs depend on earlier ones.
        /// </summary>
        internal static void ReflectInstrumentAdjustments(HIAInstrument hiaInstrument, bool trusted)
        {
            // Paired with the resume in the finally block, so an exception during syncing cannot
            // leave reserve-gain handling suspended.
            hiaInstrument.SuspendReserveGainForVolumeControlChangeHandling();
            try
            {
                // Switched on before any adjustment is synced; this method does not switch it off
                // again.
                hiaInstrument.EngineeringInstrument.EnableLoggingOfParamsChangedDuringRead();

                //need to calc values for these adjustments as must be done before updating SPLThreshold1-5
                CommonAdjustmentFunctions.UpdateAHLLevelThresholds(hiaInstrument);

                // The indexer returns null for adjustments this instrument lacks, which every
                // check here relies on. Each enable flag is synced before the control it governs.
                if (hiaInstrument.Adjustments[AdjustmentID.PhysicalVolumeControlEnabled.ToString()] != null)
                {
                    ((HIAAdjustmentBase)hiaInstrument.Adjustments[AdjustmentID.PhysicalVolumeControlEnabled.ToString()]).SyncPositionWithParameters(trusted);
                    // Synced right after its enable flag, so the control sees the flag's updated
                    // position.
                    SyncAdjustmentPositionWithParameters("PhysicalVolumeControl", hiaInstrument, trusted);
                }
                if (hiaInstrument.Adjustments[AdjustmentID.DigitalVolumeControlEnabled.ToString()] != null)
                {
                    ((HIAAdjustmentBase)hiaInstrument.Adjustments[AdjustmentID.DigitalVolumeControlEnabled.ToString()]).SyncPositionWithParameters(trusted);
                    // Same flag-then-control ordering as the physical volume control above.
                    SyncAdjustmentPositionWithParameters("DigitalVolumeControl", hiaInstrument, trusted);
                }
                if (hiaInstrument.Adjustments[AdjustmentID.DigitalBalanceControlEnabled.ToString()] != null)
                {
                    ((HIAAdjustmentBase)hiaInstrument.Adjustments[AdjustmentID.DigitalBalanceControlEnabled.ToString()]).SyncPositionWithParameters(trusted);
                    // After the balance enable flag, the digital volume control adjustment is
                    // synced again.
                    SyncAdjustmentPositionWithParameters("DigitalVolumeControl", hiaInstrument, trusted);
                }
                if (hiaInstrument.Adjustments[AdjustmentID.GestureRotate.ToString()] != null)
                {
                    ((HIAAdjustmentBase)hiaInstrument.Adjustments[AdjustmentID.GestureRotate.ToString()]).SyncPositionWithParameters(trusted);
                    // A rotate gesture affects both volume controls, so both are synced after it.
                    SyncAdjustmentPositionWithParameters("DigitalVolumeControl", hiaInstrument, trusted);
                    // The physical control is synced after the digital one, finishing the
                    // gesture-dependent volume controls.
                    SyncAdjustmentPositionWithParameters("PhysicalVolumeControl", hiaInstrument, trusted);
                }

                // Names are synced in list order; any name without a matching adjustment is
                // skipped inside SyncAdjustmentPositionWithParameters, so the list can include
                // adjustments only some products have.
                foreach (string adj in new[]
            {
                "CapSwitchVolumeControl", "RemoteOnlyVolumeControl", "DTMFVolumeControl",
                "DTMFVolumeControlEnabled", "DTMFRemoteProgrammingEnable" ,
                "DigitalVCRange", "VolumeControlDirection",
                "PushButtonMixed",
                 "GestureExtendedPress", "GestureShortPress",
                "VoiceLanguage",
                "BalanceHomeIndicatorTonesEnabled", "BalanceHomeIndicatorTonesFrequency", "BalanceHomeIndicatorTonesLevel",
                "BalanceMaxIndicatorTonesEnabled", "BalanceMaxIndicatorTonesFrequency", "BalanceMaxIndicatorTonesLevel",
                "BalanceMinIndicatorTonesEnabled", "BalanceMinIndicatorTonesFrequency", "BalanceMinIndicatorTonesLevel",
                "BalanceStepIndicatorTonesEnabled", "BalanceStepIndicatorTonesFrequency", "BalanceStepIndicatorTonesLevel",
                "TinnitusHomeIndicatorTonesEnabled", "TinnitusHomeIndicatorTonesFrequency", "TinnitusHomeIndicatorTonesLevel",
                "TinnitusMaxIndicatorTonesEnabled", "TinnitusMaxIndicatorTonesFrequency", "TinnitusMaxIndicatorTonesLevel",
                "TinnitusMinIndicatorTonesEnabled", "TinnitusMinIndicatorTonesFrequency", "TinnitusMinIndicatorTonesLevel",
                "TinnitusStepIndicatorTonesEnabled", "TinnitusStepIndicatorTonesFrequency", "TinnitusStepIndicatorTonesLevel",
                "FastOCL",
                "WidebandOCLPlusEnabled",
                "SelfDiagEnable", "PowerOn",
                "PowerOnBeepTonesEnabled", "PowerOnBeepTonesFrequency", "PowerOnBeepTonesLevel", "PowerOnBeepTonesAlert",
                "ReminderDateInterval",
                "TelephoneBeepTonesEnabled", "TelephoneBeepTonesFrequency", "TelephoneBeepTonesLevel",
                "GenericFailBeepToneEnabled", "GenericFailBeepToneFrequency", "GenericFailBeepToneLevel", "GenericFailBeepToneAlert",

            })
                {
                    // For the two gesture names, adj is synced if either gesture adjustment
                    // exists; if neither exists, nothing is called. For example, with only
                    // GestureExtendedPress present, both names reach the sync, which skips the
                    // missing GestureShortPress.
                    if (adj == AdjustmentID.GestureShortPress.ToString() || adj == AdjustmentID.GestureExtendedPress.ToString()) // these are mutually exclusive but we want to sync the existing one
                    {
                        if (hiaInstrument.Adjustments[AdjustmentID.GestureShortPress.ToString()] != null)
                        {
                            // Both branches sync the current name; absent adjustments are filtered
                            // out by the null check inside the helper.
                            SyncAdjustmentPositionWithParameters(adj, hiaInstrument, trusted);
                        }
                        else if (hiaInstrument.Adjustments[AdjustmentID.GestureExtendedPress.ToString()] != null)
                            SyncAdjustmentPositionWithParameters(adj, hiaInstrument, trusted);
                    }
                    else
                        SyncAdjustmentPositionWithParameters(adj, hiaInstrument, trusted);
                }


                // many memories only - visual adjustments
                if (hiaInstrument.Memories.Count > 1)
                {
                    // Memory change tones are synced only when the instrument has more than one
                    // memory.
                    foreach (string adjustment in new[]{
                    "MemoryChangeBeepTonesEnabled", "MemoryChangeBeepTonesFrequency", "MemoryChangeBeepTonesLevel", "MemoryChangeBeepTonesAlert",

                })
                    {
                        // Each name is synced independently; missing ones are skipped.
                        SyncAdjustmentPositionWithParameters(adjustment, hiaInstrument, trusted);
                    }

                    // memory dependent adjustments
                    foreach (IMemory mem in hiaInstrument.GetAllMemories())
                    {
                        // Shifts the zero-based index to the one-based number used in the
                        // adjustment names: MemoryIndex 0 gives "Memory1IndicatorEnabled" and
                        // MemoryIndex 2 gives "Memory3IndicatorEnabled".
                        int memIndex = mem.MemoryIndex + 1;  // this should be visual
                        // Four indicator adjustments are synced for every memory, each skipped if
                        // the instrument does not define it.
                        SyncAdjustmentPositionWithParameters("Memory" + memIndex + "IndicatorEnabled", hiaInstrument, trusted);
                        SyncAdjustmentPositionWithParameters("Memory" + memIndex + "IndicatorFrequency", hiaInstrument, trusted);
                        SyncAdjustmentPositionWithParameters("Memory" + memIndex + "IndicatorLevel", hiaInstrument, trusted);
                        SyncAdjustmentPositionWithParameters("Memory" + memIndex + "IndicatorCueEnabled", hiaInstrument, trusted);
                    }

                }

                // Tone, button-behaviour and attack/release adjustments, synced in list order
                // whatever the memory count.
                foreach (string adj in new[]
                {
                    "ReminderBeepTonesEnabled", "ReminderBeepToneFrequency", "ReminderBeepTonesLevel", "ReminderBeepToneAlert",
                    "SelfDiagFailBeepTonesEnabled", "SelfDiagFailBeepToneFrequency","SelfDiagFailBeepToneLevel", "SelfDiagFailAndReminderBeepToneFrequency", "SelfDiagFailBeepToneAlert","SelfDiagPassBeepTonesEnabled", "SelfDiagPassBeepToneFrequency","SelfDiagPassBeepToneLevel", "SelfDiagPassBeepToneAlert","LowBatteryBeepTonesEnabled", "LowBatteryBeepTonesFrequency","LowBatteryBeepTonesLevel", "LowBatteryBeepTonesAlert",
                    "ShutdownToneEnabled", "ShutdownToneLevel", "ShutdownToneFrequency",
                    "PowerOffIndicatorEnabled", "PowerOffIndicatorFrequency", "PowerOffIndicatorLevel","StandbyBeepTonesEnabled", "StandbyBeepTonesFrequency", "StandbyBeepTonesLevel","DTMFUnlockBeepToneEnabled","DTMFUnlockBeepToneLevel", "DTMFUnlockBeepToneFrequency",
                    "ANCSBeepToneEnabled", "ANCSBeepToneLevel", "ANCSBeepToneFrequency",
                    "TruLinkStreamBoostMemoryChangeBeepToneEnabled", "TruLinkStreamBoostMemoryChangeBeepToneLevel", "TruLinkStreamBoostMemoryChangeBeepToneFrequency",
                    "CrosStreamStartBeepTonesEnabled", "CrosStreamStartBeepTonesLevel", "CrosStreamStartBeepTonesFrequency",
                    "CrosStreamStopBeepTonesEnabled", "CrosStreamStopBeepTonesLevel", "CrosStreamStopBeepTonesFrequency",

                    "NoiseAdaptationGainReduction",
                    "IncludeLastMemoryInRotation", "IncludeCustomMemoryInRotation",
                    "PushAndHoldSwitchMemoriesEnabled", "MediumPushAndHoldEnabled",
                    "PushAndHoldSwitchPowerOnOffEnabled", "GestureLongPress",

                    "AutomaticBeepTonesLevelChangeEnabled",

                    "WindNoiseAttackRelease", "OwnSpeechAttackRelease", "OtherSpeechAttackRelease", "NoiseOnlyAttackRelease",
                    "MachineNoiseAttackRelease", "CompressionExpansionTransition", "CompressionAttackRelease", "NoiseAttackRelease",
                    "SpeechInNoiseAttackRelease",  "GMRReleaseTimeout", "ExperienceManagerLevel","ComfortToClarity"
                })
                    SyncAdjustmentPositionWithParameters(adj, hiaInstrument, trusted);

                // Memories[0] assumes at least one memory. When the first memory has a
                // Directionality adjustment, the three instrument-level directional switching
                // adjustments are synced.
                if (hiaInstrument.Memories[0].Adjustments["Directionality"] != null)
                {
                    SyncAdjustmentPositionWithParameters("DynDirSwitchingThresholds", hiaInstrument, trusted);
                    SyncAdjustmentPositionWithParameters("DynDirTransitionStep", hiaInstrument, trusted);
                    SyncAdjustmentPositionWithParameters("DirectionalSwitching", hiaInstrument, trusted);
                }

                // Global adjustments
                foreach (string adj in new[]
                {
                    "GestureCapacativeSweep", "CapSwitchSleepModeEnabled", "WhoopManagementEnabled","DTMFRemoteProgrammingStartSessionFirstKey","DTMFRemoteProgrammingStartSessionSecondKey",
                    "E2EDynamicDirectionalityEnabled", "E2EMachineNoiseEnabled", "E2ESelfCheckInitializationEnabled", "E2EVolumeControlEnabled",
                    "E2EWindNoiseManagementEnabled","E2EMusicAdaptationEnabled","GestureShortPressE2E", "GestureExtendedPressE2E", "GestureRotateE2E", "GestureLongPressE2E", "GMRActiveInactive", "GMRActiveE2E",

                    "RemoteControlEnabled", "RemoteControlSpecialFeature", "RemoteControlType", "CellPhoneEntertainmentDeviceEnabled",

                    "SpecialFeatureBeepToneEnabled", "SpecialFeatureBeepToneLevel", "SpecialFeatureBeepToneFrequency",
                    "NoiseControlBeepToneEnabled", "NoiseControlBeepToneLevel", "NoiseControlBeepToneFrequency",
                    "PhoneAlertIndicatorToneEnabled","PhoneAlertIndicatorToneFrequency", "PhoneAlertIndicatorToneLevel",

                                      "RemoteMicEnabled",
                   "MiniMobileEnabled",

                    "AudioStreamingEnabled", "AudioStreamingMode", "AutoStreamingEnabled",
                                          // following have implications on overall feature set and on the adjustment set

                    "VolumeControlStepSize",
                    "DynamicVolumeControl", "ReserveGain",
                    "VolumeControlAttenuationLimit",
                     "SelfLearningEnable", 
                    "AADAvailable", 
                    "BalanceControl", 

                                          "VolumeResetOnMemoryChangeEnabled",
                    "VolumeControlIndicatorStyle",
                    "VolumeControlBeepTonesEnabled", "VolumeControlBeepTonesFrequency", "VolumeControlBeepTonesLevel",

                    "VCMaxBeepTonesEnabled", "VCMaxBeepTonesFrequency", "VCMaxBeepTonesLevel",
                    "VCMinBeepTonesEnabled", "VCMinBeepTonesFrequency", "VCMinBeepTonesLevel",
                    "VCIncreaseBeepTonesEnabled", "VCIncreaseBeepTonesFrequency", "VCIncreaseBeepTonesLevel",
                    "VCDecreaseBeepTonesEnabled", "VCDecreaseBeepTonesFrequency", "VCDecreaseBeepTonesLevel",
                    "VCIntermediateBeepTonesEnabled", "VCIntermediateBeepTonesFrequency", "VCIntermediateBeepTonesLevel"

                })
                    SyncAdjustmentPositionWithParameters(adj, hiaInstrument, trusted);

                // Runs only for instruments with the self-diagnostics feature, passing whether a
                // baseline has been captured.
                if (hiaInstrument.Has(AudiologyFeature.SelfDiagnostics))
                    hiaInstrument.RefreshSelfDiagnosticAdjustments(((IAudiologyInstrument)hiaInstrument).SelfDiagnostics.BaselineCaptured);


                // Called here after all syncs; both public reflect methods call it once more after
                // the memory pass.
                hiaInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                // This call's list is longer than the NONE-only list used by the public reflect
                // methods.
                var lstIndicatorIdsThatUseFrequency = new List<IndicatorID>() { IndicatorID.NONE, IndicatorID.TransceiverProgressAppStatus, IndicatorID.WirelessStatusMobile, IndicatorID.WirelessStatusSelfCheck, IndicatorID.WirelessStatusTinnitus };
                // The second argument is !trusted: an untrusted reflect passes true and a trusted
                // one passes false.
                CommonAdjustmentFunctions.CalculateAvailableIndicatorAndAlertState(hiaInstrument, !trusted, lstIndicatorIdsThatUseFrequency);


                // The hook runs on the builder attached to the instrument, so a derived builder's
                // override applies even though this method is static.
                if (hiaInstrument.InstrumentBuilder != null)
                {
                    hiaInstrument.InstrumentBuilder.ReflectInstrumentAdjustmentsForFeatures(hiaInstrument, trusted);
                }
                // Refreshed last so the indicator lists reflect every adjustment synced above.
                hiaInstrument.IndicatorMgr.RefreshIndicatorLists();

            }
            finally
            {
                // Runs even when a sync throws, matching the suspend at the start of the method.
                hiaInstrument.ResumeReserveGainForVolumeControlChangeHandling();
            }
        }

        /// <summary>
        /// The base implementation does nothing; derived builders can override it to sync
        /// feature-specific instrument adjustments, and it is invoked near the end of
        /// ReflectInstrumentAdjustments.
        /// </summary>
        protected virtual void ReflectInstrumentAdjustmentsForFeatures(IAudiologyInstrument audInst, bool trusted)
        {
        }

        /// <summary>
        /// Syncs the adjustment position with parameters.
        /// </summary>
        /// <param name="adjustmentName">Name of the adjustment in the instrument.</param>
        /// <param name="hiaInstrument">The hi instrument.</param>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        private static void SyncAdjustmentPositionWithParameters(string adjustmentName, HIAInstrument hiaInstrument, bool trusted)
        {
            // Absent names are skipped quietly; a present adjustment must be an HIAAdjustmentBase,
            // or the cast throws InvalidCastException.
            if (hiaInstrument.Adjustments[adjustmentName] != null)
            {
                ((HIAAdjustmentBase)hiaInstrument.Adjustments[adjustmentName]).SyncPositionWithParameters(trusted);
            }
        }
        #endregion

        #region populate adjustments with aid default values
        /// <summary>
        /// Fills the MaxOutput adjustments of all channels with the Product Catalog value.
        /// </summary>
        /// <param name="mem">The mem.</param>
        /// <param name="defaultOCLValuesFromProductCatalog"></param>
        private static void FillAllMaxOutputAdjustmentsWithValues(IMemory mem, double[] defaultOCLValuesFromProductCatalog)
        {
            // OfType skips channels that are not HIAChannel; every matching channel receives the
            // whole array, not a single value.
            foreach (HIAChannel ch in mem.Channels.OfType<HIAChannel>())
            {
                // Channels without a MaxOutput adjustment are left unchanged.
                if (ch.Adjustments[AdjustmentID.MaxOutput.ToString()] != null)
                {
                    ((HIAMaxOutputAdjustment)ch.Adjustments[AdjustmentID.MaxOutput.ToString()]).SetMaxOutputValuesPerChannel(defaultOCLValuesFromProductCatalog);
                }
            }
        }

        /// <summary>
        /// Sets the default values for the Compression start point adjustments, based upon the product catalog - make sure to call <seealso cref="UpdateCompressionThresholdValues"/> immediately after calling this function to ensure that all aspects of the compression thresholds are corrected
        /// </summary>
        /// <param name="mem">The ACC memory.</param>
        /// <param name="defaultCompressionValuesFromProductCatalog"></param>
        private static void FillAllCompressionThresholdAdjustmentsWithValues(IMemory mem, double[] defaultCompressionValuesFromProductCatalog)
        {
            // The memory-level QuietGainReduction adjustment gets the array first, then every
            // channel's LowThreshold adjustment gets the same array.
            if (mem.Adjustments[AdjustmentID.QuietGainReduction.ToString()] != null)
            {
                ((HIAQuietGainReductionAdjustment)mem.Adjustments[AdjustmentID.QuietGainReduction.ToString()]).SetCompressionThresholdValuesPerChannel(defaultCompressionValuesFromProductCatalog);
            }

            foreach (HIAChannel ch in mem.Channels.OfType<HIAChannel>())
            {
                // Channels lacking a LowThreshold adjustment are skipped; the array is passed
                // unchanged to each one that has it.
                if (ch.Adjustments[AdjustmentID.LowThreshold.ToString()] != null)
                {
                    ((HIALowThresholdAdjustment)ch.Adjustments[AdjustmentID.LowThreshold.ToString()]).SetCompressionThresholdValuesPerChannel(defaultCompressionValuesFromProductCatalog);
                }
            }

        }

        /// <summary>
        /// Callculate values for the OCL Plus adjustment levels to be used when those aren't already stored
        /// </summary>
        /// <param name="hiaInstrument">The hi instrument.</param>
        /// <param name="defaultVOIOCLValuesFromPC"></param>
        private static void FillOclPlusAdjustmentWithValues(HIAInstrument hiaInstrument, double[] defaultVOIOCLValuesFromPC)
        {
            // Only instruments that define WidebandOCLPlusEnabled receive the voice OCL values;
            // for others the array is ignored.
            if (hiaInstrument.Adjustments[AdjustmentID.WidebandOCLPlusEnabled.ToString()] != null)
            {
                ((HIAOCLPlusEnabledAdjustment)hiaInstrument.Adjustments[AdjustmentID.WidebandOCLPlusEnabled.ToString()]).SetMaxVoiceOclValues(defaultVOIOCLValuesFromPC);
            }
        }

        #endregion

    }
}
