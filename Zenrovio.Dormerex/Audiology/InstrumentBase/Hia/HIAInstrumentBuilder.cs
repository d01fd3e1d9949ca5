using System;
using System.Reflection;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        [Obfuscation(Exclude = true)]
        protected static bool m_skipLoadCreationParametersForUnitTests;

        /// <summary>
        /// Supplies the low and high edge frequencies of the channel at channelIndex.
        /// </summary>
        protected abstract void GetChannelFrequencies(int channelIndex, out int lowFrequency, out int highFrequency);

        // application specific methods to create 'null' HIA* objects
        protected abstract Band CreateBand(int index, HIABandAdjustment innerBandAdjustment, IMemory parentMemory);
        public abstract HIAModelAdapter GetModelAdaptor(HIAInstrument hiaInstrument);
        public abstract HIATaperLookup GetTaperLookup();
        protected abstract HIAInstrument CreateInstrumentObject(AudiologyInstrumentDefinition definition);
        protected abstract HIAMemory CreateMemory(IAudiologyInstrument ai);
        protected abstract HIAChannel CreateChannel(IAudiologyInstrument ai);

        // Global collections of common cross-over frequencies
        protected abstract HIAChannelFrequency[] CrossoverFrequencies { get; }

        // application specific methods to create instrument-level and memory-level HIA* adjustment objects
        protected abstract HIASingleMicNoiseReductionAdjustment CreateHIASingleMicNoiseReductionAdjustment(IAudiologyInstrument ai);
        protected abstract HIAWhoopManagementEnabled CreateWhoopManagementEnabledAdjustment(IAudiologyInstrument ai);
        protected abstract HIADTMFRemoteProgrammingEnable CreateDTMFRemoteProgrammingEnableAdjustment(IAudiologyInstrument ai);
        protected abstract HIADTMFRemoteProgrammingStartSessionFirstKey CreateDTMFRemoteProgrammingStartSessionFirstKeyAdjustment(IAudiologyInstrument ai);
        protected abstract HIADTMFRemoteProgrammingStartSessionSecondKey CreateDTMFRemoteProgrammingStartSessionSecondKeyAdjustment(IAudiologyInstrument ai);
        protected abstract HIADirectAudioInputAdvanced CreateDirectAudioInputAdvancedAdjustment(AudiologyInstrumentDefinition definition);
        protected abstract HIADynamicAdvantageForDAIAdvancedAdjustment CreateDynamicAdvantageForDAIAdvAdjustment(AudiologyInstrumentDefinition definition);
        protected abstract MultiAdjustmentBase CreateHighFreqGainMultiAdjustment(IMemory parentMemory);
        protected abstract MultiAdjustmentBase CreateLowFreqGainMultiAdjustment(IMemory parentMemory);
        protected abstract MultiAdjustmentBase CreateOverallGainMultiAdjustment(IMemory parentMemory);
        protected abstract MultiAdjustmentBase CreateUltraLowFreqGainMultiAdjustment(IMemory parentMemory);
        protected abstract HIADynDirTransitionStep CreateHIADynDirTransitionStep(IAudiologyInstrument ai);
        protected abstract HIAExpansionAdjustment CreateQuietGainReduction();
        protected abstract HIALowThresholdAdjustment CreateLowThreshholdAdjustment(IAudiologyInstrument ai);
        protected abstract HIALowThresholdPresetsAdjustment CreateLowThreshholdPresetAdjustment(AudiologyInstrumentDefinition definition);
        protected abstract HIALowThresholdPresetsActiveAdjustment CreateLowThreshholdPresetsActiveAdjustment(AudiologyInstrumentDefinition definition);

        #region Deserialization Methods
        public abstract IFirmwareConfiguration DeserializeFirmwareConfig(string serializedData);
        public abstract IAudiologyIdentityMda DeserializeIdentityMDA(string serializedData);
        public abstract IFittingMda DeserializeFittingMDA(string serializedData);
        public abstract IAudiologyInstrument DeserializeInstrument(string serializedData, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Unknown);
        public abstract IAudiologyInstrument DeserializeInstrument(string serializedData, IFirmwareConfiguration fwConfig, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Unknown);
        public abstract IAudiologyInstrument DeserializeInstrument(byte[] serializedData);
        #endregion

        #region Add Adjustment methods

        public static void AddInstrumentAdjustmentToInstrument(HIAInstrumentAdjustmentBase adj, IAudiologyInstrument audInst)
        {
            // Registers the adjustment in the general collection only, never in
            // IndicatorToneAdjustments.
            AddInstrumentAdjustmentToInstrument(adj, audInst, false);
        }
        /// <summary>
        /// Null and platform-unsupported adjustments are skipped silently, so callers may pass the
        /// result of a factory that returned null.
        /// </summary>
        public static void AddInstrumentAdjustmentToInstrument(HIAInstrumentAdjustmentBase adj, IAudiologyInstrument audInst, Boolean indicatorToneLevelAdjustment)
        {
            // if the adjustment hasn't been created, no need to continue
            if (adj == null)
                return;

            // Check if this adjustment is not supported on this platform
            if (audInst.HasUnsupportedAdjustmentKey(adj.Name))
            {
                // Do not add this adjustment to the instrument
                return;
            }

            // Remove from collections if already set (such as during a load)
            if (audInst.Adjustments.ContainsKey(adj.Name))
            {
                // The old entry is detached from this instrument before the new one is attached,
                // so a reload replaces the entry instead of making Add throw on a duplicate key.
                audInst.Adjustments.Remove(adj.Name);
                adj.UnsetParentInstrumentOnBaseClass();
                if (indicatorToneLevelAdjustment)
                {
                    // Only cleared when the caller flags the adjustment as indicator-tone, so an
                    // entry registered earlier with the flag stays in IndicatorToneAdjustments if
                    // it is re-added without it.
                    audInst.IndicatorToneAdjustments.Remove(adj.Name);
                }
            }

            // Set this class as the 'parent' and add it to the collections
            adj.SetParentInstrumentOnBaseClass(audInst);
            // Parent is set before insertion; the Add cannot throw on a duplicate because any
            // existing key was removed above.
            audInst.Adjustments.Add(adj.Name, adj);
            // Additional DSP Standard adjustments flagged as "Increase and Decrease VC
            // Indicator Level::Modified" are added to a separate collection to store adjustments that
            // will be only the ones used by the device's indicator tone engine.
            if (indicatorToneLevelAdjustment)
            {
                // The same object is held in both Adjustments and IndicatorToneAdjustments under
                // the same name, so both collections see later changes to it.
                audInst.IndicatorToneAdjustments.Add(adj.Name, adj);
            }

        }

		/// <summary>
		/// Registers into IncreasePlusDecreaseVCIndicatorAdjustments only, not into Adjustments; a
		/// null adjustment is ignored and an existing entry with the same name is replaced.
		/// </summary>
		protected void SaveIncreasePlusDecreaseVCIndicatorAdjustments(HIAInstrumentAdjustmentBase adj, IAudiologyInstrument audInst)
        {

            // Additional DSP Standard adjustments flagged as "Increase and Decrease VC
            // Indicator Level::Modified" are added to a separate collection to store adjustments that
            if (adj != null)
            {
                // will be only the ones used by the device's indicator tone engine.
                // Remove from collections if already set (such as during a load)
                if (audInst.IncreasePlusDecreaseVCIndicatorAdjustments.ContainsKey(adj.Name))
                {
                    // Removed by key first so the Add below does not throw when the same name is
                    // saved again during a load.
                    audInst.IncreasePlusDecreaseVCIndicatorAdjustments.Remove(adj.Name);
                    adj.UnsetParentInstrumentOnBaseClass();
                }

                // Set this class as the 'parent' and add it to the collections
                adj.SetParentInstrumentOnBaseClass(audInst);
                audInst.IncreasePlusDecreaseVCIndicatorAdjustments.Add(adj.Name, adj);
            }
        }

		/// <summary>
		/// Replaces any indicator already stored under indicatorID; a null instrument or null
		/// indicator leaves the collection unchanged.
		/// </summary>
		protected void SaveVcIncreaseAndDecreaseIndicators(IAudiologyInstrument audInst, IndicatorID indicatorID, IIndicator indicator)
		{
            if (audInst != null && indicator != null)
            {
                if (audInst.VcIncreaseAndDecreaseIndicators.ContainsKey(indicatorID))
                {
                    // remove old indicator
                    audInst.VcIncreaseAndDecreaseIndicators.Remove(indicatorID);
                }
                audInst.VcIncreaseAndDecreaseIndicators.Add(indicatorID, indicator);
            }
		}

        /// <summary>
        /// Silently does nothing when the memory, its collection or the adjustment is null.
        /// </summary>
        public static void AddMemoryAdjustment(HIAMemoryAdjustmentBase memAdjustment, HIAMemory mem)
        {
            if (mem is null)
                return;

            if (mem.Adjustments is null)
                return;

            if (memAdjustment is null)
                return;

            memAdjustment.SetParentMemory(mem);
            // Unlike the instrument-level method this does not remove an existing key first, so
            // adding a second adjustment with the same name throws from Dictionary.Add.
            mem.Adjustments.Add(memAdjustment.Name, memAdjustment);
        }

        /// <summary>
        /// The memory must not be null; the adjustment is returned so calls can be chained with the
        /// factory methods.
        /// </summary>
        public static MultiAdjustmentBase AddMultiMemoryAdjustment(MultiAdjustmentBase adjustment, HIAMemory mem)
        {
            if (mem is null)
                throw new ArgumentNullException(nameof(mem));

            // Also false for a null adjustment, so null is returned unchanged and nothing is
            // added.
            if (adjustment is MultiAdjustmentBase)
                mem.MultiAdjustments.Add(adjustment.Name, adjustment);

            return adjustment;
        }

        #endregion

        private Boolean _useParameterCaching;

        #region Methods used for Interface Implementation
        protected virtual void OnAddOverallMaxOutputMultiAdjustments(HIAOverallMaxOutputMultiAdjustment adjOverallMaxOutput, HIAMemory memory)
        {
            // Set the parent for each of the leaf node
            // adjustments.
            foreach (IChannel channel in memory.Channels)
            {
                // Keys are made unique per channel by appending the channel index, e.g.
                // "MaxOutput" on channel 2 gives "MaxOutput2". Every channel must have a
                // "MaxOutput" adjustment of a position type or this throws.
                adjOverallMaxOutput.Adjustments.Add(channel.Adjustments["MaxOutput"].Name + channel.ChannelIndex, channel.Adjustments["MaxOutput"]);
            }
        }

        #endregion

        #region Non-polymorphic helper methods

        protected virtual void FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument) { }

        protected HIAInstrument parentHiaInstrument;

        protected virtual void ReflectMemoryAdjustmentsForSpecificInstrument(HIAInstrument hiaInstrument, bool trusted, bool reflectEnvironmentAlso) { }


        private static void AdjustmentSyncWithParameters(string adjustmentToSync, bool trusted, MemoryAdjustments adjustments)
        {
            // Adjustments missing from the memory are skipped; a present one must derive from
            // HIAAdjustmentBase or the cast throws.
            if (adjustments[adjustmentToSync] != null)
                ((HIAAdjustmentBase)adjustments[adjustmentToSync]).SyncPositionWithParameters(trusted);
        }
        #endregion

    }
}
