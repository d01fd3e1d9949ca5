using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// One parameter channel of a memory block. Its value is a bit field of NumberOfBits bits
    /// starting BitOffset bits above the least significant bit of the word at
    /// BlockAddressPlusOffset; a field wider than the rest of that word continues in the
    /// following words, most significant part first. The stored integer n (two's complement when
    /// Signed) stands for the value Offset + n * StepSize.
    /// </summary>
    public class ParamDefinition : IParamDefinition
    {
        // Names of ParamIdentifier members, plus parameter names met in definitions that are
        // not members; those get ids above the largest member.
        private static readonly IntStringTranslater ParameterNames = new IntStringTranslater(typeof(ParamIdentifier));

        public ParamDefinition()
        {
            NumberOfBits = 16;
            StepSize = 1.0;
        }

        public ParamIdentifier ParameterIdentifier { get; set; }

        public string ParameterName { get; set; }

        public MemoryTypeID MemoryType { get; set; }

        public uint Channel { get; set; }

        public uint BlockAddressPlusOffset { get; set; }

        public int BitOffset { get; set; }

        public int NumberOfBits { get; set; }

        public bool Signed { get; set; }

        public double StepSize { get; set; }

        public double Offset { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double Default { get; set; }

        public bool ReadOnly { get; set; }

        public int[] Dependents { get; set; }

        IEnumerable<int> IParamDefinition.Dependents
        {
            get { return Dependents; }
        }

        /// <summary>
        /// Key of the definition file this definition was loaded from.
        /// </summary>
        public string SourceKey { get; set; }

        public bool IsValidValue(double value, out double validValue)
        {
            // Values off a limit by rounding error only are taken as that limit.
            double tolerance = Math.Max(Math.Abs(StepSize), 1.0) * 1e-9;
            validValue = value;
            if (double.IsNaN(value) || value < MinValue - tolerance || value > MaxValue + tolerance)
                return false;
            validValue = Math.Min(Math.Max(value, MinValue), MaxValue);
            return true;
        }

        public static string GetParameterTypeName(ParamIdentifier paramId)
        {
            string name = (string)ParameterNames.EnumToStringMap[paramId];
            if (name == null)
                name = (string)ParameterNames.EnumToStringMap[(int)paramId];
            return name ?? ((int)paramId).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The id of a parameter name; a name that is no ParamIdentifier member is given a new id,
        /// the same one on every call.
        /// </summary>
        public static int GetParameterIdForName(string name)
        {
            return ParameterNames.AddStringIfNeeded(name);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}[{2}]", MemoryType, ParameterName, Channel);
        }
    }
}
