/*
 * Two-position on/off adjustment for the Dsp3RuntimeEnable parameter. OnSyncPositionWithParameters
 * reads the value from the identity MDA and moves the position. ChangeThingsThatAffectMyself
 * writes the taper value to that parameter in the firmware memory of every instrument memory.
 * External changes also recalculate indicator states and update the ear-to-ear memory and volume
 * control enable adjustments; internal changes do not.
 */
using System.Text;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIADigitalVolumeControlEnabledAdjustment : HIAPhysicalVolumeControlEnabledAdjustment
    {
        public HIADigitalVolumeControlEnabledAdjustment()
        {
            m_name = "DigitalVolumeControlEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HT_DigitalVCEnabled);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UT_DigitalVCEnabled);

            // Starts at position 1, the enabled entry of the {0, 1} taper, before any parent or
            // taper exists.
            m_position = 1; // directly set to avoid event handlers
        }

        protected override void OnParentSet()
        {
            // Base setup runs before SetTapers, so the two-entry taper replaces whatever m_taper
            // the base left.
            base.OnParentSet();
            SetTapers();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// What type of adjustment is this
        /// </summary>
        //---------------------------------------------------------------------
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Control; }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Override to handle changing our adjustment value
        /// </summary>
        //---------------------------------------------------------------------
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;

            double currentValue = Value;
            // The expected value comes from entry 0 of Dsp3RuntimeEnable in the identity MDA,
            // while writes go to each memory's firmware memory.
            double expectedValue = hiaParentInstrument.GetParamValue( MemoryTypeID.IdentityMda, ParamIdentifier.Dsp3RuntimeEnable, 0 );

            int oldPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue(expectedValue);

            // With the position unchanged but the value different, the parameters are rewritten
            // only for untrusted syncs; a trusted sync at the same position changes nothing.
            if (oldPosition == newPosition)
            {
                if (!trusted && currentValue != expectedValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // Only update that adjustment and not the underlying firmware data for trusted uploads
                if (trusted)
                {
                    // Trusted uploads move the position without writing parameters, so the
                    // performance string is refreshed explicitly on the next line.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        public override int EarToEarPsuedoChildAdjustmentPosition()
        {
            // Returns -1 when there is no parent instrument.
            if (ParentInstrument != null)
            {
                return CommonAdjustmentFunctions.EarToEarVolumeControlEnablePsuedoChildAdjustmentPosition(
                                                                ParentInstrument);
            }
            return -1;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// The updating of parameters that another Adjustment relies upon
        /// </summary>
        //---------------------------------------------------------------------
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {

            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            // With the {0, 1} taper, position 0 writes 0 and position 1 writes 1.
            double newValue = Taper[e.NewPosition];

            // The same value goes into every memory, each mapped to its firmware memory through
            // GetFirmwareMemory.
            foreach( IMemory memory in ParentInstrument.GetAllMemories() )
            {
                MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory( memory.MemoryIndex );
                hiaParentInstrument.SetParamValue( firmwareMemory,
                        ParamIdentifier.Dsp3RuntimeEnable, newValue );
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Indicators are recalculated before the ear-to-ear enable adjustments are updated.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);

            if (ParentInstrument != null)
            {
                CommonAdjustmentFunctions.UpdateEarToEarMemoriesEnableAdjustment(ParentInstrument);
                CommonAdjustmentFunctions.UpdateEarToEarVolumeControlEnableAdjustment(ParentInstrument);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Calculates the tapers for this adjustment
        /// </summary>
        //---------------------------------------------------------------------
        protected virtual void SetTapers()
        {
            // This is on or off, so make it that way.
            m_taper = new Taper( new double[] { 0, 1 } );
        }

        /// <summary>
        /// Calculates the performance string that is displayed for this adjustment
        /// </summary>
        /// <param name="position"> the position to calculate the string from </param>
        protected override void CalculateAndSetPerformanceString(int position)
        {
            // Strings are built once from Name and Taper and then reused; this class never clears
            // the flag, so they stay until something else clears it.
            if (!this.m_performanceListFilled)
            {
                HIAInstrument hiaParentInstrument = ParentInstrument as HIAInstrument;
                this.m_performanceStringList = hiaParentInstrument.TaperLookup.FillPerformanceStringList(this.Name,
                                                                                                          this.Taper);
                this.m_performanceListFilled = true;
            }

            this.SetPerformanceString(this.m_performanceStringList[position]);
        }
    }
}
