using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// Diagnostic output of a feedback initialization: the measured impulse responses.
    /// </summary>
    public class FBCDiagnosticData
    {
        public FBCDiagnosticData()
        {
            ImpulseResponseVectors = new List<float[]>();
        }

        public List<float[]> ImpulseResponseVectors { get; private set; }
    }
}
