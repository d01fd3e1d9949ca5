namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Views and updates the parameters related to the AudioStreamingGlobalEnabled adjustment
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.HIAInstrumentAdjustmentBase" />
    /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.ICrosBiCrosAdjustment" />
    public class HIAAutoStreamingGlobalEnabledAdjustment
        : HIAAutoStreamingEnabledAdjustment,
        Instrument.ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIAAutoStreamingGlobalEnabledAdjustment" /> class.
        /// </summary>
        public HIAAutoStreamingGlobalEnabledAdjustment()
        {
        }

        /// <summary>
        /// Gets the memory block to use during on sync.
        /// </summary>
        /// <value>
        /// The memory block to use during on sync.
        /// </value>
        protected override Engineering.Firmware.Memory.MemoryTypeID MemBlockToUseDuringOnSync
        {
            // The global variant reads its state from the fitting MDA block rather than from a
            // per-memory block during sync.
            get { return Engineering.Firmware.Memory.MemoryTypeID.FittingMda; }
        }

        /// <summary>
        /// Sets the auto streaming parameter values.
        /// </summary>
        /// <param name="ai">The ai.</param>
        /// <param name="value">The value.</param>
        protected override void SetAutoStreamingParameterValues(Instrument.IAudiologyInstrument ai,double value)
        {
            var instrument = (HIAInstrument) ParentInstrument;
            // The single global switch is DrvcTransactionOn in the fitting MDA; the value is
            // written as given.
            instrument.SetParamValue(Engineering.Firmware.Memory.MemoryTypeID.FittingMda,Engineering.Firmware.ParamIdentifier.DrvcTransactionOn, value);
        }

        /// <summary>
        /// Gets the supported cros bi cros device types.
        /// </summary>
        /// <value>
        /// The supported cros bi cros device types.
        /// </value>
        public System.Collections.Generic.IEnumerable<Definition.CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                // The same device-type list as the remote mic adjustment.
                return new[]
                {
                    Definition.CrosBiCrosDeviceType.None,
                    Definition.CrosBiCrosDeviceType.Slave
                };
            }
        }

    }
}
