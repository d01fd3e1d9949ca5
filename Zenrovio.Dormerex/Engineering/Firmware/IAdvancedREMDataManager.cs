using System;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Measured real-ear responses at soft, medium and loud levels, kept in a calibration memory
    /// block of the instrument.
    /// </summary>
    public interface IAdvancedREMDataManager
    {
        bool AdvancedREMResponseDataAvailable { get; }

        bool SoftLevelAvailableFlag { get; set; }

        bool MediumLevelAvailableFlag { get; set; }

        bool LoudLevelAvailableFlag { get; set; }

        int[] Frequencies { get; set; }

        int[] AidFrequencies { get; set; }

        double[] MeasuredResponse_SoftLevel { get; set; }

        double[] MeasuredResponse_MediumLevel { get; set; }

        double[] MeasuredResponse_LoudLevel { get; set; }

        double[] MeasuredResponse_SoftLevel_Aid { get; set; }

        double[] MeasuredResponse_MediumLevel_Aid { get; set; }

        double[] MeasuredResponse_LoudLevel_Aid { get; set; }

        double[] ModelErrorResponseMedium { get; set; }

        double[] ModelErrorResponseMedium_Aid { get; set; }

        /// <summary>
        /// Reads the responses from the calibration parameters of the given block.
        /// </summary>
        void InitFromCalData(IParameterCollection calibrationParameters, MemoryTypeID memType, IParameterValues parameterValues);

        /// <summary>
        /// Writes the responses held here back into the calibration parameters of the block.
        /// </summary>
        void UpdateAdvancedREMData(IParameterCollection calibrationParameters, MemoryTypeID memType, IParameterValues parameterValues);
    }
}
