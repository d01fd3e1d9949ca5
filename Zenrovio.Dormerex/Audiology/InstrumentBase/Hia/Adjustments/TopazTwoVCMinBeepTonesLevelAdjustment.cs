/*
 * Specializes the inherited VC minimum beep-tone level adjustment and reports its supported
 * CROS/BiCROS device types. Before each position change and each sync from parameters, it resolves
 * the acoustic firmware parameter for the "VCMinBeepTonesLevel" key from the parent instrument
 * into the inherited field, then lets the base class continue. The extra position-change hook does
 * nothing.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System.Collections.Generic;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;

    public class TopazTwoVCMinBeepTonesLevelAdjustment : HIAVCMinBeepTonesLevelAdjustment, ICrosBiCrosAdjustment
    {
        #region Constructors

        public TopazTwoVCMinBeepTonesLevelAdjustment()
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
            // Intentionally empty; any base behaviour for this hook is bypassed.
            return;
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCMinBeepTonesLevel");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Same lookup as in ChangeThingsThatAffectMyself, repeated here because a sync can run
            // without a prior position change setting the field.
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(ParentInstrument, "VCMinBeepTonesLevel");
            base.OnSyncPositionWithParameters(trusted);
        }
        /// <summary>
        /// A fresh array is returned on every get, listing only Classic and PowerCros, so no caller
        /// can change the set seen by another.
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {

            get
            {
                return new CrosBiCrosDeviceType[]
                {
                    CrosBiCrosDeviceType.Classic, 
                    CrosBiCrosDeviceType.PowerCros
                };
            }

        }

        #endregion Methods
    }
}
