/*
 * Specializes the inherited VC decrease beep-tone level adjustment. Before the base class applies
 * a position change or syncs from parameters, it resolves the acoustic firmware parameter for the
 * "VCDecreaseBeepTonesLevel" key from the parent instrument. It also replaces the extra
 * position-change hook with a no-op.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;

    public class TopazTwoVCDecreaseBeepTonesLevelAdjustment : HIAVCDecreaseBeepTonesLevelAdjustment
    {
        #region Constructors

        public TopazTwoVCDecreaseBeepTonesLevelAdjustment()
            : base()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Additional position change logic which may be specific to the instrument.  
        /// This method was added to support Tatra type instruments.
        /// </summary>
        protected override void AdditionalPositionChangeLogic()
        {
            // Empty override, so whatever the base class does in this hook is skipped here.
            return;
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The parameter is looked up on every call rather than cached, so it follows the
            // parent instrument's current state. It must be assigned before the base call below
            // runs.
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCDecreaseBeepTonesLevel");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCDecreaseBeepTonesLevel");
            base.OnSyncPositionWithParameters(trusted);
        }
        #endregion Methods
    }
}
