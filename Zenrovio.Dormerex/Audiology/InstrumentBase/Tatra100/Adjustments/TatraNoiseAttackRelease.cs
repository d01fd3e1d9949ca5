using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments {
    /// <summary>
    /// Represents the attack/release adjustment to noise.
    /// </summary>
    public class TatraNoiseAttackRelease : HIANoiseOnlyAttackRelease {

        public TatraNoiseAttackRelease() : base() {
            // -1 would mean channel-less parameters. Index 1 writes only the low-frequency
            // channel.
            this.channelIndex = 1; //Noise only affects the low-frequency channel
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Handles calculating and setting the position and other parameter setting based on the specified position.
        /// </summary>
        /// <param name="e"></param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e) {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentInstrument;

            // Tatra_OutputMode is written once. Any other memory type is written into the firmware
            // memory of every instrument memory.
            if (this.m_memoryType == MemoryTypeID.Tatra_OutputMode) //Per-memory(we assume OutputMode corresponds to the selected memory, or the base memory for source/mic adjustments)
            {
                foreach (ParamIdentifier paramIdentifier in this.m_attackParameters) {
                    if (this.channelIndex > -1) {
                        // Attack parameters come from m_AttackTaper and release parameters from
                        // Taper, both at the same position index.
                        hiaInstrument.SetParamValue(this.m_memoryType, paramIdentifier, this.channelIndex, this.m_AttackTaper[e.NewPosition], false);
                    }
                    else {
                        hiaInstrument.SetParamValue(this.m_memoryType, paramIdentifier, this.m_AttackTaper[e.NewPosition]);
                    }
                }
                foreach (ParamIdentifier paramIdentifier in this.m_releaseParameters) {
                    if (this.channelIndex > -1) {
                        hiaInstrument.SetParamValue(this.m_memoryType, paramIdentifier, this.channelIndex, this.Taper[e.NewPosition], false);
                    }
                    else {
                        hiaInstrument.SetParamValue(this.m_memoryType, paramIdentifier, this.Taper[e.NewPosition]);
                    }
                }
            }
            else //Global - HfaNoiseThreshold only
            {
                foreach (IMemory memory in this.ParentInstrument.Memories) {
                    MemoryTypeID selectedMemory = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                    foreach (ParamIdentifier paramIdentifier in this.m_attackParameters) {
                        if (this.channelIndex > -1) {
                            hiaInstrument.SetParamValue(selectedMemory, paramIdentifier, this.channelIndex, this.m_AttackTaper[e.NewPosition], false);
                        }
                        else {
                            hiaInstrument.SetParamValue(selectedMemory, paramIdentifier, this.m_AttackTaper[e.NewPosition]);
                        }
                    }
                    foreach (ParamIdentifier paramIdentifier in this.m_releaseParameters) {
                        if (this.channelIndex > -1) {
                            hiaInstrument.SetParamValue(selectedMemory, paramIdentifier, this.channelIndex, this.Taper[e.NewPosition], false);
                        }
                        else {
                            hiaInstrument.SetParamValue(selectedMemory, paramIdentifier, this.Taper[e.NewPosition]);
                        }
                    }
                }
            }
            // Runs after all parameters are written, so the string reflects the stored values.
            base.CalculateAndSetPerformanceString(e.NewPosition);
        }

        private static void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e) {
        }
    }
}
