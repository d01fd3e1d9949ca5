using System;
using System.Linq;
using System.Text.RegularExpressions;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Reads and writes the acoustic parameters of an engineering instrument. An acoustic
    /// parameter is stored in the firmware parameter of the same id, in firmware units: levels re
    /// the digital full scale and gains re unity. The acoustic value adds the full scale levels of
    /// the instrument's model: an input level adds the input full scale (the ADC input saturation
    /// level), an output level adds the output full scale (the receiver saturation level) and a
    /// gain adds their difference. The full scale levels are the broadband (mean) values of the
    /// model's value sets; a model without them refers levels to 0 dB.
    /// </summary>
    public class AcousticParameterTranslator
    {
        private static readonly Regex s_relative = new Regex("Rel|Ratio|Attenuation|Offset|MaxGR|Weight|Duration|Bandwidth|Switch|Active|Ramp|Crossover|CROSSOVER|DUMMY|Freq", RegexOptions.CultureInvariant);
        private static readonly Regex s_gain = new Regex("Gain|GAIN|^G(Soft|Loud)$|^GL_SOFT_AREA$", RegexOptions.CultureInvariant);
        private static readonly Regex s_input = new Regex("Threshold|THRESHOLD|Sathold|KneePoint|COMP_ZONE_START|CompressionInput", RegexOptions.CultureInvariant);
        private static readonly Regex s_output = new Regex("Level|LEVEL|_BL$|Dbspl|DBSPL|dbspl|_SPL$|MaximumOutput|Volume$", RegexOptions.CultureInvariant);

        private readonly EngineeringInstrument m_instrument;

        public AcousticParameterTranslator(EngineeringInstrument instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            m_instrument = instrument;
        }

        /// <summary>
        /// True when the firmware parameter holds an acoustic parameter.
        /// </summary>
        public bool IsAcoustic(ParamIdentifier paramId)
        {
            return paramId != ParamIdentifier.InvalidParameter && Enum.IsDefined(typeof(ParamIdentifierAcoustic), (int)paramId);
        }

        /// <summary>
        /// What the parameter measures, from the words of its name.
        /// </summary>
        public static AcousticQuantity GetQuantity(ParamIdentifierAcoustic param)
        {
            string name = param.ToString();
            if (s_relative.IsMatch(name))
            {
                return AcousticQuantity.Relative;
            }
            if (s_gain.IsMatch(name))
            {
                return AcousticQuantity.Gain;
            }
            if (s_input.IsMatch(name))
            {
                return AcousticQuantity.InputLevel;
            }
            if (s_output.IsMatch(name))
            {
                return AcousticQuantity.OutputLevel;
            }
            return AcousticQuantity.Relative;
        }

        /// <summary>
        /// The level in dB SPL that the digital full scale stands for at the input.
        /// </summary>
        public double InputFullScale
        {
            get { return BroadbandLevel(ModelDataComponent.ADCInputSaturation); }
        }

        /// <summary>
        /// The level in dB SPL that the digital full scale stands for at the output.
        /// </summary>
        public double OutputFullScale
        {
            get { return BroadbandLevel(ModelDataComponent.ReceiverSaturation); }
        }

        /// <summary>
        /// The amount added to a firmware value to give the acoustic value.
        /// </summary>
        public double GetAcousticOffset(ParamIdentifierAcoustic param)
        {
            switch (GetQuantity(param))
            {
                case AcousticQuantity.InputLevel:
                    return InputFullScale;
                case AcousticQuantity.OutputLevel:
                    return OutputFullScale;
                case AcousticQuantity.Gain:
                    return OutputFullScale - InputFullScale;
                default:
                    return 0;
            }
        }

        public double ConvertDigitalToAcoustic(MemoryTypeID memType, ParamIdentifierAcoustic param, double digitalValue, int channel)
        {
            return digitalValue + GetAcousticOffset(param);
        }

        public double ConvertAcousticToDigital(MemoryTypeID memType, ParamIdentifierAcoustic param, double acousticValue, int channel)
        {
            return acousticValue - GetAcousticOffset(param);
        }

        /// <summary>
        /// Gets the acoustic value of the parameter in a memory type.
        /// </summary>
        public double GetValue(MemoryTypeID memType, ParamIdentifierAcoustic param, int channel)
        {
            return ConvertDigitalToAcoustic(memType, param, m_instrument.GetParamValue(memType, (ParamIdentifier)param, channel), channel);
        }

        /// <summary>
        /// Gets the acoustic value of the parameter from the first memory type that defines it.
        /// </summary>
        public double GetValue(ParamIdentifierAcoustic param, int channel)
        {
            return GetValue(FindMemoryType(param, channel), param, channel);
        }

        public double GetMaxValue(ParamIdentifierAcoustic param, int channel)
        {
            return GetMaxValue(FindMemoryType(param, channel), param, channel);
        }

        public double GetMinValue(ParamIdentifierAcoustic param, int channel)
        {
            return GetMinValue(FindMemoryType(param, channel), param, channel);
        }

        public double GetMaxValue(MemoryTypeID memType, ParamIdentifierAcoustic param, int channel)
        {
            return ConvertDigitalToAcoustic(memType, param, GetDefinition(memType, param, channel).MaxValue, channel);
        }

        public double GetMinValue(MemoryTypeID memType, ParamIdentifierAcoustic param, int channel)
        {
            return ConvertDigitalToAcoustic(memType, param, GetDefinition(memType, param, channel).MinValue, channel);
        }

        /// <summary>
        /// Sets the parameter from an acoustic value and returns the acoustic value it now holds
        /// (after the firmware quantized, or clipped, it).
        /// </summary>
        public double SetValue(MemoryTypeID memType, ParamIdentifierAcoustic param, int channel, double acousticValue, bool clipIfValueOutOfBounds)
        {
            double digitalValue = ConvertAcousticToDigital(memType, param, acousticValue, channel);
            double stored = m_instrument.SetParamValue(memType, (ParamIdentifier)param, channel, digitalValue, clipIfValueOutOfBounds);
            return ConvertDigitalToAcoustic(memType, param, stored, channel);
        }

        /// <summary>
        /// The first memory type of the firmware that defines the parameter on the channel.
        /// </summary>
        /// <exception cref="EngineeringException">No memory type defines it.</exception>
        public MemoryTypeID FindMemoryType(ParamIdentifierAcoustic param, int channel)
        {
            IFirmwareData firmwareData = m_instrument.FirmwareData;
            foreach (MemoryTypeID memType in firmwareData.GetMemoryTypes())
            {
                if (firmwareData.ParamExists(memType, (ParamIdentifier)param, channel))
                {
                    return memType;
                }
            }
            throw new EngineeringException("AcousticParameterTranslator: no memory of the firmware holds " + param + "[" + channel + "].");
        }

        private IParamDefinition GetDefinition(MemoryTypeID memType, ParamIdentifierAcoustic param, int channel)
        {
            IParamDefinition definition = m_instrument.FirmwareData.GetParamDefinition(memType, (ParamIdentifier)param, channel);
            if (definition == null)
            {
                throw new EngineeringException("AcousticParameterTranslator: " + memType + " does not hold " + param + "[" + channel + "].");
            }
            return definition;
        }

        private double BroadbandLevel(ModelDataComponent component)
        {
            IModel model = m_instrument.Model;
            if (model == null || model.ModelData == null || !model.ModelData.Contains(component))
            {
                return 0;
            }
            var valueSet = model.ModelData.GetValueSet(component);
            return valueSet.Count == 0 ? 0 : valueSet.Values.Average();
        }
    }
}
