using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// Exposes the parameter information from the instrument and makes a cleaner interface for access.
    /// </summary>
    public sealed class ParameterWrapper
    {
        private MemoryTypeID _memType;
        private ParamIdentifier _paramId;
        private int _channel;
        private IParameterValues _paramValues;

        /// <summary>
        /// Gets the memory type ID
        /// </summary>
        public MemoryTypeID MemType
        {
            get { return _memType; }
        }

        /// <summary>
        /// Gets the parameter identifier
        /// </summary>
        public ParamIdentifier ParamId
        {
            get { return _paramId; }
        }

        /// <summary>
        /// Gets the target channel
        /// </summary>
        public int Channel
        {
            get { return _channel; }
        }

        /// <summary>
        /// Gets or sets the value of the parameter
        /// </summary>
        public double Value
        {
            get { return _paramValues.GetParamValue(_memType, _paramId, _channel); }
            // Uses the strict setter. Read-only parameters and out-of-range values throw instead
            // of being clipped.
            set { _paramValues.SetParamValue(_memType, _paramId, _channel, value); }
        }

        /// <summary>
        /// Gets the default value of the parameter
        /// </summary>
        public double Default
        {
            // Relies on Create having checked ParamExists. If the definition is later missing,
            // this dereferences null.
            get { return _paramValues.FirmwareData.GetParamDefinition(_memType, _paramId, _channel).Default; }
        }

        /// <summary>
        /// Gets the Max Value of the parameter
        /// </summary>
        public double MaxValue
        {
            get { return _paramValues.FirmwareData.GetParamDefinition(_memType, _paramId, _channel).MaxValue;}
        }

        private ParameterWrapper(IParameterValues paramValues, MemoryTypeID memType, ParamIdentifier paramId,
                                 int channel)
        {
            _memType = memType;
            _paramId = paramId;
            _channel = channel;
            _paramValues = paramValues;
        }

        /// <summary>
        /// Static method to create a parameter wrapper if it meets certain criteria.
        /// </summary>
        /// <param name="paramValues">The ParameterValues object associated with the firmware</param>
        /// <param name="memType">The MemoryTypeID</param>
        /// <param name="paramId">The ParameterID</param>
        /// <param name="channel">The Channel number</param>
        /// <returns>A reference to a ParameterWrapper or null if the requested parameter did not exist</returns>
        public static ParameterWrapper Create(IParameterValues paramValues, MemoryTypeID memType,
                                              ParamIdentifier paramId, int channel)
        {
            // Returns null both when paramValues is null and when the parameter does not exist, so
            // callers must check for null.
            if (paramValues != null && paramValues.FirmwareData.ParamExists(memType, paramId, channel))
            {
                return new ParameterWrapper(paramValues, memType, paramId, channel);
            }
            return null;
        }

        /// <summary>
        /// Overrides default Equals to compare against another parameter wrapper
        /// </summary>
        /// <param name="obj">The object to compare against</param>
        /// <returns>True or false depending on whether the parameter wrappers are equal</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ParameterWrapper))
            {
                return false;
            }
            ParameterWrapper params2 = obj as ParameterWrapper;

            return (_memType == params2._memType && _paramId == params2._paramId && _channel == params2._channel);
        }

        /// <summary>
        /// Only the parameter id is hashed. Wrappers that differ only in memory type or channel
        /// land in the same bucket, which is still consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)_paramId;
        }
    }
}
