using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Collections.Generic;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    /// <summary>
    /// Register memory provider for Tesla instruments. The channel count, memory type and parameter
    /// map come from TeslaRegisterParameterConstants.
    /// </summary>
    public class TeslaInstrumentRegisterProvider : IInstrumentRegisterProvider
    {
        #region Constructor

        public TeslaInstrumentRegisterProvider()
        {
        }
        #endregion

        #region Properties

        public int MaxChannels
        {
            get { return TeslaRegisterParameterConstants.MaxChannels; }
        }

        public MemoryTypeID RegisterMemoryType
        {
            get { return TeslaRegisterParameterConstants.RegisterMemoryType; }
        }

        public IEnumerable<RegisterMemoryParameterMap> RegisterParameters
        {
            get { return TeslaRegisterParameterConstants.ParameterList; }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Enables the register memory to output sound based on the parameter values.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="enable">Valid values are 0 to disable and 1 to enable.</param>
        public void EnableStreamParameters(IAudiologyInstrument audInst, double enable)
        {
            var hia = (HIAInstrument)audInst;
            hia.SetParamValue(evlaLio.Common.Constants.RegisterMemoryIndex, ParamIdentifier.SpecialCmdCfgAudioInputEn, enable);
        }

        /// <summary>
        ///     Gets the AutoStreamState.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <returns>AutoStreamState.</returns>
        public AutoStreamState AutoStreamEnabledState(IAudiologyInstrument audInst)
        {
            var hia = (HIAInstrument)audInst;

            // Any stored value other than exactly 1 counts as Off, so this method never returns
            // Unknown or Inconsistent.
            if (hia.GetParamValue(evlaLio.Common.Constants.RegisterMemoryIndex, ParamIdentifier.SpecialCmdCfgAudioInputEn) != 1)
            {
                return AutoStreamState.Off;
            }

            return AutoStreamState.On;
        }

        /// <summary>
        /// Returns the percentage the power on level represent in the full gain amount, -1 of no gain adjustment.
        /// </summary>
        /// <param name="audInst">Instrument instance</param>
        /// <param name="maxGattVolume">Maximum gatt volume.</param>
        /// <returns>If gain param found, the percentage of the full gain amount that the power on gain represents, -1 if no gain param found.</returns>
        public double PowerOnGainPercentage(IAudiologyInstrument audInst, int maxGattVolume)
        {
            // This provider always reports -1, meaning no power-on gain adjustment.
            return -1;
        }

        /// <summary>
        /// Enables ANCS notifications.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="enable">Enable or disable.</param>
        public void EnableANCSNotifications(IAudiologyInstrument audInst, bool enable)
        {
            var hia = (HIAInstrument)audInst;
            var position = enable ? 1 : 0;
            var ancs = hia.Adjustments["ANCSBeepToneEnabled"];

            // Instruments without this adjustment are left as they are, without an error.
            if (ancs == null)
            {
                return;
            }
            ancs.Position = position;
        }

        /// <summary>
        /// Is ANCS notifications enabled?
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <returns>True or False value.</returns>
        public bool IsANCSNotificationsEnabled(IAudiologyInstrument audInst)
        {
            var hia = (HIAInstrument)audInst;

            var ancs = hia.Adjustments["ANCSBeepToneEnabled"];
            if (ancs == null)
            {
                return false;
            }

            // Position 1 means enabled, matching the value written by EnableANCSNotifications.
            return ancs.Position == 1;
        }

        /// <summary>
        /// Generates and loads calculated parameters for auto stream memory.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        public void LoadCalculatedParametersInRegisterMemoryForAutoStream(IAudiologyInstrument audInst)
        {
            var hia = (HIAInstrument)audInst;
            MemoryTypeID streamingMemory = FirmwareMemoryParameterProvider.GetMemoryType(Constants.AutostreamMemoryIndex);

            // Per channel, two slopes are computed from the register memory's knee points and the
            // auto stream memory's amp values, then clamped into the register parameters' limits.
            for (int channel = 0; channel < MaxChannels; channel++)
            {
                var iangin1 = hia.GetParamValue(RegisterMemoryType, ParamIdentifier.SpecialGain1Knee, channel);
                var ipo1 = hia.GetParamValue(RegisterMemoryType, ParamIdentifier.SpecialPo1Knee, channel);
                var icr1 = hia.GetParamValue(RegisterMemoryType, ParamIdentifier.SpecialCr1Knee, channel);

                var istr_angin1 = hia.GetParamValue(streamingMemory, ParamIdentifier.AmpAngin1hs1, channel);
                var istr_ci1 = hia.GetParamValue(streamingMemory, ParamIdentifier.AmpCi1hs1, channel);
                var istr_no1 = hia.GetParamValue(streamingMemory, ParamIdentifier.AmpNo1hs1, channel);

                // Slope 1 pairs the stream gain with the gain knee, and the stream CI with the PO
                // knee. Slope 2 reuses the CI/PO point with the NO value and the CR knee.
                var calculatedSlope1 = CommonAdjustmentFunctions.CalculateSlope(istr_angin1, iangin1, istr_ci1, ipo1);
                var calculatedSlope2 = CommonAdjustmentFunctions.CalculateSlope(istr_ci1, ipo1, istr_no1, icr1);

                var paramDefinition = hia.GetParamDefinition(RegisterMemoryType, ParamIdentifier.SpecialSlope1, channel);
                // Clamping keeps the written value within the definition's MinValue to MaxValue
                // range. The lookup assumes SpecialSlope1 is defined on every channel up to
                // MaxChannels.
                if (calculatedSlope1 > paramDefinition.MaxValue)
                {
                    calculatedSlope1 = paramDefinition.MaxValue;
                }
                else if (calculatedSlope1 < paramDefinition.MinValue)
                {
                    calculatedSlope1 = paramDefinition.MinValue;
                }

                hia.SetParamValue(RegisterMemoryType, ParamIdentifier.SpecialSlope1, channel, calculatedSlope1, false);

                paramDefinition = hia.GetParamDefinition(RegisterMemoryType, ParamIdentifier.SpecialSlope2, channel);
                if (calculatedSlope2 > paramDefinition.MaxValue)
                {
                    calculatedSlope2 = paramDefinition.MaxValue;
                }
                else if (calculatedSlope2 < paramDefinition.MinValue)
                {
                    calculatedSlope2 = paramDefinition.MinValue;
                }

                hia.SetParamValue(RegisterMemoryType, ParamIdentifier.SpecialSlope2, channel, calculatedSlope2, false);
            }
        }

        /// <summary>
        /// Gets the serialized memory footprint of the selected preset memory with the differing parameters from the parent memory.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="presetMemoryIndex">Selected preset memory index.</param>
        /// <param name="parentMemoryIndex">Parent index.</param>
        /// <returns>Serialized memory footprint.</returns>
        public string GetMemoryFootprintFromParameterComparison(IAudiologyInstrument audInst, int presetMemoryIndex, int parentMemoryIndex)
        {
            return MemoryFootprint.SerializeBasedOnChangedParameters(
                audInst, FirmwareMemoryParameterProvider.GetMemoryType(presetMemoryIndex),
                FirmwareMemoryParameterProvider.GetMemoryType(parentMemoryIndex), MaxChannels);
        }

        #endregion Methods
    }
}
