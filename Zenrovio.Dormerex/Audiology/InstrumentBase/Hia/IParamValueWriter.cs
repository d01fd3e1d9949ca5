using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Provides an interface for setting instrument parameter values.
    /// </summary>
    public interface IParamValueWriter
    {
        /// <summary>
        /// Sets the value of the specified parameter without the channel index.
        /// </summary>
        /// <param name="memoryTypeID">The typeId of the memory in which the have the parameter.</param>
        /// <param name="paramID">The parameter identifier.</param>
        /// <param name="value">The value to be set.</param>
        /// <returns>The quantized value that was set.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the provided argument is incorrect.
        /// <exception cref="System.InvalidOperationException">Thrown when the instrument's record.
        double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, double value);

        /// <summary>
        /// Sets the value of the specified parameter with a channel index.
        /// </summary>
        /// <param name="memoryTypeID">The memory.</param>
        /// <param name="paramID">The param.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="value">The Value.</param>
        /// <returns>The quantized value that was set.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the provided argument is incorrect.
        /// <exception cref="System.InvalidOperationException">Thrown when the instrument's record.
        double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value);

        /// <summary>
        /// Sets the value of the specified parameter with a channel index.
        /// </summary>
        /// <param name="memoryTypeID">The memory.</param>
        /// <param name="acousticParamID">The param.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="value">The value.</param>
        /// <returns>The quantized value that was set.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the provided argument is incorrect.
        /// <exception cref="System.InvalidOperationException">Thrown when the instrument's record.
        double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID, int channelIndex, double value);

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <param name="memoryTypeID">The memory type ID.</param>
        /// <param name="acousticParamID">The acoustic parameter ID.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="value">The value.</param>
        /// <param name="clipIfValueOutOfBounds">If false, then a failed bounds check will result in an exception.</param>
        /// <returns>The coerced value that was set.</returns>
        double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID, int channelIndex, double value, bool clipIfValueOutOfBounds);

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <param name="memoryTypeID">The memory type ID.</param>
        /// <param name="paramID">The memory parameter.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="value">The value.</param>
        void SetParamValue(string memoryTypeID, string paramID, int channelIndex, double value);
    }
}
