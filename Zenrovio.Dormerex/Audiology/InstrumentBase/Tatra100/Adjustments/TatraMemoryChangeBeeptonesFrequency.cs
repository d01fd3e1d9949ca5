using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This adjustment shows how to create and adjustment
    /// that sets the memory change beep tone frequency
    /// audiologically where the firmware parameter
    /// with the sine generator function is to be set
    /// based on the chip hardware version.
    /// </summary>
    public class TatraMemoryChangeBeepTonesFrequency : HIAMemoryChangeBeepTonesFrequency, ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Instantiate an instance of <see cref="TatraMemoryChangeBeepTonesFrequency"/>
        /// </summary>
        public TatraMemoryChangeBeepTonesFrequency()
            : base()
        {
            // Tatra Specific
            m_sineGeneratorEnableFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_SINEG_ENABLE_TATRA;
            // These are the same shared Tatra parameters that the low battery and shutdown tones
            // set.
            m_uniqueToneEnableFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_UNIQUE_TONE_ENABLE_TATRA;

            // The frequency index is shared with other beeps, so changing it here also changes
            // what they write to that parameter.
            m_chanIndexFirmwareParameter = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.Sine_G_freq_index_TATRA;
        }

        /// <summary>
        /// Changes the memory change beep level and telephone beep tones
        /// to keep the telephone beep constant over the memory change beeps.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The base update runs first, and the sync follows it, so the sync reads the frequency
            // and level just committed.
            base.ChangeThingsThatAffectMyself_AdditionalParameters(e);
            ((TatraInstrument)m_parentInstrument).SyncMemoryChangeAndTelephoneBeepTones(
                TatraInstrument.BeepToneParamsToSync.BeepTonesLevel |
                TatraInstrument.BeepToneParamsToSync.TelephoneBeepTones |
                TatraInstrument.BeepToneParamsToSync.BeepTonesFrequency);
        }

        #region IAdjustment Members


        /// <summary>
        /// Returns the crosBiCrosDevice types this adjustment supports.
        /// </summary>
        /// <value>All enums from this enum apply.</value>
        public IEnumerable<Zenrovio.Dormerex.Audiology.Definition.CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // A new array is built on every read; standard devices and all three CROS/BiCROS device
            // types are listed, so this adjustment is offered on each of them.
            get { return new Zenrovio.Dormerex.Audiology.Definition.CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.Transmitter, CrosBiCrosDeviceType.Receiver, CrosBiCrosDeviceType.Hybrid }; }
        }
        #endregion
    }
}
