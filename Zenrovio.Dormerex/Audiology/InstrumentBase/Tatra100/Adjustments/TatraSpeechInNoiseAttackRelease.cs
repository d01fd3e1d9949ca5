/*
 * Writes the speech-in-noise attack and release times for a taper position: each attack parameter
 * gets the attack taper's value and each release parameter gets the main taper's value at the same
 * position. Depending on the adjustment's memory type the values go either to that memory type
 * alone or to the firmware memory of every instrument memory. An external change takes the same
 * path as an internal one, because the step for other adjustments does nothing.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// The speech-in-noise attack and release adjustment.
    /// </summary>
    public class TatraSpeechInNoiseAttackRelease : HIAOtherSpeechAttackReleaseAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TatraSpeechInNoiseAttackRelease"/> class.
        /// </summary>
        public TatraSpeechInNoiseAttackRelease()
        : base()
        {
            // Zero makes every write below use the per-channel overload on channel 0; a value of
            // -1 or less would switch to the overload without a channel.
            channelIndex = 0;
        }

        /// <summary>
        /// Occurs when adjustment is changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Occurs when adjustment is changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// helper function to keep derived classes from having to override both.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (HIAInstrument)m_parentInstrument;

            // Memory type 503 gets one write per parameter to that memory type; any other memory
            // type falls through to writes into each of the parent instrument's memories.
            if (503 == (int)m_memoryType)
            {
                foreach (var parameterId in m_attackParameters)
                {
                    if (channelIndex <= -1)
                    {
                        // Both tapers are indexed by the same new position, so the attack taper
                        // needs an entry for every position the main taper allows.
                        instrument.SetParamValue(m_memoryType, parameterId, m_AttackTaper[e.NewPosition]);
                    }
                    else
                    {
                        instrument.SetParamValue(m_memoryType, parameterId, channelIndex, m_AttackTaper[e.NewPosition], false);
                    }
                }

                foreach (var parameterId in m_releaseParameters)
                {
                    if (channelIndex <= -1)
                    {
                        instrument.SetParamValue(m_memoryType, parameterId, Taper[e.NewPosition]);
                    }
                    else
                    {
                        instrument.SetParamValue(m_memoryType, parameterId, channelIndex, Taper[e.NewPosition], false);
                    }
                }
            }
            else
            {
                // Each instrument memory is converted to its firmware memory id, so one change
                // updates attack and release in all memories.
                foreach (IMemory memory in m_parentInstrument.Memories)
                {
                    MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                    foreach (var parameterId in m_attackParameters)
                    {
                        if (channelIndex <= -1)
                        {
                            instrument.SetParamValue(firmwareMemory, parameterId, m_AttackTaper[e.NewPosition]);
                        }
                        else
                        {
                            instrument.SetParamValue(firmwareMemory, parameterId, channelIndex, m_AttackTaper[e.NewPosition], false);
                        }
                    }

                    foreach (var parameterId in m_releaseParameters)
                    {
                        if (channelIndex <= -1)
                        {
                            instrument.SetParamValue(firmwareMemory, parameterId, Taper[e.NewPosition]);
                        }
                        else
                        {
                            instrument.SetParamValue(firmwareMemory, parameterId, channelIndex, Taper[e.NewPosition], false);
                        }
                    }
                }
            }
            
            // The performance string is set once after all writes, whichever branch ran.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// helper function to keep derived classes from having to override both.
        /// </summary>
        /// <param name="e">The event args.</param>
        private static void ChangeThingsThatAffectOtherAdjustments( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Do nothing.
        }
    }
}
