using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The maximum stable gain calculation of an FBC initialization: from the responses measured
    /// in the instrument it generates the maximum stable gain curves, the static feedback filters
    /// and the bulk delay to store in the instrument.
    /// </summary>
    public interface IFBCInitAndMSGCalculation
    {
        MaxStableGainResults GenerateCurvesFiltersAndBulkDelay(MaxStableGainInputs inputs, FBCDiagnosticData diagnosticsData);
    }
}
