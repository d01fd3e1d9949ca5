using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Creates a fitting parameter for changing which memories the custom memories are in rotation with
    /// </summary>
    public class HIAIncludeCustomMemoryInRotationAdjustment : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Constructor that initializes all the member variables of this class
        /// when the class is constructed.
        /// </summary>
        public HIAIncludeCustomMemoryInRotationAdjustment()
        {
            // The taper and strings are looked up by this name, so it must match the taper table
            // entry.
            m_name = "IncludeCustomMemoryInRotation";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.spb_HIAIncludeCustomMemoryInRotation);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.undo_HIAIncludeCustomMemoryInRotation);
        }

        /// <summary>
        /// Event handler for parent set
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = Instrument.TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// AdjustmentType (enum) returns the type of this adjustment.
        /// </summary>
        public override AdjustmentType AdjustmentType
        {  
            get
            {
                return AdjustmentType.Undefined;
            }              
        }

        /// <summary>
        /// This protected method called directly to sync the UI position with the parameter memory values.
        /// It is overridden to provide Single relevant methodology for this type of adjustment.
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Value is the taper value at the current position and is compared against the raw
            // parameter below.
            double positionValue = Value; // Get the double value of the position    
            int position = Position; // Get the current (UI) adjustment position  

            // Get the parameter value

            double partnerMemoryInRotationValue = Instrument.GetParamValue(MemoryTypeID.program_rotation_pairing,
                                          ParamIdentifier.OtherCustomMemoryPairInRotation, 4);

            // Get the position in the taper for that parameter value.
            int positionForParameterValue = Taper.FindNearestPositionForValue(partnerMemoryInRotationValue);

            // If the UI adjustment position and the parameter position are the same,
            if (position == positionForParameterValue)
            {
                // and it's not a trusted sync, do the normal sync (update the  performance string if necessary).
                if (!trusted && (positionValue != partnerMemoryInRotationValue))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position,
                                                                                             positionForParameterValue,
                                                                                             positionForParameterValue));
                }
            }
            else
            {
                if (trusted) // Do not invoke OnSetPositionInternally if
                {            // called by Fitting MDA after NL-1 rule application.
                    // A trusted sync only moves the UI and the string and never writes the
                    // parameter.
                    SetPositionInternallyWithoutParameterChanges(positionForParameterValue);
                    CalculateAndSetPerformanceString(positionForParameterValue);
                }
                else // Tells the adjustment to synchronize its position from the parameters, but to raise the OnSetPositionInternally event.
                {
                    // to put the adjustment into the correct position.
                    SetPositionInternally(positionForParameterValue);
                }
            }
        }

        /// <summary>
        /// OnSetPositionInternally event handler
        /// </summary>
        /// <param name="e">attempted position details</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// OnSetPositionExternally event handler 
        /// This is the handler that causes things to happen that are attached to this adjustment when
        /// the user changes its position.
        /// </summary>
        /// <param name="e">attempted position details</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments();
        }

        /// <summary>
        /// ChangeThingsThatAffectMyself
        /// This method is called to cause all things to happen that are attached to this adjustment when
        /// the user changes its position.  An event is sent here providing old and new position information.
        /// </summary>
        /// <param name="e">Event argument</param>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The trailing false is passed through with the same record and argument 4 used by the
            // read in sync.
            Instrument.SetParamValue(MemoryTypeID.program_rotation_pairing,
                                ParamIdentifier.OtherCustomMemoryPairInRotation, 4, Taper[e.NewPosition], false);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// ChangeThingsThatAffectOtherAdjustments
        /// Used to change things that affect other adjustments.
        /// Currently, there are no changes affecting other adjustments.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        /// <summary>
        /// CalculateAndSetPerformanceString is used to get the proper performance string and set it on the adjustment.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            // Uses a description corresponding to fitting software description for taper position selected
            if (!m_performanceListFilled)
            {
                // The list is built lazily once, so the position must index within the taper.
                m_performanceStringList = Instrument.TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        #region Property Accessors

        private HIAInstrument Instrument { get { return (HIAInstrument)m_parentInstrument; } }

        #endregion Property Accessors
    }
}
