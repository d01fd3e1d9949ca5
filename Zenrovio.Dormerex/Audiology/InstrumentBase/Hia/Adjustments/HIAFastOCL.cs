/*
 * Sets the attenuation rate time constants from a pair of tapers indexed by one position: the FAST
 * taper drives the initial time constant and the SLOW taper the secondary one.
 * OnSyncPositionWithParameters derives the position from the initial constant alone.
 * ChangeThingsThatAffectMyself writes both constants for the new position. Performance strings are
 * built from Taper.
 */
using System.Text;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAFastOCL : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Loaded with key FastOCL_SLOW; it needs at least as many entries as the FAST taper, since
        /// both are indexed with the same position.
        /// </summary>
        private Taper m_slowTaper;

        public HIAFastOCL()
        {
            m_name = "FastOCL";
            m_undoTextType = UndoTextType.ColonDelineated;
            m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.HT_FastOCL );
            m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.HT_FastOCL );
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Control;
            }
        }

        protected override void OnParentSet()
        {
            // Keys are built from m_name, giving FastOCL_FAST and FastOCL_SLOW.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper( m_name + "_FAST" );
            m_slowTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper( m_name + "_SLOW" );

            // Both tapers are loaded before the performance string for m_position is built.
            CalculateAndSetPerformanceString( m_position );
        }

        protected override void OnSyncPositionWithParameters( bool trusted )
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;

            double currentValue = Value;
            // Only the initial time constant is read back, so a differing secondary constant alone
            // leaves the position and parameters as they are.
            double expectedValue = hiaParentInstrument.GetParamValue( MemoryTypeID.CurrentImage, ParamIdentifier.AttenRateInitialTimeConstant );

            int oldPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue( expectedValue );
            if ( oldPosition == newPosition )
            {
                // A same-position mismatch rewrites both constants, and only for untrusted syncs.
                if ( !trusted && currentValue != expectedValue )
                {
                    OnSetPositionInternally(
                            new AdjustmentPositionChangeAttemptedEventArgs( oldPosition, newPosition, newPosition ) );
                }
            }
            else
            {
                // Only update that adjustment and not the underlying firmware data for trusted uploads
                if ( trusted )
                {
                    // Trusted uploads move only the position, so the performance string is
                    // refreshed explicitly.
                    SetPositionInternallyWithoutParameterChanges( newPosition );
                    CalculateAndSetPerformanceString( newPosition );
                }
                else
                {
                    SetPositionInternally( newPosition );
                }
            }
        }

        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
        }

        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            ChangeThingsThatAffectMyself( e );
            ChangeThingsThatAffectOtherAdjustments();
        }

        private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            // Both constants are written from the same position, keeping the fast and slow values
            // paired.
            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.AttenRateInitialTimeConstant, m_taper[ e.NewPosition ] );
            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.AttenRateSecondaryTimeConstant, m_slowTaper[ e.NewPosition ] );
            CalculateAndSetPerformanceString( e.NewPosition );
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        private void CalculateAndSetPerformanceString( int position )
        {
            // Strings are built once and then reused for every position.
            if ( !m_performanceListFilled )
            {
                m_performanceStringList = ( (HIAInstrument) m_parentInstrument ).TaperLookup.FillPerformanceStringList(
                        Name, Taper );
                m_performanceListFilled = true;
            }

            SetPerformanceString( m_performanceStringList[ position ] );
        }
    }
}
