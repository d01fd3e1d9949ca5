/*
 * Specializes the inherited VC increase beep-tone level adjustment. On each position change and
 * each parameter sync, it first resolves the acoustic firmware parameter for the
 * "VCIncreaseBeepTonesLevel" key from the parent instrument, then hands control to the base class.
 * The extra position-change hook is emptied.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;

    public class TopazTwoVCIncreaseBeepTonesLevelAdjustment : HIAVCIncreaseBeepTonesLevelAdjustment
    {
        #region Constructors

        public TopazTwoVCIncreaseBeepTonesLevelAdjustment()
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
            // Returning at once replaces any base behaviour for this hook.
            return;
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Resolved fresh each time so the base logic that follows sees the parameter for the
            // instrument as it stands at this call. Reordering this after the base call would
            // leave the field stale.
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCIncreaseBeepTonesLevel");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCIncreaseBeepTonesLevel");
            base.OnSyncPositionWithParameters(trusted);
        }
        #endregion Methods
    }
}
