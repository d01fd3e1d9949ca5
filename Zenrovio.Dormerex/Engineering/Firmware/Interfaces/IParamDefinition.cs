using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Definition of one parameter (one channel of it) in a memory block: its limits, default and
    /// where its value lives.
    /// </summary>
    public interface IParamDefinition : IParamMap
    {
        string ParameterName { get; }

        double MinValue { get; }

        double MaxValue { get; }

        double Default { get; }

        /// <summary>
        /// Read-only parameters are outputs of the firmware; SetParamValue refuses them.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// Ids of the parameters that take this parameter's value whenever it is set.
        /// </summary>
        IEnumerable<int> Dependents { get; }

        /// <summary>
        /// True when value lies within MinValue..MaxValue; validValue is the value to store, which
        /// snaps a value within rounding error of a limit onto that limit.
        /// </summary>
        bool IsValidValue(double value, out double validValue);
    }
}
