/*
 * Discrete adjustment for the device-level WidebandOCLPlusEnabled parameter, labelled as an MPO
 * boost. Sync reads the parameter, snaps it to the nearest taper position, and then either moves
 * the position or rewrites the value. A position change writes the taper value back and, once a
 * baseline has been supplied through SetMaxVoiceOclValues, rewrites every band of the
 * voice-related OCL parameter from that baseline minus the instrument's applied OCL-plus offset.
 * External changes also refresh each channel's MaxOutput adjustment in every memory.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAOCLPlusEnabledAdjustment : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Per-band baseline for the voice-related OCL parameter; it stays null until
        /// SetMaxVoiceOclValues is called, and while it is null the band rewrite is skipped.
        /// </summary>
        private double[] _voiceOCLBaselineValues = null;

        public HIAOCLPlusEnabledAdjustment()
        {
            m_name = "WidebandOCLPlusEnabled";
            m_ToolTipTextBase = "Add a boost to MPO";
            m_undoText = "MPO Boost";
            m_undoTextType = UndoTextType.IdentifiesGroup;
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Discrete; }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            //Get the required values from engineering
            var inst = (HIAInstrument)ParentInstrument;
            var value = base.Value;
            var engVal = inst.GetParamValue(MemoryTypeID.DEVICE, ParamIdentifier.WidebandOCLPlusEnabled);
            var audPos = Position;
            // Uses the nearest match rather than an exact one, so an engineering value between
            // taper points still maps to a position.
            var engPos = Taper.FindNearestPositionForValue(engVal);

            //Are the values aligned
            if (audPos == engPos)
            {
                //No - fire off changes
                if (!trusted && value != engVal)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(audPos, engPos, engPos));
                }
            }
            else
            {
                if (trusted)
                {
                    // A trusted sync moves only the audiology position and writes no parameters.
                    SetPositionInternallyWithoutParameterChanges(engPos);
                    CalculateAndSetPerformanceString(engPos); // if position change wasn't attempted, the perfomance string must be re-caclculated and set manually.
                }
                else
                    SetPositionInternally(engPos);
            }
            // The performance string is set on every sync path, including when nothing changed.
            CalculateAndSetPerformanceString(engPos); //Need to set this 
        }

        /// <summary>
        /// Builds the string list from the taper once and caches it; position must be a valid index
        /// into that list.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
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

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((HIAInstrument)ParentInstrument).SetParamValue((MemoryTypeID.DEVICE), ParamIdentifier.WidebandOCLPlusEnabled, Taper[e.NewPosition]);
            ChangeThingsThatAffectMyself_AdditionalParameters(e);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected virtual void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrumentp = (HIAInstrument)ParentInstrument;
            // Skipped when the instrument has no definition for IOS_VoiceRelatedOCL.
            if (instrumentp.GetParamDefinition(MemoryTypeID.FITTING_ENVIRONMENTAL_MIX_PARAMS, ParamIdentifier.IOS_VoiceRelatedOCL) != null)
            { 
                if (_voiceOCLBaselineValues != null)
                {
                    //Take the values that were defaulted from the PC (which should be equilvalent to the firmware default for each of the bands)
                    //Subtract out the previously applied (if any) offset for the OCLPlus, then add the amount of offset (if plus enabled)
                    double deltaAmount = 0.0;
                    deltaAmount = instrumentp.GetAppliedOCLPlusOffset();
                    // Every band from 0 to MaxProductDSPBands − 1 is written, so the baseline
                    // array needs at least that many entries. Each write starts from the baseline,
                    // for example baseline 90 with offset 5 gives 85, so repeated toggles never
                    // stack offsets.
                    for (int i = 0; i < instrumentp.Model.FrequencySetProvider.MaxProductDSPBands; i++)
                    {                       
                        //Adjust the OCL amount by the difference
                        instrumentp.SetParamValue(MemoryTypeID.FITTING_ENVIRONMENTAL_MIX_PARAMS, ParamIdentifier.IOS_VoiceRelatedOCL, i, _voiceOCLBaselineValues[i] - deltaAmount);                         
                    }
                }
            }
        }

        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            //get the MPOs
            foreach(var memory in ParentInstrument.GetAllMemories())
                foreach (var channel in memory.Channels)
                {
                    // Channels without a MaxOutput adjustment that implements IMaxOutputAdjustment
                    // are skipped.
                    var channelAdjustment = channel.Adjustments["MaxOutput"] as IMaxOutputAdjustment;

                    if(channelAdjustment == null)
                        continue;

                    channelAdjustment.RefreshForOCLPlusChange();

                    // Every channel is refreshed, but only channels in enabled memories are pushed
                    // to their maximum.
                    if (memory.Enabled)
                        channelAdjustment.SetToMax();
                }
        }

        public void SetMaxVoiceOclValues(double[] defaultVOIOCLValuesFromPC)
        {
            // Keeps the caller's array reference, so later edits to that array affect the next
            // band rewrite.
            _voiceOCLBaselineValues = defaultVOIOCLValuesFromPC;
        }
    }
}
