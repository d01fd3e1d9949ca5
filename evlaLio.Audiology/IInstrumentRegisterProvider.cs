using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Collections.Generic;

namespace evlaLio.Audiology
{
    /// <summary>
    /// Describes the interface for an instrument's register memory parameters
    /// </summary>
    public interface IInstrumentRegisterProvider
    {
        #region Properties

        /// <summary>
        /// Gets the maximum number of channels.
        /// </summary>
        int MaxChannels { get; }

        /// <summary>
        /// Returns the register memory type.
        /// </summary>
        MemoryTypeID RegisterMemoryType { get; }

        /// <summary>
        /// Returns the collection of register parameter maps.
        /// </summary>
        IEnumerable<RegisterMemoryParameterMap> RegisterParameters { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the register memory to enable or disable parameters to output audio and use for calculations.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="enable">Valid values are 0 for disable and 1 for enable.</param>
        void EnableStreamParameters(IAudiologyInstrument audInst, double enable);

        /// <summary>
        /// Gets the state of AutoStreamState.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <returns>AutoStreamState.</returns>
        AutoStreamState AutoStreamEnabledState(IAudiologyInstrument audInst);

        /// <summary>
        /// Returns the percentage the power on level represent in the full gain amount, -1 of no gain adjustment.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="maxGattVolume">Maximum gatt volume.</param>
        /// <returns>If gain param found, the percentage of the full gain amount that the power on gain represents, -1 if no gain param found.</returns>
        double PowerOnGainPercentage(IAudiologyInstrument audInst, int maxGattVolume);

        /// <summary>
        /// Sets enable for ANCS notifications.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="enable">Valid values are true for enable and false for disable.</param>
        void EnableANCSNotifications(IAudiologyInstrument audInst, bool enable);

        /// <summary>
        /// Gets if ANCS notifications is enabled.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <returns>True if ANCS notification enabled.</returns>
        bool IsANCSNotificationsEnabled(IAudiologyInstrument audInst);

        /// <summary>
        /// Loads the calculated parameters in register memory needed for auto stream.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        void LoadCalculatedParametersInRegisterMemoryForAutoStream(IAudiologyInstrument audInst);

        /// <summary>
        /// Gets the serialized memory footprint of the selected preset memory with the differing parameters from the parent memory.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="presetMemoryIndex">Selected preset memory index.</param>
        /// <param name="parentMemoryIndex">Parent index.</param>
        /// <returns>Serialized memory footprint.</returns>
        string GetMemoryFootprintFromParameterComparison(IAudiologyInstrument audInst, int presetMemoryIndex, int parentMemoryIndex);
        #endregion
    }
}
