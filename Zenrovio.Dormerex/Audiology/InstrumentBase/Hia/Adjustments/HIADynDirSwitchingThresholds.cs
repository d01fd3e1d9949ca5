/*
 * Maps one slider position to four dynamic-directionality and wind-noise threshold parameters in
 * the current image. OnParentSet loads the main taper and two wind-noise tapers by name, and every
 * later step indexes them by position, so it must run first. A sync reads the relative threshold
 * back from the device and moves to the nearest taper position. A trusted sync only moves the
 * position. An untrusted sync also rewrites the parameters. Internal and external position changes
 * both go through ChangeThingsThatAffectMyself, which writes the parameters and then refreshes the
 * performance string.
 */
using System.Text;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIADynDirSwitchingThresholds : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Both tapers are indexed by the same position as the main taper, so they must have at
        /// least as many entries.
        /// </summary>
        protected Taper m_EnvDetDirWindNoiseHighThreshold;
        protected Taper m_EnvDetDirWindNoiseLowThreshold;

        public HIADynDirSwitchingThresholds()
        {
            m_name = "DynDirSwitchingThresholds";
            m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.HT_DynDirSwitchingThresholds );
            m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.UT_DynDirSwitchingThresholds );
            m_undoTextType = UndoTextType.ColonDelineated;
        }

        protected override void OnParentSet()
        {
            // The performance string is not built here. It is built on the first position change
            // or trusted sync that calls CalculateAndSetPerformanceString.
            m_taper = ((HIAInstrument) m_parentInstrument).TaperLookup.GetAdjustmentTaper( "DynDirSwitchingThresholds" );
            m_EnvDetDirWindNoiseHighThreshold = ( (HIAInstrument) m_parentInstrument ).TaperLookup.GetAdjustmentTaper(
                    "EnvDetDirWindNoiseHighThreshold" );
            m_EnvDetDirWindNoiseLowThreshold = ( (HIAInstrument) m_parentInstrument ).TaperLookup.GetAdjustmentTaper(
                    "EnvDetDirWindNoiseLowThreshold" );
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Control;
            }
        }

        protected override void OnSyncPositionWithParameters( bool trusted )
        {
            // Value is read before any position change, so the comparison below uses the
            // adjustment's value from before this sync.
            double currentValue = Value;
            // Only the relative threshold is read back. The adaptive and wind-noise values are
            // assumed to follow from it.
            double expectedValue = GetMainParameterValue();

            int oldPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue( expectedValue );
            if ( oldPosition == newPosition )
            {
                // The position is unchanged but the device holds an off-taper value, so all four
                // parameters are rewritten from the taper entry at that position. Example: a
                // device value of 6.4 whose nearest entry is 6 is written back as 6. A trusted
                // sync leaves the device value untouched.
                if ( !trusted && currentValue != expectedValue )
                {
                    OnSetPositionInternally( new AdjustmentPositionChangeAttemptedEventArgs( oldPosition, newPosition,
                            newPosition ) );
                }
            }
            else
            {
                // Only update that adjustment and not the underlying firmware data for trusted uploads
                if ( trusted )
                {
                    // No change handler runs on this path, so the performance string is refreshed
                    // here.
                    SetPositionInternallyWithoutParameterChanges( newPosition );
                    CalculateAndSetPerformanceString( newPosition );
                }
                else
                {
                    SetPositionInternally( newPosition );
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can sync from a different parameter.
        /// </summary>
        protected virtual double GetMainParameterValue()
        {
             return ((HIAInstrument)ParentInstrument).GetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.DynDirRelativeThreshold );
        }

        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
        }

        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            // External changes also notify other adjustments. That step is empty here, so both
            // paths have the same effect.
            ChangeThingsThatAffectMyself( e );
            ChangeThingsThatAffectOtherAdjustments();
        }

        private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            SetMainParameterValues( e.NewPosition );
            CalculateAndSetPerformanceString( e.NewPosition );
        }

        protected virtual void SetMainParameterValues( int newPosition )
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            double newValue = Taper[ newPosition ];
            double newEnvDetHighValue = m_EnvDetDirWindNoiseHighThreshold[ newPosition ];
            double newEnvDetLowValue = m_EnvDetDirWindNoiseLowThreshold[ newPosition ];

            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.DynDirRelativeThreshold, newValue );
            // The adaptive threshold is always derived from the relative one, 1.5 lower. Example:
            // a taper value of 6 writes 6 and 4.5.
            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.DynDirAdaptiveThreshold, newValue - 1.5 );

            // The wind-noise thresholds come from their own tapers at the same position, so one
            // slider step moves all four parameters.
            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.EnvirDetWindNoiseHighThreshold, newEnvDetHighValue );
            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.EnvirDetWindNoiseLowThreshold, newEnvDetLowValue );
        }

        /// <summary>
        /// Empty, so this adjustment changes no other adjustment.
        /// </summary>
        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is built once from Name and the main taper and then reused for every
            // position. Here the taper is only set in OnParentSet.
            if (!this.m_performanceListFilled)
            {
                this.m_performanceStringList = ( (HIAInstrument) m_parentInstrument ).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                this.m_performanceListFilled = true;
            }

            this.SetPerformanceString(this.m_performanceStringList[position]);
        }
    }
}
