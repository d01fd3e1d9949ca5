/*
 * Replaces the acoustic level parameter of the Tatra volume-control beep-tone level adjustment
 * with one resolved per VC index. The lookup for "VolumeControlBeepTonesLevel" runs before each
 * position change and each sync, and then the base class does the work. The extra position-change
 * step is left empty, and the adjustment declares support for the NotCrosBiCros and BiCros device
 * types.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// The Volume Control Beep Tones Level Adjustment
    /// </summary>
    public class TopazTwoVolumeControlBeepTonesLevelAdjustment : TatraVolumeControlBeepTonesLevelAdjustment, ICrosBiCrosAdjustment
    {
        /// <summary>
        /// The override leaves the extra position-change step empty.
        /// </summary>
        protected override void AdditionalPositionChangeLogic()
        {
            // Nothing to do since Topaz Two can't sweep
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Different parameters for Topaz Two
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VolumeControlBeepTonesLevel");

            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Different parameters for Topaz Two
            m_acousticLevelFirmwareParameter = (Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic)CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VolumeControlBeepTonesLevel");

            // Sync resolves the same parameter first, so reads and writes agree.
            base.OnSyncPositionWithParameters(trusted);
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes => new[]
        {
            CrosBiCrosDeviceType.NotCrosBiCros,
            CrosBiCrosDeviceType.BiCros
        };
    }
}
