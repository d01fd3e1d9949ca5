using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.FirmwareCommunications;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Engineering.InstrumentCommunications
{
    /// <summary>
    /// Specialized Instrument Command class for Roxo devices.
    /// </summary>
    /// <remarks>
    /// This 'class fragment' (Roxo, Tatra, etc..) supports mapping of constructor parameters to variables that 
    /// shared between the generic class and the derived classes.
    /// </remarks>
    internal class RoxoCommands : InstrumentCommands
    {
        /// <summary>
        /// Constructor for RoxoCommands.
        /// </summary>
        /// <param name="iFirmwareCommands">Firmware Command Object.</param>
        /// <param name="engInstrument">Engineering Instrument Object.</param>
        internal RoxoCommands(IFirmwareCommands iFirmwareCommands, EngineeringInstrument engInstrument)
            : base(iFirmwareCommands, engInstrument)
        {
        }

        /// <summary>
        /// Gets the acoustic sensitivity.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <returns></returns>
        public override double GetAcousticSensitivity(double frequency)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value,
            // so 1000.5 Hz becomes 1000.
            int convertedFreq = System.Convert.ToInt32(frequency);

            double modelValue;
            // Digital-damper models use the max-power offset curve; all other models use the
            // max-gain curve.
            if (!(_engInstrument.Model.ModelData.IsDigitalDamper()))
                modelValue = _engInstrument.Model.GetResultValue(ModelCalculationType.MaxGainFreqResponseOffset, MemoryTypeID.RECEIVER_DEFAULT, convertedFreq);
            else
                modelValue = _engInstrument.Model.GetResultValue(ModelCalculationType.MaxPowerFreqResponseOffset, MemoryTypeID.RECEIVER_DEFAULT, convertedFreq);

            double receiverLinVal = GetReceiverLinearityParameterValueByFrequency(convertedFreq);

            // Sensitivity is the model offset minus the linearity value, e.g. a model value of
            // 10.0 and a linearity value of 1.5 give 8.5.
            return (modelValue - receiverLinVal);
        }

        /// <summary>
        /// Maps a frequency onto one of 16 parameter slots in bands about 500 Hz wide around
        /// multiples of 500, e.g. 1000 Hz falls in slot 2. The last band runs from 7250 to 8000.
        /// </summary>
        private double GetReceiverLinearityParameterValueByFrequency(int frequency)
        {
            // Monju is the only instrument that supports receiver linearity, and it is NOT sensed at time of manufacture...

            // Original firmware definition values had no array positional data, and only provided the highest
            // value from their data log.  So now for Harpo 1.0 the parameter is hardcoded to return zero all
            // of  the time.
            if (_engInstrument.FirmwareData.FirmwareConfig.CompareFWDefVersion(FWDefVersion.Version12_01_05_00) < 0)
                return 0d;

            // HACK!   For the Acoustic Processing code...
            double ControlValue = double.NaN;

            // Anything above 8000 Hz matches no band and returns NaN, which turns the resulting
            // sensitivity into NaN. Frequencies at or below 250, including zero or negative
            // values, use slot 0.
            if (frequency <= 250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 0);
            else if (frequency > 250 && frequency <= 750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 1);
            else if (frequency > 750 && frequency <= 1250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 2);
            else if (frequency > 1250 && frequency <= 1750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 3);
            else if (frequency > 1750 && frequency <= 2250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 4);
            else if (frequency > 2250 && frequency <= 2750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 5);
            else if (frequency > 2750 && frequency <= 3250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 6);
            else if (frequency > 3250 && frequency <= 3750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 7);
            else if (frequency > 3750 && frequency <= 4250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 8);
            else if (frequency > 4250 && frequency <= 4750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 9);
            else if (frequency > 4750 && frequency <= 5250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 10);
            else if (frequency > 5250 && frequency <= 5750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 11);
            else if (frequency > 5750 && frequency <= 6250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 12);
            else if (frequency > 6250 && frequency <= 6750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 13);
            else if (frequency > 6750 && frequency <= 7250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 14);
            else if (frequency > 7250 && frequency <= 8000)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.ROXO_ENGINEERING, Firmware.ParamIdentifier.MIC_LINEARITY, 15);

            return ControlValue;
        }
    }
}
