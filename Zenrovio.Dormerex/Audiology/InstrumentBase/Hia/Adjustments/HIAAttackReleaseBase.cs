using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Base class for adjustments which set parameters on attack and release values.
    /// </summary>
    public class HIAAttackReleaseBase : HIAInstrumentAdjustmentBase
    {
        #region protected variables

        /// <summary>
        /// The attack parameters which are relevant for this instrument.
        /// </summary>
        protected ParamIdentifier[] m_attackParameters;

        /// <summary>
        /// The taper of values for the attack adjustment.
        /// </summary>
        protected Taper m_AttackTaper;

        /// <summary>
        /// The memory being written to on the device.
        /// </summary>
        protected MemoryTypeID m_memoryType;

        /// <summary>
        /// The release parameters which are relevant for this instrument.
        /// </summary>
        protected ParamIdentifier[] m_releaseParameters;

        #endregion

        #region public variables getters setters

        /// <summary>
        /// The index of the channel in which the value is to be read from, or written to.  Used by SP.
        /// </summary>
        public int ChannelIndex
        {
            get
            {
                return this.channelIndex;
            }
            set
            {
                this.channelIndex = value;
            }
        }

        #endregion

        public override AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }

        #region IInstrumentAdjustment Members

        /// <summary>
        /// Method called when this adjustment's position is to be synced with the parameter settings on the hardware.
        /// </summary>
        /// <param name="trusted">True: Get the parameter values only;
        /// False: Get the parameter and perform the relevant logic to determine if any settings should be changed based upon this adjustment's sync.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            double prevValue = this.Value;
            double actualValueInInstrument;
            // A negative channel index means the parameter is not per-channel. Any index of 0 or
            // more addresses that channel.
            if (this.channelIndex <= -1)
            {
                // Only the first release parameter is read. The attack parameters and the other
                // release parameters are assumed to match it.
                actualValueInInstrument = hiaInstrument.GetParamValue(m_memoryType, m_releaseParameters[0]);
            }
            else
            {
                actualValueInInstrument = hiaInstrument.GetParamValue(m_memoryType, m_releaseParameters[0], this.channelIndex);
            }

            int prevPos = this.Position;
            int newPosition = this.Taper.FindNearestPositionForValue(actualValueInInstrument);

            // If the read value rounds to the current position, an untrusted sync only rewrites
            // the device when the value is not exactly the taper value.
            if (prevPos == newPosition)
            { // same as previous setting
                if (!trusted && prevValue != actualValueInInstrument)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(prevPos, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // Use this method below to rely on the current local value to set boundaries
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    this.CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    //Trust parameter value
                    // Use this method below to always set the local position to the instrument
                    this.SetPositionInternally(newPosition);
                }

            }
        }
        /// <summary>
        /// Method called when this adjustment's position is to be set programmatically.
        /// This method is called because it is common functionality to set an adjustment's value internally.
        /// This call to set the position is the most performant, and doesn't raise an event to be caught by observer(s).
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Method called when this adjustment's position is set interactively.
        /// This method is called because it is common functionality to set an adjustment's value externally.
        /// This invokes the call to set the position internally, AND raises an event for observers to catch the adjustment value change.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        #endregion

        /// <summary>
        /// Writes the attack and release values for the new position to the instrument.
        /// </summary>
        /// <param name="e"></param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;

            // PrimaryParameters1 writes every attack and release parameter into that one block.
            // Any other memory type writes them into the firmware memory of every instrument
            // memory.
            if (this.m_memoryType == MemoryTypeID.PrimaryParameters1)
            {
                foreach (ParamIdentifier paramId in m_attackParameters)
                {
                        if (this.channelIndex <= -1)
                        {
                            // The attack and release tapers must have the same length, since the
                            // same position indexes both.
                            hiaInstrument.SetParamValue(m_memoryType, paramId, this.m_AttackTaper[e.NewPosition]);
                        }
                        else
                        {
                            hiaInstrument.SetParamValue(m_memoryType, paramId, this.channelIndex, this.m_AttackTaper[e.NewPosition], false);
                        }
                }

                foreach (ParamIdentifier paramId in m_releaseParameters)
                {
                        if (this.channelIndex <= -1)
                        {
                            hiaInstrument.SetParamValue(m_memoryType, paramId, this.Taper[e.NewPosition]);
                        }
                        else
                        {
                            hiaInstrument.SetParamValue(m_memoryType, paramId, this.channelIndex, this.Taper[e.NewPosition], false);
                        }
                }
            }
            else
            {
                // When this adjustment is getting set on a pediatric memory, set the A/R on all memories.
                // Read/Write on all memories, regardless of the memory being down or not.
                foreach (IMemory instrumentMemory in ParentInstrument.Memories)
                {
                    MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(instrumentMemory.MemoryIndex);

                    foreach (ParamIdentifier paramId in m_attackParameters)
                    {
                        if (this.channelIndex <= -1)
                        {
                            hiaInstrument.SetParamValue(memoryID, paramId, this.m_AttackTaper[e.NewPosition]);
                        }
                        else
                        {
                            hiaInstrument.SetParamValue(memoryID, paramId, this.channelIndex, this.m_AttackTaper[e.NewPosition], false);
                        }
                    }

                    foreach (ParamIdentifier paramId in m_releaseParameters)
                    {
                        if (this.channelIndex <= -1)
                        {
                            hiaInstrument.SetParamValue(memoryID, paramId, this.Taper[e.NewPosition]);
                        }
                        else
                        {
                            hiaInstrument.SetParamValue(memoryID, paramId, this.channelIndex, this.Taper[e.NewPosition], false);
                        }
                    }
                }
            }

            this.CalculateAndSetPerformanceString(e.NewPosition);
        }

        private static void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }
            this.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// -1 is the default and selects the non-channel parameter overloads.
        /// </summary>
        protected int channelIndex = -1;
    }
}
