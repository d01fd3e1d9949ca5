/*
 * Extends the Tatra volume-control beep-tone enabled adjustment. Before every position change and
 * every sync, it resolves the firmware parameter for "VolumeControlBeepTonesEnabled" from the
 * parent instrument and then delegates to the base class. It declares support for the
 * NotCrosBiCros and BiCros device types.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// The Volume Control beeps enabled adjustment
    /// </summary>
    public class TopazTwoVolumeControlBeepTonesEnabledAdjustment : TatraVolumeControlBeepTonesEnabledAdjustment, ICrosBiCrosAdjustment
    {
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The parameter is looked up on each call rather than cached, and it is assigned
            // before the base class handles the change.
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VolumeControlBeepTonesEnabled");
            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            m_enabledFirmwareParameter = CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(
                ParentInstrument,
                "VolumeControlBeepTonesEnabled");
            base.OnSyncPositionWithParameters(trusted);
        }

        /// <summary>
        /// A fresh array is returned on every access, listing the two supported device types.
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes => new[]
        {
            CrosBiCrosDeviceType.NotCrosBiCros,
            CrosBiCrosDeviceType.BiCros
        };

        #region Constructors
        public TopazTwoVolumeControlBeepTonesEnabledAdjustment()
            : base()
        {
        }
        #endregion

    }
}
