using System.Diagnostics.CodeAnalysis;
using System.Text;

using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// HIAExpansionAdjustment is a Zenrovio.Hia.Audiology.Instrument.IAdjustment implementation for Hia instruments.
    /// Extends the HIAMemoryAdjustmentBase class.
    /// Handles Expansion adjustments.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Legacy productive code")]
    public class HIAExpansionAdjustment : HIAMemoryAdjustmentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIAExpansionAdjustment"/> class.
        /// </summary>
        public HIAExpansionAdjustment()
            : base()
        {
            m_name = AdjustmentName.Expansion;

            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ExpansionUndoDescription);

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ExpansionTooltip);
        }

        /// <summary>
        /// Gets the adjustment type.
        /// </summary>
        /// <value>The adjustment type.</value>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Fitting;
            }
        }

        /// <summary>
        /// Called when [parent set].
        /// </summary>
        protected override void OnParentSet()
        {
            // The shell code picks the taper, using "ExpansionOTE", "ExpansionRIC" or the plain
            // name. Each named taper has to exist in the lookup.
            if (ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == Definition.ShellCode.OTE)
            {
                m_taper = getHIAInstrument(m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name + "OTE");
            }
            else if (ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == Definition.ShellCode.RIC)
            {
                m_taper = getHIAInstrument(m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name + "RIC");
            }
            else
            {
                m_taper = getHIAInstrument(m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
            }
        }

        /// <summary>
        /// Called when [sync position with parameters].
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hia = getHIAInstrument(this.ParentMemory.ParentInstrument);
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            double currentValue = this.Value;

            // One vote counter per taper position. Each DSP channel adds one vote for the position
            // nearest its own parameter value.
            int[] positionVotes = new int[this.Taper.Count];

            // Get the position votes
            foreach (HIAChannel ch in this.ParentMemory.Channels)
            {
                foreach (HIAChannelFrequency dspCh in ch.DSPChannels)
                {
                    double valueFromParameter = hia.GetParamValue(
                        firmwareMemory,
                        ParamIdentifier.SP2_Algorithm_code_PWL,
                        dspCh.ChannelIndex);

                    // Increase the vote count for that position
                    int posFromParameter = this.Taper.FindNearestPositionForValue(valueFromParameter);
                    // Because FindNearestPositionForValue snaps every value onto the taper, the
                    // index always falls inside the array.
                    positionVotes[posFromParameter]++;
                }
            }

            // Set the position based on the votes
            int votedPos = CommonAdjustmentFunctions.VoteOnPosition(positionVotes);
            double votedValue = this.Taper[votedPos];

            int currentPosition = this.Position;

            if (currentPosition == votedPos)
            {
                if (!trusted && currentValue != votedValue)
                {
                    // The adjustment values match, but the numerical values don't (probably because of a mic mode change)
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, votedPos, votedPos));
                }
            }
            else
            {
                // The out of sync member is the adjustment
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(votedPos);

                    // Only the trusted branch sets the string here. The untrusted branch reaches
                    // it through SetPositionInternally.
                    CalculateAndSetPerformanceString(votedPos);
                }
                else
                {
                    SetPositionInternally(votedPos);
                }
            }
        }

        /// <summary>
        /// Called when [set position internally].
        /// </summary>
        /// <param name="e">The <see cref="Zenrovio.Hia.Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Called when [set position externally].
        /// </summary>
        /// <param name="e">The <see cref="Zenrovio.Hia.Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Makes changes in other adjustments needed when changes to this adjustment
        /// are triggered within itself.  Does not recurse through possible changes to
        /// other adjustments.
        ///
        /// e.g. When the user changes this adjustment, this function makes the necessary
        /// changes that pertain to this adjustment and any adjustment that it affects.
        /// </summary>
        /// <param name="e">The <see cref="Zenrovio.Hia.Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // In test mode no parameters are written and the performance string is not updated
            // either.
            if (((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).AidInTestMode)
            {
                return;
            }

            HIAInstrument hia = getHIAInstrument(this.ParentMemory.ParentInstrument);
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);

            // Set the param value for all DSPChannels of each channel.
            foreach (HIAChannel ch in this.ParentMemory.Channels)
            {
                for (int i = 0; i < ch.DSPChannels.Length; i++)
                {
                    // Every DSP channel of every channel gets the same value, which is what the
                    // vote in sync expects to find again.
                    hia.SetParamValue(firmwareMemory, ParamIdentifier.SP2_Algorithm_code_PWL, ch.DSPChannels[i].ChannelIndex, this.Taper[e.NewPosition], false);
                }
            }

            CalculateAndSetPerformanceString(e.NewPosition);

            // Shared environment flags are recomputed after the expansion parameters change,
            // because they depend on those parameters.
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(hia, ParentMemory.MemoryIndex);
        }

        /// <summary>
        /// Makes changes in other adjustments needed when changes to this adjustment
        /// are triggered by other elements (not this adjustment).  Typically starts a
        /// reverse sync.  Recusion through possible changes should be recursed to all
        /// affected adjustments.
        ///
        /// e.g. (not a LL example) Sets appropriate adjustment positions to Off
        /// for a lead-off instrument.
        /// </summary>
        /// <param name="e">The <see cref="Zenrovio.Hia.Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        /// <summary>
        /// Calculates and sets performance string.
        /// </summary>
        /// <param name="position">Performance to set.</param>
        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = getHIAInstrument(m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// ExpansionMode enum.
        /// </summary>
        protected enum ExpansionMode
        {
            /// <summary>
            /// Off
            /// </summary>
            Off,

            /// <summary>
            /// Low
            /// </summary>
            Low,

            /// <summary>
            /// High
            /// </summary>
            High
        }
    }
}
