/*
 * Adjustment for the dynamic directionality transition step parameter in the current image.
 * OnSyncPositionWithParameters reads the parameter through GetMainParameterValue, and
 * ChangeThingsThatAffectMyself writes it through SetMainParameterValues, keeping position and
 * parameter in step. Both of those methods are virtual, so a subclass can change what is read and
 * written. Performance strings are cached on first use.
 */
using System.Text;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIADynDirTransitionStep : HIAInstrumentAdjustmentBase
    {
        public HIADynDirTransitionStep()
        {
            m_name = "DynDirTransitionStep";
            m_ToolTipTextBase = AudiologyTranslator.GetString( AudiologyStringKeys.HT_DynDirTransitionStep );
            m_undoText = AudiologyTranslator.GetString( AudiologyStringKeys.UT_DynDirTransitionStep );
            m_undoTextType = UndoTextType.ColonDelineated;
        }

        protected override void OnParentSet()
        {
            // The taper key is the fixed string DynDirTransitionStep, which equals m_name.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper( "DynDirTransitionStep" );
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Control;
            }
        }

        protected virtual double GetMainParameterValue()
        {
            double result = ((HIAInstrument) ParentInstrument).GetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.DynDirTransitionStep );
            // Only values below 2 are raised: 0 and 1 become 3, while 2 is returned unchanged.
            if ( result < 2 )
            {
                // The fitting software actually shows 3 as the minimum value because 2 is undocumented.
                result = 3;
            }
            return result;
        }

        protected override void OnSyncPositionWithParameters( bool trusted )
        {
            double currentValue = Value;
            double expectedValue = GetMainParameterValue();

            int oldPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue( expectedValue );
            // With equal positions but a different value, the parameter is rewritten from the
            // taper only for untrusted syncs; trusted syncs leave it alone.
            if ( oldPosition == newPosition )
            {
                if ( !trusted && currentValue != expectedValue )
                {
                    OnSetPositionInternally( new AdjustmentPositionChangeAttemptedEventArgs( oldPosition,
                            newPosition, newPosition ) );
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

        protected virtual void SetMainParameterValues( int newPosition )
        {
            HIAInstrument hiaParentInstrument = (HIAInstrument)ParentInstrument;
            // Writes the taper value at newPosition, so newPosition must lie within the taper.
            double newValue = Taper[ newPosition ];

            hiaParentInstrument.SetParamValue( MemoryTypeID.CurrentImage,
                    ParamIdentifier.DynDirTransitionStep, newValue );
        }

        private void ChangeThingsThatAffectMyself( AdjustmentPositionChangeAttemptedEventArgs e )
        {
            SetMainParameterValues( e.NewPosition );
            CalculateAndSetPerformanceString( e.NewPosition );
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // Strings are built once from Name and Taper; later calls only index the cached list.
            if (!this.m_performanceListFilled)
            {
                this.m_performanceStringList = ( (HIAInstrument) m_parentInstrument ).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                this.m_performanceListFilled = true;
            }

            this.SetPerformanceString(this.m_performanceStringList[position]);
        }
    }
}
