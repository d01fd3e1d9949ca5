using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.FirmwareCommunications;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Engineering.InstrumentCommunications
{
    /// <summary>
    /// Specialized Instrument Commands class for Tatra devices.
    /// </summary>
    /// <remarks>
    /// This 'class fragment' (Roxo, Tatra, etc..) supports mapping of constructor parameters to variables that 
    /// shared between the generic class and the derived classes.
    /// </remarks>
    internal class TatraCommands : InstrumentCommands
    {
        /// <summary>
        /// Constructor for TatraCommands.
        /// </summary>
        /// <param name="iFirmwareCommands">Firmware Command Object.</param>
        /// <param name="engInstrument">Engineering Instrument Object.</param>
        internal TatraCommands(IFirmwareCommands iFirmwareCommands, EngineeringInstrument engInstrument)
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
            // Rounding is the same as in the Roxo version: nearest integer with halves to even.
            int convertedFreq = System.Convert.ToInt32(frequency);

            //Fixed the big where we had ANSIS2_46 vs. MaxGainFreqResponseOffset mixed up.
            //                   This is only needed for Digital Damper though, I don't believe this info is used
            //                   anywhere else anymore, but we need to be careful about which to use if another
            //                   calculation is ever used again.
            ModelElement element = new ModelElement(convertedFreq, 0.0d);
            // Unlike Roxo, this platform computes the point directly from the model curve, passing
            // the rounded frequency with a zero placeholder value.
            ModelElement modelElement;
            // Digital-damper models use the max-power curve here too; the comment above warns that
            // choosing the wrong curve was an earlier source of error.
            if (!(_engInstrument.Model.ModelData.IsDigitalDamper()))
                modelElement = _engInstrument.Model.CalculateResponsePoint(ModelCalculationType.MaxGainFreqResponseOffset, 0, element);
            else
                modelElement = _engInstrument.Model.CalculateResponsePoint(ModelCalculationType.MaxPowerFreqResponseOffset, 0, element);
            
            double modelValue = modelElement.Value;

            // Sensitivity is the model value minus the linearity value, e.g. 12.0 minus 2.0 gives
            // 10.0.
            double receiverLinVal = GetReceiverLinearityParameterValueByFrequency(convertedFreq);

            return (modelValue - receiverLinVal);
        }

        /// <summary>
        /// Uses the same 16 frequency bands as the Roxo version, but reads from the TATRA
        /// engineering block.
        /// </summary>
        private double GetReceiverLinearityParameterValueByFrequency(int frequency)
        {
            // Can't determine what version we might have, so return zero.
            if (!_engInstrument.FirmwareData.ParamExists(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 0))
                return 0d;

            // HACK!   For the Acoustic Processing code...
            double ControlValue = double.NaN;

            // Above 8000 Hz no band matches and NaN is returned, which makes the sensitivity NaN
            // as well.
            if (frequency <= 250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 0);
            else if (frequency > 250 && frequency <= 750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 1);
            else if (frequency > 750 && frequency <= 1250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 2);
            else if (frequency > 1250 && frequency <= 1750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 3);
            else if (frequency > 1750 && frequency <= 2250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 4);
            else if (frequency > 2250 && frequency <= 2750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 5);
            else if (frequency > 2750 && frequency <= 3250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 6);
            else if (frequency > 3250 && frequency <= 3750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 7);
            else if (frequency > 3750 && frequency <= 4250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 8);
            else if (frequency > 4250 && frequency <= 4750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 9);
            else if (frequency > 4750 && frequency <= 5250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 10);
            else if (frequency > 5250 && frequency <= 5750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 11);
            else if (frequency > 5750 && frequency <= 6250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 12);
            else if (frequency > 6250 && frequency <= 6750)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 13);
            else if (frequency > 6750 && frequency <= 7250)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 14);
            else if (frequency > 7250 && frequency <= 8000)
                ControlValue = _engInstrument.FirmwareData.GetParamValue(MemoryTypeID.TATRA_ENGINEERING, ParamIdentifier.MIC_LINEARITY, 15);

            return ControlValue;
        }
    }
}
