using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Provides an interface for reading instrument parameter values.
    /// </summary>
    public interface IParamValueReader
    {
        /// <summary>
        /// Gets the value of the specified parameter without a channel index.
        /// </summary>
        /// <param name="memoryTypeID">The memory.</param>
        /// <param name="paramID">The param.</param>
        /// <returns>The parameter value.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the provided argument is incorrect.
        /// <exception cref="System.InvalidOperationException">Thrown when the instrument's record.
        double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID);
        /// <summary>
        /// Gets the value of the specified parameter with the specified channel index.
        /// </summary>
        /// <param name="memoryTypeID">The memory.</param>
        /// <param name="paramID">The param.</param>
        /// <param name="channelIndex">The channel index.</param>
        /// <returns>The parameter value.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the provided argument is incorrect.
        /// <exception cref="System.InvalidOperationException">Thrown when the instrument's record.
        double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex);
        /// <summary>
        /// Gets the value of the specified parameter with the specified channel index.
        /// </summary>
        /// <param name="memoryTypeID">The memory.</param>
        /// <param name="acousticParamID">The param.</param>
        /// <param name="channelIndex">The channel index.</param>
        /// <returns>The parameter value.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the provided argument is incorrect.
        /// <exception cref="System.InvalidOperationException">Thrown when the instrument's record.
        double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID, int channelIndex);
    }
}
